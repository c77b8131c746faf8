/*
 * Drives the player's build placement. Keys 1 to 7 pick an entry from the builds asset; while
 * building, each frame Q/E rotate, R/F raise or lower, and a centre-screen raycast moves a
 * preview. ShowBuildingMode picks an entry by item id and spawns its preview, and HideBuildingMode
 * resets rotation and height and destroys the preview. ShowPreview snaps the hit point to a grid
 * shifted by offset, then snaps to a socket object when the preview tag and hit layer agree.
 * SetConstruction spawns the real prefab at the last computed position under the world holder when
 * the preview is shown and buildable.
 */
using System.Linq;
using Fennolix.Environment.Common;
using UnityEngine;

namespace Fennolix.BuildSystem
{
    public class PlayerBuildView : MonoBehaviour
    {
        [Header("Current world holder")]
        [SerializeField] private Transform _currentWorldHolder;

        [SerializeField] private BuildsScriptableObject _buildsScriptableObject;

        public BuildObjects currentObject;
        /// <summary>
        /// Last snapped placement position; new previews spawn here and SetConstruction places the
        /// prefab here.
        /// </summary>
        private Vector3 currentPos;
        private Vector3 currentRot;
        
        public PreviewObject currentPreview;
        public Transform camera;
        public RaycastHit hit;
        public float offset = 1f, gridSize = 1f;
        public LayerMask layer;
        
        public bool isBuilding;
        private bool isRoof;
        /// <summary>
        /// Extra height added to y before rounding; R/F change it by 0.1 per frame, and
        /// HideBuildingMode resets it to zero.
        /// </summary>
        private float heightY;

        /// <summary>
        /// Rotation about the vertical axis adjusted by Q and E; it starts at zero.
        /// </summary>
        private float rotY = 0f;

        private void Update()
        {
            var previousObject = currentObject;
            // Keys index the builds list directly, so an index past the list's end throws.
            if (Input.GetKeyDown(KeyCode.Alpha1)) currentObject = _buildsScriptableObject.BuildObjects[0];
            else if(Input.GetKeyDown(KeyCode.Alpha2)) currentObject = _buildsScriptableObject.BuildObjects[1];
            else if(Input.GetKeyDown(KeyCode.Alpha3)) currentObject = _buildsScriptableObject.BuildObjects[2];
            else if(Input.GetKeyDown(KeyCode.Alpha4)) currentObject = _buildsScriptableObject.BuildObjects[3];
            else if(Input.GetKeyDown(KeyCode.Alpha5)) currentObject = _buildsScriptableObject.BuildObjects[4];
            else if(Input.GetKeyDown(KeyCode.Alpha6)) currentObject = _buildsScriptableObject.BuildObjects[5];
            else if(Input.GetKeyDown(KeyCode.Alpha7)) currentObject = _buildsScriptableObject.BuildObjects[6];
            // A new pick while building swaps the preview too, so it matches what is placed.
            if (isBuilding && currentObject != previousObject) ChangeCurrentBuilding();

            if (isBuilding)
            {                         
                // Rotation and height change on every frame a key is held, not once per press: 5
                // degrees or 0.1 per frame.
                if (Input.GetKey(KeyCode.Q)) rotY -= 5;
                else if (Input.GetKey(KeyCode.E)) rotY += 5;
                if (Input.GetKey(KeyCode.R)) heightY += 0.1f;
                else if (Input.GetKey(KeyCode.F)) heightY -= 0.1f;
                StartPreview();
            }
        }

        public void ShowBuildingMode(int constructionId)
        {
            // FirstOrDefault yields null if no entry has this item id.
            currentObject = _buildsScriptableObject.BuildObjects.FirstOrDefault(x => x.ItemId == constructionId);
            isBuilding = true;
            ChangeCurrentBuilding();
        }

