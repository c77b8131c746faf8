/*
 * Moves the camera by setting its Rigidbody velocity each physics step from the horizontal and
 * vertical axes, and lets Fire1 or Fire2 move it along its facing.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float moveSpeed;
    public float zoomSpeed;

    Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        Move();
        Zoom();
    }

    void Move()
    {
        float camMoveHorizontal = Input.GetAxis("Horizontal");
        float camMoveVertical = Input.GetAxis("Vertical");

        Vector3 camMovement = new Vector3(camMoveHorizontal, 0.0f, camMoveVertical);

        rb.velocity = camMovement * moveSpeed;
    }

    void Zoom()
    {
        float fire1 = Input.GetAxis("Fire1");
        float fire2 = Input.GetAxis("Fire2");

        Vector3 camDir = transform.forward;

        // Zoom runs after Move, so a nonzero Fire1 or Fire2 replaces the panning velocity; Fire1
        // wins if both are held.
        if (fire1 != 0)
        {
            rb.velocity = camDir * zoomSpeed;
        }
        else if (fire2 != 0)
        {
            rb.velocity = -1 * camDir * zoomSpeed;
        }
    }
}
