/*
 * Pushes a rigidbody from the movement axes each physics step, and applies a space-key jump once
 * in the next step after the press.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rb;

    public int speed;
    public int jumpForce;

    /// <summary>
    /// Carries the key press from Update to FixedUpdate, since GetKeyDown is true only in one
    /// rendered frame.
    /// </summary>
    private bool jumpRequested;

    void Update()
    {
        if (UnityEngine.Input.GetKeyDown("space"))
        {
            jumpRequested = true;
        }
    }

    void FixedUpdate()
    {
        float horizontalAxis = UnityEngine.Input.GetAxis("Horizontal");
        float verticalAxis = UnityEngine.Input.GetAxis("Vertical");

        // Both axes are negated, so positive Horizontal input pushes toward negative x.
        Vector3 movement = new Vector3(-horizontalAxis, 0, -verticalAxis);

        rb.AddForce(movement * speed);

        if (jumpRequested)
        {
            // Cleared here so that one press adds exactly one upward force.
            jumpRequested = false;
            rb.AddForce(Vector3.up * jumpForce);
        }
    }
}
