using UnityEngine;

namespace Unity.MLAgents.Sensors
{
    /// <summary>
    /// A label and the color the label should be drawn as
    /// </summary>
    [System.Serializable]
    public struct LabelColor
    {
        /// <summary>
        /// The label to match
        /// </summary>
        public string Label;

        /// <summary>
        /// The color label should be drawn as
        /// </summary>
        public Color Color;
    }
}
