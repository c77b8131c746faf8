namespace Fennolix.Environment.Monsters
{
    using System.Collections.Generic;
    using BuildSystem;
    using UnityEngine;

    public class MonsterContentView : MonoBehaviour
    {
        [SerializeField] private int _minDropCount;

        [SerializeField] private List<DeviceView> Drop;

        /// <summary>
        /// Drop count is random, then held to 1 to 5 and to the size of the list.
        /// </summary>
        public void ShowDrop()
        {
            // The int overload excludes its upper bound, so Drop.Count + 1 lets the whole list drop.
            var count = Random.Range(this._minDropCount, this.Drop.Count + 1);
            count = Mathf.Min(Mathf.Clamp(count, 1, 5), this.Drop.Count);

            for (var i = 0; i < count; i++)
            {
                this.Drop[i].gameObject.SetActive(true);
            }
        }
    }
}
