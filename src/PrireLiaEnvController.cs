/*
 * Runs episodes for a group of defender agents and a group of attacker agents around an asset.
 * Start records each boat's starting pose and rigidbody, registers every agent with its group,
 * stores the asset position and calls ResetScene. FixedUpdate counts physics steps and, at
 * MaxEnvironmentSteps, interrupts both groups and resets the scene. underAttack hands out rewards
 * to both sides without ending the episode.
 */
using System.Collections.Generic;
using Unity.MLAgents;
using UnityEngine;
using Unity.MLAgents.Sensors;
using UnityEngine.Profiling;

[System.Serializable]
public class PrireLiaEnvController : MonoBehaviour
{
    /// <summary>
    /// Only Agent is set in the inspector; the hidden pose and rigidbody fields are filled by Start
    /// and read by ResetScene.
    /// </summary>
    [System.Serializable]
    public class defenderInfo
    {
        public PrireLiaDefenderAgent Agent;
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
        public PrireLiaAttackerAgent Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
        [HideInInspector]
        public Rigidbody Rb;
    }

    /// <summary>
    /// Measured in FixedUpdate calls, not seconds: with a 0.02 s step, 2500 steps are 50 s. A value
    /// of 0 or below turns the timeout off through the second test in FixedUpdate.
    /// </summary>
    [Header("Max Environment Steps")] public float MaxEnvironmentSteps = 2500f;
    public List<defenderInfo> defenderList = new List<defenderInfo>();
    public List<attackerInfo> attackerList = new List<attackerInfo>();
    public List<drawLine> drawLines = new List<drawLine>();
    public GameObject asset;
    public Vector3 asset_startingPos;

    [HideInInspector] public SimpleMultiAgentGroup defenderAgentGroup;
    [HideInInspector] public SimpleMultiAgentGroup attackerAgentGroup;
    [HideInInspector]
    public float m_ResetTimer;

    void   Start()
    {
        defenderAgentGroup = new SimpleMultiAgentGroup();
        attackerAgentGroup = new SimpleMultiAgentGroup();
        foreach (var item in defenderList)
        {
            item.StartingPos = item.Agent.defender.transform.position;
            item.StartingRot = item.Agent.defender.transform.rotation;
            item.Rb = item.Agent.defender.GetComponent<Rigidbody>();
            defenderAgentGroup.RegisterAgent(item.Agent);
        }
        foreach (var item in attackerList)
        {
            item.StartingPos = item.Agent.attacker.transform.position;
            item.StartingRot = item.Agent.attacker.transform.rotation;
            item.Rb = item.Agent.attacker.GetComponent<Rigidbody>();
            attackerAgentGroup.RegisterAgent(item.Agent);
        }

        asset_startingPos = asset.transform.position;

        // Resetting here puts the boats at their recorded poses and the step counter at zero
        // before the first FixedUpdate.
        ResetScene();
    }

    void FixedUpdate()
    {
        m_ResetTimer += 1;
        if (m_ResetTimer >= MaxEnvironmentSteps && MaxEnvironmentSteps > 0)
        {
            //End the episode for the agents in this group and reset them.
            defenderAgentGroup.GroupEpisodeInterrupted();
            // Both groups are interrupted rather than ended, which marks the episode as cut off by
            // the step limit.
            attackerAgentGroup.GroupEpisodeInterrupted();
            ResetScene();
        }
    }

    //if attackers touch the guard object
    public void underAttack()
    {
        // Each call costs every defender 0.25 and pays every attacker 1, so repeated contacts add
        // up within an episode.
        foreach (var item in defenderList)
        {
            item.Agent.AddReward(-0.25f);
        }
        foreach (var item in attackerList)
        {
            item.Agent.AddReward(1f);
        }
    }

    //restart the scene
    public void ResetScene()
    {
        m_ResetTimer = 0;

        //Reset defenders
        foreach (var item in defenderList)
        {
            // With both bounds at 0 the offset is zero, so each boat goes back exactly to
            // StartingPos.
            float rand_num = Random.Range(0f, 0f);
            item.Agent.defender.transform.position = item.StartingPos + new Vector3(rand_num, 0, rand_num);
            item.Agent.defender.transform.rotation = item.StartingRot;
            // Velocities are zeroed so a teleported boat does not keep moving from before the
            // reset.
            item.Rb.velocity = Vector3.zero;
            item.Rb.angularVelocity = Vector3.zero;
        }
        //Reset attackers
        foreach (var item in attackerList)
        {
            float rand_num = Random.Range(0f, 0f);
            item.Agent.attacker.transform.position = item.StartingPos + new Vector3(rand_num, 0, rand_num);
            item.Agent.attacker.transform.rotation = item.StartingRot;
            item.Rb.velocity = Vector3.zero;
            item.Rb.angularVelocity = Vector3.zero;
        }
        //Reset asset
        asset.transform.position = asset_startingPos;

        foreach (var item in drawLines)
        {
            item.Reset();
        }

    }
}
