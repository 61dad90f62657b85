/*
 * Each frame gathers colliders on the Ship layer within safeScale of this object and stores the
 * nearest one's GameObject in closestObj; when none are found, closestObj keeps its last value.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckCollider : MonoBehaviour
{
    public float safeScale=10f;
    public Collider[] cols;
    public GameObject closestObj;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        cols = Physics.OverlapSphere(transform.position, safeScale, LayerMask.GetMask("Ship"));
        Debug.Log(cols.Length);
        if(cols.Length!=0){
            // 找到最近撞到船的objs
            List<float> distances=new List<float>();
            for(int i=0;i<cols.Length;i++){
                // 射線告知撞到的船隻
                Debug.DrawLine(transform.position,cols[i].transform.position, Color.white);
                distances.Add(Vector3.Distance(transform.position,cols[i].transform.position));
            }
            // Distances are to each collider's transform position, not its surface; on a tie
            // IndexOf returns the first match.
            int minIndex = distances.IndexOf(Mathf.Min(distances.ToArray()));
            closestObj=cols[minIndex].gameObject;
        }
    }


}
