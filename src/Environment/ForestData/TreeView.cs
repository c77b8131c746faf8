/*
 * Lets a tree be chopped: each hit lowers the shared Tree's HP, and the first time it reaches zero
 * the tree topples, then after three seconds its loot appears and the tree leaves the forest.
 */
namespace Fennolix.Environment.ForestData
{
    using System;
    using UniRx;
    using UnityEngine;

    public class TreeView : MonoBehaviour
    {
        public const string Tag = "Tree";

        [SerializeField] private int _minCount = 1;

        [SerializeField] private int _maxCount = 5;

        [SerializeField] private TreeContentView _treeContentPrefab;

        public Tree Tree;

        public Forest Forest;

        public Transform CurrentWorldHolder;

        public bool IsChopped { get; set; }

        public void Chop(int damage)
        {
            // HP is floored at zero so repeated hits never make it negative.
            this.Tree.HP = this.Tree.HP - damage > 0
                ? this.Tree.HP - damage
                : 0;

            // IsChopped makes the fall and timer run once even though later hits still find HP at
            // zero.
            if (this.Tree.HP == 0 && !this.IsChopped)
            {
                this.IsChopped = true;
                var rigidbody = this.gameObject.AddComponent<Rigidbody>();
                rigidbody.useGravity = true;
                rigidbody.AddForce(this.transform.forward * 1.5f, ForceMode.Force);
                Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(l =>
                      {
                          var content = Instantiate(this._treeContentPrefab);
                          content.transform.parent = this.CurrentWorldHolder;
                          content.transform.position = this.transform.position;
                          content.transform.rotation = this.transform.rotation;
                          // The tree's Size, not its HP, feeds ShowDrop, so larger trees drop more
                          // items.
                          content.ShowDrop(this.Tree.Size, this._minCount, this._maxCount);
                          this.Forest.Trees.Remove(this.Tree);
                          Destroy(this.gameObject);
                      }).AddTo(this);
            }
        }
    }
}
