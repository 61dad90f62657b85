/*
 * Each physics step, this moves the object to the followed boat's screen-pixel position as seen by
 * MainCamera, shifted by offset; the screen depth is dropped.
 */
using UnityEngine;

public class FollowUSV : MonoBehaviour
{
    //PreassignedReferenceObject
    public GameObject followUSV;
    public Camera MainCamera;
    public Vector2 offset;
    private void FixedUpdate()
    {
        Vector2 screenPoint = MainCamera.WorldToScreenPoint(followUSV.transform.position);
        transform.position = screenPoint + offset;
    }
}
