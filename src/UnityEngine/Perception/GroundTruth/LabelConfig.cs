using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace UnityEngine.Perception.GroundTruth
{
    /// <summary>
    /// Interface all label entries should conform to.
    /// </summary>
    public interface ILabelEntry
    {
        /// <summary>
        /// The string label associated with an object in a scene.
        /// </summary>
        string label { get; }
    }

    /// <summary>
    /// Starting value of labelId that will start each GroundTruthGenerator to provide IDs from 0 or from 1
    /// </summary>
    public enum StartingLabelId
    {
        /// <summary>
        /// Starting with LabelID = 0
        /// </summary>
        [InspectorName("0")]
        Zero = 0,

        /// <summary>
        /// Starting with LabelID = 1
        /// </summary>
        [InspectorName("1")]
        One = 1,
    }
}
