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
            // The int overload excludes Drop.Count as the upper bound.
            var countView = Random.Range(this._minDropCount, this.Drop.Count);
            countView = Mathf.Min(Mathf.Clamp(countView, 1, 5), this.Drop.Count);

            for (var i = 0; i < countView; i++)
            {
                this.Drop[i].gameObject.SetActive(true);
            }
        }
    }
}
