/*
 * Attaches one Well's data to a spawned well object in the scene.
 */
using UnityEngine;

namespace Fennolix.Environment.WellData
{
    public class WellView : MonoBehaviour
    {
        public Well Well;
    }
}
