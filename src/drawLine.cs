/*
 * Records a trail of a tracked object's positions into a LineRenderer while isDraw is set, white
 * for an object tagged defender and red for anything else. Start creates unlit materials that
 * OnDestroy destroys. FixedUpdate picks the material and calls AddPoints, and Reset empties the
 * trail.
 */
using System.Collections.Generic;
using UnityEngine;

public class drawLine : MonoBehaviour
{
    public LineRenderer line;
    public GameObject DrawObject;
    public Vector3 lastPoint
    {
        get
        {
            if (points == null)
                return Vector3.zero;
            return points[points.Count - 1];
        }
    }

    public bool isDraw;

    public List<Vector3> points;

    private Material white, green, yellow, red;

    // Start is called before the first frame update
    void Start()
    {
        white = new Material(Shader.Find("Unlit/Color"));
        white.color = Color.white;


        green = new Material(Shader.Find("Unlit/Color"));
        green.color = Color.green;

        yellow = new Material(Shader.Find("Unlit/Color"));
        yellow.color = Color.yellow;

        red = new Material(Shader.Find("Unlit/Color"));
        red.color = Color.red;
    }

    void OnDestroy()
    {
        Destroy(white);
        Destroy(green);
        Destroy(yellow);
        Destroy(red);
    }

    private void FixedUpdate()
    {
        if (isDraw)
        {
            if (DrawObject.CompareTag("defender"))
            {
                line.material = white;
                AddPoints();
            }       
            else
            {
                line.material = red;
                AddPoints();
            }
        }
    }

    public void AddPoints()
    {
        var tmpPoint = DrawObject.transform.position;

        if (points.Count > 0)
        {


            // A point closer than 0.1 units to the last one is skipped, so a boat at rest adds
            // nothing.
            if ((tmpPoint - lastPoint).magnitude < 0.1f)
            {
                return;
            }
        }

        // A position exactly at the world origin is never recorded.
        if (tmpPoint != Vector3.zero) 
        {
            points.Add(tmpPoint);
        }

        line.positionCount = points.Count;

        if (points.Count > 0)
        {
            // Only the newest position is written here; earlier entries were set on earlier calls.
            line.SetPosition(points.Count - 1, lastPoint);
        }

    }

    public void Reset()
    {
        line.positionCount = 0;

        points.Clear();
    }
}
