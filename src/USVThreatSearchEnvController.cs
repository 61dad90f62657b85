/*
 * Runs search episodes for a group of defender agents hunting threat objects. Start records poses,
 * registers the defenders and sets threat_num to the number of threats. Each FixedUpdate counts a
 * step and increments the search_time label; Search, called by ListenThreatCollide, counts one
 * threat down and increments search_num. When no threats remain, every defender is rewarded for
 * finishing early and the group episode ends; at MaxEnvironmentSteps it is interrupted instead.
 * ResetScene restores every pose, the threat count and both labels.
 */
using System.Collections.Generic;
using Unity.MLAgents;
using UnityEngine.UI;
using UnityEngine;
using Unity.MLAgents.Sensors;
using UnityEngine.Profiling;

[System.Serializable]
public class USVThreatSearchEnvController : MonoBehaviour
{
    [System.Serializable]
    public class defenderUSVInfo
    {
        public USVSearchAgent Agent;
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
        public GameObject Agent;
        [HideInInspector]
        public Vector3 StartingPos;
        [HideInInspector]
        public Quaternion StartingRot;
    }

    [Header("Max Environment Steps")] public float MaxEnvironmentSteps = 25000f;
    public List<defenderUSVInfo> defenderUSVsList = new List<defenderUSVInfo>();
    public List<attackUSVInfo> attackUSVsList = new List<attackUSVInfo>();
    public Text search_time;
    public Text search_num;

    [HideInInspector] public SimpleMultiAgentGroup defenderUSVAgentGroup;
    [HideInInspector]
    public float m_ResetTimer;

    /// <summary>
    /// Threats still unfound in this episode; ResetScene sets it back to the full count.
    /// </summary>
    int threat_num;

    void   Start()
    {
        defenderUSVAgentGroup = new SimpleMultiAgentGroup();

        foreach (var item in defenderUSVsList)
        {
            item.StartingPos = item.Agent.defender.transform.position;
            item.StartingRot = item.Agent.defender.transform.rotation;
            item.Rb = item.Agent.defender.GetComponent<Rigidbody>();
            defenderUSVAgentGroup.RegisterAgent(item.Agent);
        }

        foreach (var item in attackUSVsList)
        {
            item.StartingPos = item.Agent.transform.position;
            item.StartingRot = item.Agent.transform.rotation;
        }

        threat_num = attackUSVsList.Count;

        ResetScene();
    }

    void FixedUpdate()
    {
        m_ResetTimer += 1;
        if (m_ResetTimer >= MaxEnvironmentSteps && MaxEnvironmentSteps > 0)
        {
            //End the episode for the agents in this group and reset them.
            defenderUSVAgentGroup.GroupEpisodeInterrupted();
            ResetScene();
        }

        // After the finishing rewards, the episode ends and ResetScene restores threat_num, so
        // this branch runs once per completed search.
        if(threat_num == 0)
        {
            foreach (var item in defenderUSVsList)
            {
                // Earlier completion earns more: finishing at step 5000 of 25000 gives each
                // defender 5. The counter is incremented at the top of FixedUpdate, so it is at
                // least 1 here.
                item.Agent.AddReward(MaxEnvironmentSteps / m_ResetTimer);   //give more reward if we reset the environment early

            }
            defenderUSVAgentGroup.EndGroupEpisode();
            ResetScene();
        }


        // The label must hold an integer, or int.Parse throws; ResetScene writes "0" at Start.
        int current_search_time = int.Parse(search_time.text);
        search_time.text = (current_search_time + 1).ToString();
    }

    public void Search(GameObject agent, GameObject threat)
    {
        // Each call counts one threat, so a threat reported twice is counted twice.
        threat_num--;


        int current_search_num = int.Parse(search_num.text);
        search_num.text = (current_search_num + 1).ToString();
    }

    //restart the scene
    public void ResetScene()
    {
        m_ResetTimer = 0;

        //Reset defenders
        foreach (var item in defenderUSVsList)
        {
            item.Agent.defender.transform.position = item.StartingPos;
            item.Agent.defender.transform.rotation = item.StartingRot;
            item.Rb.velocity = Vector3.zero;
            item.Rb.angularVelocity = Vector3.zero;
        }

        foreach (var item in attackUSVsList)
        {
            item.Agent.transform.position = item.StartingPos;
            item.Agent.transform.rotation = item.StartingRot;
        }

        threat_num = attackUSVsList.Count;

        search_num.text = 0.ToString();
        search_time.text = 0.ToString();

    }
}
