// Stand-in for ML-Agents' Academy and EnvironmentParameters: steps the registered agents each frame.
using System;
using System.Collections.Generic;

namespace Unity.MLAgents
{
    public class Academy
    {
        static Academy s_Instance;
        readonly List<Agent> m_Agents = new List<Agent>();
        int m_StepCount;

        public static Academy Instance
        {
            get { return s_Instance ??= new Academy(); }
        }

        public event Action<int> AgentPreStep;

        public EnvironmentParameters EnvironmentParameters { get; } = new EnvironmentParameters();

        internal void RegisterAgent(Agent agent)
        {
            m_Agents.Add(agent);
        }

        // Host-side: called by Host.Step at the start of each frame, before FixedUpdate.
        internal static void StepIfCreated()
        {
            s_Instance?.EnvironmentStep();
        }

        // Host-side: called by Host.Clear.
        internal static void ClearInstance()
        {
            s_Instance = null;
        }

        void EnvironmentStep()
        {
            m_StepCount++;
            AgentPreStep?.Invoke(m_StepCount);
            // A copy, since an agent's step may add agents.
            foreach (var agent in m_Agents.ToArray())
            {
                if (agent.enabled && agent.gameObject.activeInHierarchy)
                {
                    agent.AgentStep();
                }
            }
        }
    }

    public class EnvironmentParameters
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        readonly Dictionary<string, Action<float>> m_Callbacks = new Dictionary<string, Action<float>>();

        public float GetWithDefault(string key, float defaultValue)
        {
            return m_Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        // One callback per key; a later registration replaces the earlier one.
        public void RegisterCallback(string key, Action<float> action)
        {
            m_Callbacks[key] = action;
        }

        // Host-side: the trainer sending a parameter value.
        public void Set(string key, float value)
        {
            m_Values[key] = value;
            if (m_Callbacks.TryGetValue(key, out var action))
            {
                action(value);
            }
        }
    }
}
