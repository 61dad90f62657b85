/*
 * Draws an editor gizmo circle of radius circle_scale in this object's local XZ plane, so the
 * circle follows the object's position, rotation and scale.
 */
using UnityEngine;

public class drawCircle : MonoBehaviour
{
    public float circle_scale = 0;
    public Color color = Color.green;
    private void OnDrawGizmos()
    {
            DrawCircle(this.transform,circle_scale,0.1f,color);
    }

    private void DrawCircle(Transform circleTransform, float radius, float step, Color lineColor)
    {
        if (step < 0.0001f)
        {
            step = 0.0001f;
        }

        Matrix4x4 oldMatrix = Gizmos.matrix;
        Gizmos.matrix = circleTransform.localToWorldMatrix;
        Color oldColor = Gizmos.color;
        Gizmos.color = lineColor;

        var beginPoint = Vector3.zero;
        var firstPoint = Vector3.zero;

        // With a step of 0.1 there are 63 points from 0 to 6.2 radians; the line after the loop
        // closes the gap back to the first point.
        for (float theta = 0; theta < 2 * Mathf.PI; theta += step)
        {
            float x = radius * Mathf.Cos(theta);
            float z = radius * Mathf.Sin(theta);
            Vector3 endPoint = new Vector3(x, 0, z);
            if (theta == 0)
            {
                firstPoint = endPoint;
            }
            else
            {
                Gizmos.DrawLine(beginPoint, endPoint);
            }
            beginPoint = endPoint;
        }

        Gizmos.DrawLine(firstPoint, beginPoint);

        // Restores the gizmo colour and matrix so that later gizmo drawing is unaffected.
        Gizmos.color = oldColor;
        Gizmos.matrix = oldMatrix;
    }
}
