/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

namespace Fennolix.CraftSystem
{
    public class CraftSlotView : MonoBehaviour
    {
    }
}
