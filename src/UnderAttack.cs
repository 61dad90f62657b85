/*
 * Reports hits on this object to the AssetGuardingEnvController found on area in Start: each
 * collision or trigger entry by an object tagged attacker calls underAttack once.
 */
using UnityEngine;

public class UnderAttack : MonoBehaviour
{
    public GameObject area;
    [HideInInspector]
    public AssetGuardingEnvController envController;

    // Start is called before the first frame update
    void Start()
    {
        envController = area.GetComponent<AssetGuardingEnvController>();
    }

    //實體碰撞(玩家AI皆可觸發)(玩家裡面多個Coolider碰撞不會重複偵測)(不可剛體間碰撞)
    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("attacker"))
        {
            envController.underAttack();
        }
    }

    // 根據官方文檔,玩家千萬不能有2個以上的collider
    // 觸發碰撞(只會是玩家AI? 或剛體碰撞?? 本專案運用在非運動的階層)(玩家裡面多個Coolider碰撞會重複偵測)(可剛體間碰撞)
    void OnTriggerEnter(Collider other)
    {
        // AttackerAgent's IsDanger sets this tag on its ship when it is within 40 units of the
        // asset.
        if(other.CompareTag("attacker"))
        {
            envController.underAttack();
        }
    }
}
