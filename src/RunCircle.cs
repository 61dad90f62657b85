/*
 * Moves this object along a spiral about the world origin in the ground plane. Each physics step
 * the angle advances by angle radians while the radius grows by distance until it passes
 * DistanceScale, then shrinks back to zero and grows again. USVEnvController.ResetScene calls
 * reset to restart the spiral from the centre.
 */
using UnityEngine;

public class RunCircle : MonoBehaviour
{
    //PublicVariable
    public bool isRun = false;
    public float angle = 0.002f;
    public float distance = 0.01f;
    public float DistanceScale;

    //PrivateVariable
    private float currentAngle = 0f;
    private float currentDistance = 0f;
    private bool isMovingOut = true;


    private void FixedUpdate()
    {
        if (isRun)
        {
            

            if (isMovingOut)
            {
                // angle is added in radians per physics step and wraps at a full turn.
                currentAngle = (currentAngle + angle) % (2 * Mathf.PI);
                var posX = currentDistance * Mathf.Cos(currentAngle);
                var posZ = currentDistance * Mathf.Sin(currentAngle);
                transform.position = new Vector3(posX, 0, posZ);
                // The position uses the radius from before this change; with distance 0.01 and
                // DistanceScale 50, the outward leg takes about 5000 steps.
                currentDistance += distance;

                if (currentDistance > DistanceScale)
                {
                    isMovingOut = false;
                }
            }
            else
            {
                currentAngle = (currentAngle + angle) % (2 * Mathf.PI);
                var posX = currentDistance * Mathf.Cos(currentAngle);
                var posZ = currentDistance * Mathf.Sin(currentAngle);
                transform.position = new Vector3(posX, 0, posZ);
                currentDistance -= distance;

                if (currentDistance <= 0)
                {
                    isMovingOut = true;
                }

            }
        }
    }

    public void reset()
    {
        currentAngle = 0f;
        currentDistance = 0f;
        isMovingOut = true;
    }
}
