/*
 * Colours a build preview green or red each frame from the Buildable-layer colliders it has
 * touched. Trigger entries within 1 unit are recorded. ChangeColor sets IsBuildable from whether
 * any are recorded, and afterwards drops those that have drifted more than 1 unit away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennolix.BuildSystem
{
    /// <summary>
    /// Tracks nearby Buildable colliders to decide whether the spot is free.
    /// </summary>
    public class PreviewObject : MonoBehaviour
    {
        [SerializeField] private List<Renderer> _previewRenderers;

        /// <summary>
        /// Colliders counted as blocking; with no duplicate check, one can be added again if it
        /// re-enters.
        /// </summary>
        public List<Collider> col = new List<Collider>();
        private List<Collider> colToRemove = new List<Collider>();
        public string BuildingTag;
        public bool IsBuildable { get; set; }
        public bool isFoundation;

        public Material green;
        public Material red;

        public bool isRoof;

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Buildable") &&
                Vector3.Distance(other.transform.position, transform.position) <= 1f)
            {
                Debug.Log("TRIGGERED!");
                col.Add(other);
            }
        }

        private void Update()
        {
            ChangeColor();
        }

        public void ChangeColor()
        {
            col.ForEach(x =>
            {
                // A collider found too far away still counts this frame, since removal happens
                // after IsBuildable is set, so the spot turns buildable one frame later.
                if (Vector3.Distance(x.transform.position, transform.position) > 1f) colToRemove.Add(x);
            });

            if (col.Count == 0) IsBuildable = true;
            else
            {
                Debug.Log("Not buildable!");
                IsBuildable = false;
            }

            if (IsBuildable)
            {
                // Each child pass repeats the same assignment to all listed renderers; with no
                // children, no material changes.
                foreach (Transform child in transform)
                {
                    _previewRenderers.ForEach(x => x.material = green);
                }
            }
            else
            {
                foreach (Transform child in transform)
                {
                    _previewRenderers.ForEach(x => x.material = red);
                }
            }

            if (colToRemove.Count > 0)
            {
                colToRemove.ForEach(x => col.Remove(x));
                colToRemove.Clear();
            }
        }
    }
}
