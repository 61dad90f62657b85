/*
 * Reward script for the ship object it sits on, branching on that object's own tag; Agent must
 * carry PrireLiaDefenderAgent when the tag is defender and PrireLiaAttackerAgent otherwise.
 */
using UnityEngine;

/// <summary>
/// Same branching as OnCollision, but with smaller penalties for the PrireLia agents.
/// </summary>
public class BeCollision : MonoBehaviour
{
    public GameObject Agent;

    void OnCollisionEnter(Collision col)
    {
        // 假設這隻長出Oncollision是defender的東西(后盾)
        if(gameObject.CompareTag("defender")){
            // 如果撞到attacker
            if(col.gameObject.CompareTag("attacker")){
                // Defender reward for ramming an attacker; hitting anything else costs 0.2.
                Agent.GetComponent<PrireLiaDefenderAgent>().AddReward(1f);
                print("defender_OnCollisionEnter_attacker");
            }
            // 如果撞到非attacker
            else{
                Agent.GetComponent<PrireLiaDefenderAgent>().AddReward(-0.2f);
                print("defender_OnCollisionEnter_other");
            }
        }
        // 假設這隻長出Oncollision是Attacker的東西
        else{
            // 如果撞到defender
            if(col.gameObject.CompareTag("defender")){
                // A defender hit costs the attacker 0.25 and sends it back through attackerReset;
                // asset contact gives nothing here.
                Agent.GetComponent<PrireLiaAttackerAgent>().AddReward(-0.25f);
                Agent.GetComponent<PrireLiaAttackerAgent>().attackerReset();
                print("attacker_OnCollisionEnter_defender");
            }
            // 如果撞到asset
            else if(col.gameObject.CompareTag("asset")){
                
            }
            // 如果撞到非defender+asset
            else{
                // Contact with anything tagged neither defender nor asset costs 0.2.
                Agent.GetComponent<PrireLiaAttackerAgent>().AddReward(-0.2f);
                print("attacker_OnCollisionEnter_other");
            }
        }
    }
}
