/*
 * Per-ship collision scoring keyed on this object's own tag: a defender gains 1 for hitting an
 * attacker and loses 1 otherwise, while any other ship loses 1 and is reset on hitting a defender,
 * gets nothing for the asset, and loses 1 for anything else.
 */
using UnityEngine;

public class OnCollision : MonoBehaviour
{
    /// <summary>
    /// Must hold DefenderAgent when this object is tagged defender, AttackerAgent otherwise.
    /// </summary>
    public GameObject Agent;

    void OnCollisionEnter(Collision col)
    {
        // 假設這隻長出Oncollision是defender的東西(后盾)
        if(gameObject.CompareTag("defender")){
            // 如果撞到attacker
            if(col.gameObject.CompareTag("attacker")){
                Agent.GetComponent<DefenderAgent>().AddReward(1f);
            }
            // 如果撞到非attacker
            else{
                Agent.GetComponent<DefenderAgent>().AddReward(-1f);
            }
        }
        // 假設這隻長出Oncollision是Attacker的東西
        else{
            // 如果撞到defender
            if(col.gameObject.CompareTag("defender")){
                Agent.GetComponent<AttackerAgent>().AddReward(-1f);
                Agent.GetComponent<AttackerAgent>().attackerReset();
            }
            // 如果撞到asset
            else if(col.gameObject.CompareTag("asset")){
            }
            // 如果撞到非defender+asset
            else{
                Agent.GetComponent<AttackerAgent>().AddReward(-1f);
            }
        }
    }
}
