// Stand-in for ML-Agents' ActionBuffers and ActionSegment: action arrays handed to the agent.
using System;

namespace Unity.MLAgents.Actuators
{
    /// <summary>
    /// Each segment wraps a whole array, without the offset into a shared array that ML-Agents'
    /// segments carry.
    /// </summary>
    public readonly struct ActionSegment<T> where T : struct
    {
        readonly T[] m_Array;

        public ActionSegment(T[] actionArray)
        {
            m_Array = actionArray;
        }

        public int Length
        {
            get { return m_Array == null ? 0 : m_Array.Length; }
        }

        public T this[int index]
        {
            get { return m_Array[index]; }
            set { m_Array[index] = value; }
        }

        public void Clear()
        {
            if (m_Array != null)
            {
                Array.Clear(m_Array);
            }
        }
    }

    public readonly struct ActionBuffers
    {
        public ActionSegment<float> ContinuousActions { get; }
        public ActionSegment<int> DiscreteActions { get; }

        public ActionBuffers(float[] continuousActions, int[] discreteActions)
        {
            ContinuousActions = new ActionSegment<float>(continuousActions);
            DiscreteActions = new ActionSegment<int>(discreteActions);
        }

        public void Clear()
        {
            ContinuousActions.Clear();
            DiscreteActions.Clear();
        }
    }
}
