/*
 * Plain data for one tree: world position, size, hit points and which of four visual variants it
 * uses.
 */
namespace Fennolix.Environment.ForestData
{
    using UnityEngine;

    public class Tree
    {
        public enum TreeVisualType
        {
            Pine,
            AcaciaFirst,
            AcaciaSecond,
            Stump,
        }

        public const int MaxSize = 100;

        public Vector3 Position;

        public int Size;

        public int HP;

        public TreeVisualType VisualType;
    }
}
