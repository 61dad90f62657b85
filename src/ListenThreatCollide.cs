/*
 * When this object hits something tagged ship_danger, it lifts that object 100 units up, gives the
 * defender +1 and reports the find to Search; any other hit gives -1.
 */
using UnityEngine;

public class ListenThreatCollide : MonoBehaviour
{
    public USVSearchAgent DefenderUSVAgent;

    void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.CompareTag("ship_danger"))
        {
            col.gameObject.transform.position += new Vector3(0, 100f, 0);

            DefenderUSVAgent.AddReward(1f);
            DefenderUSVAgent.envController.Search(this.gameObject, col.gameObject);
        }
        else
        {
            DefenderUSVAgent.AddReward(-1f);
        }
    }
}
