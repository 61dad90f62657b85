/*
 * While isRun is set, it moves this object by distance each physics step along the horizontal
 * direction to target, ignoring height.
 */
using UnityEngine;

public class RunLine : MonoBehaviour
{
    public bool isRun;
    public float distance = 0.01f;
    public GameObject target;

    private void FixedUpdate()
    {
        if (isRun)
        {
            var target_dir = target.transform.position - this.transform.position;
            // The x and z offsets are divided by their horizontal length; an offset of (3, y, 4)
            // with distance 0.01 gives a step of (0.006, 0, 0.008).
            float step_x = distance * target_dir.x / Mathf.Sqrt(target_dir.x * target_dir.x + target_dir.z * target_dir.z);
            float step_z = distance * target_dir.z / Mathf.Sqrt(target_dir.x * target_dir.x + target_dir.z * target_dir.z);
            this.transform.position = new Vector3(step_x, 0f, step_z) + this.transform.position;
        }
    }
}
