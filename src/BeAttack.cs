using UnityEngine;

/// <summary>
/// The collision path reaches the agent through BeCollision on the ship that hit. The trigger path
/// expects PrireLiaAttackerAgent on the collider's own object.
/// </summary>
public class BeAttack : MonoBehaviour
{
    public GameObject area;
    [HideInInspector]
    public PrireLiaEnvController envController;

    // Start is called before the first frame update
    void Start()
    {
        envController = area.GetComponent<PrireLiaEnvController>();
    }

    //實體碰撞(玩家AI皆可觸發)(玩家裡面多個Coolider碰撞不會重複偵測)(不可剛體間碰撞)
    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("attacker"))
        {
            print("asset_beCollision_OnCollisionEnter");
            // Resets the attacker before the shared reward is paid, so one contact sends it back
            // once.
            collision.gameObject.GetComponent<BeCollision>().Agent.GetComponent<PrireLiaAttackerAgent>().attackerReset();
            envController.underAttack();
        }
    }

    // 根據官方文檔,玩家千萬不能有2個以上的collider
    // 觸發碰撞(只會是玩家AI? 或剛體碰撞?? 本專案運用在非運動的階層)(玩家裡面多個Coolider碰撞會重複偵測)(可剛體間碰撞)
    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("attacker"))
        {
            print("asset_beTrigger_OnTriggerEnter");
            other.gameObject.GetComponent<PrireLiaAttackerAgent>().attackerReset();
            envController.underAttack();
        }
    }
}
