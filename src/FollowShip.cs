/*
 * Each physics step, this places the object at the followed ship's horizontal position at a fixed
 * height of 0.5 and copies the ship's heading flattened onto the horizontal plane.
 */
using UnityEngine;

public class FollowShip : MonoBehaviour
{
    //PreassignedReferenceObject
    public GameObject followship;

    private void FixedUpdate()
    {
        transform.position = new Vector3(followship.transform.position.x, 0.5f, followship.transform.position.z);
        transform.forward = new Vector3(followship.transform.forward.x, 0f, followship.transform.forward.z);
    }
}
