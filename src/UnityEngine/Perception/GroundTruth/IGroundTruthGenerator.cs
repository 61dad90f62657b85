using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UnityEngine.Perception.GroundTruth
{
    /// <summary>
    /// Describes the starting origin for boundary boxes
    /// </summary>
    public enum BoundingBoxOrigin
    {
        /// <summary>
        /// Top Left is the standard coordinate system for GUI.
        /// </summary>
        TopLeft,
        /// <summary>
        ///  Bottom Left is the standard coordinate system for images and graphs. Orgin begins in the bottom left.
        /// </summary>
        BottomLeft
    }

    /// <summary>
    /// Base interface for Ground Truth generator classes.
    /// </summary>
    public interface IGroundTruthGenerator
    {
        /// <summary>
        /// Configures material properties on the given <see cref="MaterialPropertyBlock"/>.
        /// </summary>
        /// <param name="mpb">The material property block to set properties on.</param>
        /// <param name="renderer">The renderer associated with the material property block.</param>
        /// <param name="instanceId">The instance id of the Labeled entity associated with the renderer.</param>
        void SetupMaterialProperties(
            MaterialPropertyBlock mpb,
            Renderer renderer,
            Labeling labeling,
            uint instanceId);

        /// <summary>
        /// Clears existing material properties on the given <see cref="MaterialPropertyBlock"/>.
        /// </summary>
        /// <param name="mpb">The material property block to unset properties on.</param>
        /// <param name="renderer">The renderer associated with the material property block.</param>
        void ClearMaterialProperties(
            MaterialPropertyBlock mpb,
            Renderer renderer,
            Labeling labeling, uint instanceId);
    }
}