        public void HideBuildingMode()
        {
            Debug.Log("HideBuildingMode()");
            heightY = 0;
            rotY = 0;
            currentRot = new Vector3(0,0,0);
            isBuilding = false;
            if (currentPreview != null) Destroy(currentPreview.gameObject);
        }
        
        public void ChangeCurrentBuilding()
        {
            if (currentPreview != null) Destroy(currentPreview.gameObject);
            
            // The preview spawns at the last placement position and stays inactive until
            // StartPreview's raycast hits.
            GameObject preview = Instantiate(currentObject.preview, currentPos, Quaternion.identity);
            currentPreview = preview.GetComponent<PreviewObject>();
            isRoof = currentPreview.isRoof;
            currentPreview.gameObject.SetActive(false);
        }

        public void StartPreview()
        {
            // The ray starts at the screen centre, reaches 10 units and only hits layers in the
            // entry's mask; a miss leaves the preview where it was.
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width/2, Screen.height/2, 0));
            if (Physics.Raycast(ray, out hit, 10, currentObject.LayerMask))
            {
                if (!currentPreview.gameObject.activeSelf) currentPreview.gameObject.SetActive(true);
                ShowPreview(hit);
            }
        }
        
        public void ShowPreview(RaycastHit hit)
        {
            currentPos = hit.point;
            // Grid snap with offset 1 and gridSize 1: hit (2.4, 0.3, 5.6) minus 1 gives (1.4,
            // -0.7, 4.6), rounding gives (1, -1, 5), and adding 1 back gives (2, 0, 6); heightY
            // only shifts y once it crosses half a step.
            currentPos -= Vector3.one * offset;
            currentPos /= gridSize;
            currentPos = new Vector3(Mathf.Round(currentPos.x), Mathf.Round(currentPos.y + heightY), Mathf.Round(currentPos.z));
            
            currentPos *= gridSize; 
            currentPos += Vector3.one * offset;

            // The preview is moved here and again below, after a socket may have replaced
            // currentPos.
            currentPreview.transform.position = currentPos;
            currentPreview.transform.rotation = Quaternion.Euler(0, rotY, 0);

            // When the preview's tag names the layer the ray hit, the preview snaps to that
            // socket's position; wall and pillar sockets also take the socket's rotation,
            // overriding rotY.
            if (currentPreview.BuildingTag == "FoundationPosition" 
                && hit.transform.gameObject.layer == LayerMask.NameToLayer("FoundationPosition"))
            {
                currentPos = hit.transform.position;
            }
            else if (currentPreview.BuildingTag == "WallPosition" 
                     && hit.transform.gameObject.layer == LayerMask.NameToLayer("WallPosition"))
            {
                currentPos = hit.transform.position;
                currentPreview.transform.rotation = hit.transform.rotation;
            }
            else if (currentPreview.BuildingTag == "PillarPosition" 
                     && hit.transform.gameObject.layer == LayerMask.NameToLayer("PillarPosition"))
            {
                currentPos = hit.transform.position;
                currentPreview.transform.rotation = hit.transform.rotation;
            }
            else if (currentPreview.BuildingTag == "CeilingPosition" && 
                     hit.transform.gameObject.layer == LayerMask.NameToLayer("CeilingPosition"))
            {
                currentPos = hit.transform.position;
            }
            else if (currentPreview.BuildingTag == "StairsPosition" && 
                     hit.transform.gameObject.layer == LayerMask.NameToLayer("StairsPosition"))
            {
                currentPos = hit.transform.position;
            }

            currentPreview.transform.position = currentPos;
        }
        
        public GameObject SetConstruction()
        {
            // Returns null when the preview is hidden because nothing was hit yet, or when
            // PreviewObject reports the spot blocked.
            if (!currentPreview.gameObject.activeSelf) return null;
            if (currentPreview.IsBuildable)
            {
                GameObject construction = Instantiate(currentObject.buildPrefab, currentPos, currentPreview.transform.rotation);
                construction.transform.parent = _currentWorldHolder;
                return construction;
            }

            return null;
        }
    }
}
