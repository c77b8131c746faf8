/*
 * A MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Fennolix.Environment.Player
{
    public class PlayerEquipmentView : MonoBehaviour
    {
    }
}
