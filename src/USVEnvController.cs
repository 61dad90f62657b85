/*
 * Runs one training arena. Start records the start poses and rigidbodies of the defender, attacker
 * and ordinary boats, groups the defender agents into a SimpleMultiAgentGroup, and ResetScene puts
 * everything back. FixedUpdate counts physics steps, and once MaxEnvironmentSteps is reached it
 * interrupts the group episode and credits the defenders; UnderAttack ends the episode with a
 * penalty and credits the attackers. Scores and counters live in UI Text fields, which are parsed
 * and rewritten as integers.
 */
using System.Collections.Generic;
using Unity.MLAgents;
using UnityEngine.UI;
using UnityEngine;

public class USVEnvController : MonoBehaviour
{
    /// <summary>
    /// The hidden fields of each entry are filled in by Start rather than in the Inspector.
    /// </summary>
    [System.Serializable]
    public class defenderUSVInfo
    {
        public DefenderUSVAgent Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
        [HideInInspector]
        public Rigidbody Rb;
    }

    [System.Serializable]
    public class attackUSVInfo
    {
        public USVExpertController Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
        [HideInInspector]
        public Rigidbody Rb;
    }

    [System.Serializable]
    public class shipUSVInfo
    {
        public USVExpertController Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
        [HideInInspector]
        public Rigidbody Rb;
    }

    [Header("Max Environment Steps")] public float MaxEnvironmentSteps = 25000;

    public List<defenderUSVInfo> defenderUSVsList = new List<defenderUSVInfo>();
    public List<attackUSVInfo> attackUSVsList = new List<attackUSVInfo>();
    public List<shipUSVInfo> shipUSVsList = new List<shipUSVInfo>();
    //PreassignedReferenceObject
    public GameObject asset;
    public Text defender_score, attack_score, defender_time, defender_num;
    [HideInInspector]
    public SimpleMultiAgentGroup defenderUSVAgentGroup;
    [HideInInspector]
    public float m_ResetTimer;
    
    private void Start()
    {
        defenderUSVAgentGroup = new SimpleMultiAgentGroup();
        foreach (var item in defenderUSVsList)
        {
            // The defender's pose and rigidbody come from the boat object the agent points at, not
            // from the agent's own transform.
            item.StartingPos = item.Agent.defender.transform.position;
            item.StartingRot = item.Agent.defender.transform.rotation;
            item.Rb = item.Agent.defender.GetComponent<Rigidbody>();
            defenderUSVAgentGroup.RegisterAgent(item.Agent);
        }

        foreach(var item in attackUSVsList)
        {
            item.StartingPos = item.Agent.transform.position;
            item.StartingRot = item.Agent.transform.rotation;
            item.Rb = item.Agent.GetComponent<Rigidbody>();
        }

        foreach(var item in shipUSVsList)
        {
            item.StartingPos = item.Agent.transform.position;
            item.StartingRot = item.Agent.transform.rotation;
            item.Rb = item.Agent.GetComponent<Rigidbody>();
        }
        // Start poses must be captured before this first reset, since ResetScene writes them back.
        ResetScene();
    }

    private void FixedUpdate()
    {
         m_ResetTimer += 1;
        // The MaxEnvironmentSteps > 0 test turns the time limit off for zero or negative values;
        // reaching the limit counts as a win for the defenders.
        if (m_ResetTimer >= MaxEnvironmentSteps && MaxEnvironmentSteps > 0)
        {
            defenderUSVAgentGroup.GroupEpisodeInterrupted();
            ResetScene();
            int current_defender_score = int.Parse(defender_score.text);
            defender_score.text = (current_defender_score + 1).ToString();
        }
        // int.Parse throws unless the label holds an integer; on a reset step this label goes from
        // 0 to 1 here.
        int current_defender_time = int.Parse(defender_time.text);
        defender_time.text = (current_defender_time + 1).ToString();

    }
    public void UnderAttack(GameObject gameobject)
    {
        foreach (var item in defenderUSVsList)
        {
            // The penalty shrinks the longer the defenders last: at step 999 with the default
            // limit of 25000 it is (999 - 25000) / 1000, about -24.0, while at step 0 it is
            // -25000. The +1 keeps the divisor above zero.
            item.Agent.AddReward((m_ResetTimer - MaxEnvironmentSteps) / (m_ResetTimer + 1));
        }
        defenderUSVAgentGroup.EndGroupEpisode();
        ResetScene();
        int current_attack_score = int.Parse(attack_score.text);
        attack_score.text = (current_attack_score + 1).ToString();
    }


    public void ResetObject(GameObject gameobject)
    {
        // Only updates the count of ship_danger objects hit; the object itself is not moved.
        if (gameobject.CompareTag("ship_danger"))
        {
            int current_number = int.Parse(defender_num.text);
            defender_num.text = (current_number + 1).ToString();
        }
    }

    public void ResetScene()
    {
        m_ResetTimer = 0;
        foreach(var item in defenderUSVsList)
        {
            item.Agent.defender.transform.position = item.StartingPos;
            item.Agent.defender.transform.rotation = item.StartingRot;
            item.Rb.velocity = Vector3.zero;
            item.Rb.angularVelocity = Vector3.zero;
        }

        foreach (var item in attackUSVsList)
        {
            item.Agent.gameObject.transform.position = item.StartingPos;
            item.Agent.gameObject.transform.rotation = item.StartingRot;
            item.Rb.velocity = Vector3.zero;
            item.Rb.angularVelocity = Vector3.zero;
            item.Agent.ResetTargetIndex();
        }

        foreach (var item in shipUSVsList)
        {
            item.Agent.gameObject.transform.position = item.StartingPos;
            item.Agent.gameObject.transform.rotation = item.StartingRot;
            item.Rb.velocity = Vector3.zero;
            item.Rb.angularVelocity = Vector3.zero;
        }
        // The asset must carry a RunCircle, whose spiral restarts from the centre.
        asset.GetComponent<RunCircle>().reset();
        defender_num.text = 0.ToString();
        defender_time.text = 0.ToString();
    }

}
