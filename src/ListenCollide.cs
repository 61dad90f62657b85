/*
 * Turns collisions of this object into rewards for the linked defender agent: +1 and a counter
 * update for ship_danger objects, and -1 for anything else.
 */
using Unity.MLAgents;
using UnityEngine;

public class ListenCollide : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("ship_danger"))
        {
            DefenderUSVAgent.AddReward(1);
            DefenderUSVAgent.envController.ResetObject(collision.gameObject);
        }
        else
        {
            DefenderUSVAgent.AddReward(-1);
        }
    }

    //PreassignedReferenceObject
    public DefenderUSVAgent DefenderUSVAgent;

}
