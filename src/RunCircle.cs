using UnityEngine;

/// <summary>
/// Moves the object on a spiral around the origin: out to DistanceScale, then back in to zero,
/// again and again.
/// </summary>
public class RunCircle : MonoBehaviour
{
    //PublicVariable
    public bool isRun = false;
    public float angle = 0.002f;
    public float distance = 0.01f;
    public float DistanceScale;

    //PrivateVariable
    private float initialAngle = 0f;
    private float currentDistance = 0f;
    private bool isFarAway = true;


    private void FixedUpdate()
    {
        if (isRun)
        {
            

            if (isFarAway)
            {
                // angle is added in radians per physics step and wraps at a full turn.
                initialAngle = (initialAngle + angle) % (2 * Mathf.PI);
                var posX = currentDistance * Mathf.Cos(initialAngle);
                var posZ = currentDistance * Mathf.Sin(initialAngle);
                transform.position = new Vector3(posX, 0, posZ);
                currentDistance += distance;

                if (currentDistance > DistanceScale)
                {
                    isFarAway = false;
                }
            }
            else
            {
                initialAngle = (initialAngle + angle) % (2 * Mathf.PI);
                var posX = currentDistance * Mathf.Cos(initialAngle);
                var posZ = currentDistance * Mathf.Sin(initialAngle);
                transform.position = new Vector3(posX, 0, posZ);
                currentDistance -= distance;

                if (currentDistance <= 0)
                {
                    isFarAway = true;
                }

            }
        }
    }

    public void reset()
    {
        initialAngle = 0f;
        currentDistance = 0f;
        isFarAway = true;
    }
}
