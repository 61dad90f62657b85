using UnityEngine;

public class drawCircle : MonoBehaviour
{
    public float circle_scale = 0;
    public Color color = Color.green;
    /// <summary>
    /// Editor gizmo that draws a circle of circle_scale in the object's local XZ plane.
    /// </summary>
    private void OnDrawGizmos()
    {
            DrawCircle(this.transform,circle_scale,0.1f,color);
    }

    private void DrawCircle(Transform m_Transform, float m_Radius, float m_Theta, Color m_Color)
    {
        // A step of zero or below would never advance theta and would hang the editor, so it is
        // floored.
        if (m_Theta < 0.0001f)
        {
            m_Theta = 0.0001f;
        }

        Matrix4x4 m_Matrix = Gizmos.matrix;
        Gizmos.matrix = m_Transform.localToWorldMatrix;
        Color m_defaultColor = Gizmos.color;
        Gizmos.color = m_Color;

        var beginPoint = Vector3.zero;
        var firstPoint = Vector3.zero;

        for (float theta = 0; theta < 2 * Mathf.PI; theta += m_Theta)
        {
            float x = m_Radius * Mathf.Cos(theta);
            float z = m_Radius * Mathf.Sin(theta);
            Vector3 endPoint = new Vector3(x, 0, z);
            // No line is drawn on the first point because no previous point exists yet; the last
            // line closes the circle back to the first point.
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

        // Restores the gizmo color and matrix so other gizmos drawn after this are not affected.
        Gizmos.color = m_defaultColor;
        Gizmos.matrix = m_Matrix;
    }
}
