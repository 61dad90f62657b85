// Stand-in for the drone asset's DroneMovement: the custom feeds set its Rigidbody's velocity and yaw rate.
using UnityEngine;

public class DroneMovement : MonoBehaviour
{
    public float customFeed_forward;
    public float customFeed_backward;
    public float customFeed_leftward;
    public float customFeed_rightward;
    public float customFeed_upward;
    public float customFeed_downward;
    public float customFeed_rotateLeft;
    public float customFeed_rotateRight;
    // Speed for a full opposing pair (e.g. forward 1, backward -1), units/s.
    public float speed = 5;
    // Yaw rate for a full rotate pair, radians/s.
    public float turnSpeed = 2;

    private void FixedUpdate()
    {
        var rb = GetComponent<Rigidbody>();
        var local = new Vector3(customFeed_rightward - customFeed_leftward, customFeed_upward - customFeed_downward, customFeed_forward - customFeed_backward) / 2;
        rb.velocity = transform.rotation * local * speed;
        rb.angularVelocity = new Vector3(0, (customFeed_rotateRight - customFeed_rotateLeft) / 2 * turnSpeed, 0);
    }
}
