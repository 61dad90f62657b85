/*
 * Runs a two-team asset-guarding episode. Start records each listed ship's starting pose and
 * rigidbody, registers its agent in a defender or attacker SimpleMultiAgentGroup, then resets the
 * scene. FixedUpdate counts physics steps and, at the limit, interrupts both groups and puts every
 * ship back at its stored pose. underAttack is the scoring hook for a hit on the asset.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Random = UnityEngine.Random;

public class AssetGuardingEnvController : MonoBehaviour
{
    /// <summary>
    /// Counted in FixedUpdate calls, not seconds; with the default 2500 the episode is cut on the
    /// 2500th physics step. A value of 0 or below turns the limit off.
    /// </summary>
    [Header("Max Environment Steps")] public float MaxEnvironmentSteps = 2500;
    public List<defenderInfo> defenderList=new List<defenderInfo>();
    public List<attackerInfo> attackerList=new List<attackerInfo>();
    [HideInInspector]
    public SimpleMultiAgentGroup defenderAgentGroup;
    [HideInInspector]
    public SimpleMultiAgentGroup attackerAgentGroup;

    [System.Serializable]
    public class defenderInfo
    {
        public DefenderAgent Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
        [HideInInspector]
        public Rigidbody Rb;
    }
    [System.Serializable]
    public class attackerInfo
    {
        public AttackerAgent Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
        [HideInInspector]
        public Rigidbody Rb;
    }
    /// <summary>
    /// Step counter shared by FixedUpdate and ResetScene; ResetScene zeroes it, so any reset, not
    /// only the timed one, restarts the count.
    /// </summary>
    [HideInInspector]
    public float m_ResetTimer;



    /// <summary>
    /// Start is called on the frame when a script is enabled just 
    /// before any of the Update methods are called the first time.
    /// </summary>
    void Start()
    {
        defenderAgentGroup=new SimpleMultiAgentGroup();
        attackerAgentGroup=new SimpleMultiAgentGroup();
        // 存defender始位置
        foreach (var item in defenderList)
        {
            // The pose comes from the ship object the agent points to, so each entry's Agent and
            // its defender field must be set before Start runs.
            item.StartingPos = item.Agent.defender.transform.position;
            item.StartingRot = item.Agent.defender.transform.rotation;
            item.Rb = item.Agent.defender.GetComponent<Rigidbody>();
            defenderAgentGroup.RegisterAgent(item.Agent);
        }
        // 存attacker始位置
        foreach(var item in attackerList)
        {
            item.StartingPos = item.Agent.attacker.transform.position;
            item.StartingRot = item.Agent.attacker.transform.rotation;
            item.Rb = item.Agent.attacker.GetComponent<Rigidbody>();
            attackerAgentGroup.RegisterAgent(item.Agent);
        }
        // 確認位置
        ResetScene();
    }


    /// <summary>
    /// FixedUpdate may be called multiple times per frame. 
    /// Update internal state of MonoBehaviour between physics updates.
    /// </summary>
    void FixedUpdate()
    {
        m_ResetTimer += 1;
        if (m_ResetTimer >= MaxEnvironmentSteps && MaxEnvironmentSteps > 0)
        {
            // Both teams are interrupted together, as a time-out rather than a terminal outcome,
            // before the ships are moved.
            defenderAgentGroup.GroupEpisodeInterrupted();
            attackerAgentGroup.GroupEpisodeInterrupted();
            ResetScene();
        }
    }

    public void underAttack()
    {
        foreach(var item in defenderList){
            // Rewards go to each agent separately rather than as a group reward, and the episode
            // keeps running after the hit.
            item.Agent.AddReward(-1f);
        }
        foreach(var item in attackerList){
            item.Agent.AddReward(1f);
        }
    }

    public void ResetScene()
    {
        m_ResetTimer = 0;
        foreach (var item in defenderList)
        {
            // Random.Range(0f, 0f) returns 0, so the offset adds nothing and each ship lands
            // exactly on its stored start.
            var offset=Random.Range(0f,0f);
            item.Agent.defender.transform.position=item.StartingPos+new Vector3(offset,0,offset);
            item.Agent.defender.transform.rotation=item.StartingRot;
            // Velocities are cleared after the teleport so the ship does not carry its old motion
            // into the new episode.
            item.Rb.velocity=Vector3.zero;
            item.Rb.angularVelocity=Vector3.zero;
        }
        foreach (var item in attackerList)
        {
            var offset=Random.Range(0f,0f);
            item.Agent.attacker.transform.position=item.StartingPos+new Vector3(offset,0,offset);
            item.Agent.attacker.transform.rotation=item.StartingRot;
            item.Rb.velocity=Vector3.zero;
            item.Rb.angularVelocity=Vector3.zero;
        }
    }
}
