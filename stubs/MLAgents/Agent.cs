// Stand-in for ML-Agents' Agent and SimpleMultiAgentGroup: episodes, rewards, observations and actions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace Unity.MLAgents
{
    /// <summary>
    /// Every agent decides on every Academy step, unlike ML-Agents, where decisions come only
    /// through a DecisionRequester or a RequestDecision call.
    /// </summary>
    public class Agent : MonoBehaviour
    {
        // Host-side: action sizes, as BehaviorParameters would give (one int per discrete branch).
        public int ContinuousActionSize;
        public int DiscreteActionSize;
        // Host-side: the trainer's place; when set it fills the actions instead of Heuristic.
        public Action<ActionBuffers> Policy;

        // Host-side: the cumulative reward of each ended episode.
        [NonSerialized] public readonly List<float> EpisodeRewards = new List<float>();
        // Host-side: each sensor's last written observation, one buffer per sensor.
        [NonSerialized] public readonly List<float[]> VisualObservations = new List<float[]>();

        [NonSerialized] bool m_Initialized;
        [NonSerialized] List<ISensor> m_Sensors = new List<ISensor>();
        [NonSerialized] ReadOnlyCollection<float> m_Observations = new List<float>().AsReadOnly();
        [NonSerialized] ActionBuffers m_Actions;
        [NonSerialized] float m_Reward;
        [NonSerialized] float m_CumulativeReward;
        [NonSerialized] int m_CompletedEpisodes;

        public int CompletedEpisodes
        {
            get { return m_CompletedEpisodes; }
        }

        protected virtual void OnEnable()
        {
            if (!m_Initialized)
            {
                m_Initialized = true;
                Initialize();
                foreach (var component in gameObject.GetComponentsInChildren<SensorComponent>())
                {
                    // Only sensor components on the agent's own object are used; ML-Agents by
                    // default also takes those on child objects.
                    if (component.gameObject == gameObject)
                    {
                        m_Sensors.AddRange(component.CreateSensors());
                    }
                }
                Academy.Instance.RegisterAgent(this);
            }
            OnEpisodeBegin();
        }

        public virtual void Initialize() {}

        public virtual void OnEpisodeBegin() {}

        public virtual void CollectObservations(VectorSensor sensor) {}

        public virtual void OnActionReceived(ActionBuffers actions) {}

        /// <summary>
        /// Leaves the cleared actions as zeros; ML-Agents' default also logs a warning that
        /// Heuristic is not implemented.
        /// </summary>
        public virtual void Heuristic(in ActionBuffers actionsOut) {}

        public void AddReward(float increment)
        {
            m_Reward += increment;
            m_CumulativeReward += increment;
        }

        // Replaces this step's reward; earlier steps' rewards stay in the cumulative one.
        public void SetReward(float reward)
        {
            m_CumulativeReward += reward - m_Reward;
            m_Reward = reward;
        }

        public float GetCumulativeReward()
        {
            return m_CumulativeReward;
        }

        public void EndEpisode()
        {
            EndEpisodeAndReset();
        }

        public void EpisodeInterrupted()
        {
            EndEpisodeAndReset();
        }

        public ReadOnlyCollection<float> GetObservations()
        {
            return m_Observations;
        }

        void EndEpisodeAndReset()
        {
            m_CompletedEpisodes++;
            EpisodeRewards.Add(m_CumulativeReward);
            m_Reward = 0f;
            m_CumulativeReward = 0f;
            foreach (var sensor in m_Sensors)
            {
                sensor.Reset();
            }
            OnEpisodeBegin();
        }

        // One decision and action, run by the Academy each step.
        internal void AgentStep()
        {
            // The last step's reward has been reported; a new step starts.
            m_Reward = 0f;
            VisualObservations.Clear();
            foreach (var sensor in m_Sensors)
            {
                sensor.Update();
                var shape = sensor.GetObservationSpec().Shape;
                var buffer = new float[shape[0] * shape[1] * shape[2]];
                sensor.Write(new ObservationWriter(buffer, shape));
                VisualObservations.Add(buffer);
            }
            var vectorSensor = new VectorSensor();
            CollectObservations(vectorSensor);
            m_Observations = vectorSensor.Observations;

            if (m_Actions.ContinuousActions.Length != ContinuousActionSize || m_Actions.DiscreteActions.Length != DiscreteActionSize)
            {
                m_Actions = new ActionBuffers(new float[ContinuousActionSize], new int[DiscreteActionSize]);
            }
            m_Actions.Clear();
            if (Policy != null)
            {
                Policy(m_Actions);
            }
            else
            {
                Heuristic(in m_Actions);
            }
            OnActionReceived(m_Actions);
        }
    }

    /// <summary>
    /// Keeps no group reward and never drops agents, unlike ML-Agents' group, which has
    /// AddGroupReward and unregisters agents that are disabled or destroyed.
    /// </summary>
    public class SimpleMultiAgentGroup
    {
        readonly List<Agent> m_Agents = new List<Agent>();

        public void RegisterAgent(Agent agent)
        {
            if (!m_Agents.Contains(agent))
            {
                m_Agents.Add(agent);
            }
        }

        public void GroupEpisodeInterrupted()
        {
            foreach (var agent in m_Agents.ToArray())
            {
                agent.EpisodeInterrupted();
            }
        }

        public void EndGroupEpisode()
        {
            foreach (var agent in m_Agents.ToArray())
            {
                agent.EndEpisode();
            }
        }
    }
}
