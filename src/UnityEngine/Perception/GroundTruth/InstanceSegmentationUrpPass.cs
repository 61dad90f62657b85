using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace UnityEngine.Perception.GroundTruth
{
    /// <summary>
    /// Pass responsible for rendering instance segmentation for URP projects.
    /// </summary>
    public class InstanceSegmentationUrpPass : ScriptableRenderPass
    {
        InstanceSegmentationCrossPipelinePass m_InstanceSegmentationPass;
        /// <summary>
        /// Constructs a new instance of the render pass.
        /// </summary>
        /// <param name="camera">The associated camera.</param>
        /// <param name="targetTexture">The texture to render into.</param>
        public InstanceSegmentationUrpPass(Camera camera, RenderTexture targetTexture)
        {
            // The cross-pipeline pass holds the rendering logic. This class only adapts it to the
            // URP ScriptableRenderPass hooks.
            m_InstanceSegmentationPass = new InstanceSegmentationCrossPipelinePass(camera);
            // The target and its own depth buffer are set once here, so every Execute draws into
            // the texture given at construction.
            ConfigureTarget(targetTexture, targetTexture.depthBuffer);
            m_InstanceSegmentationPass.Setup();
        }

        /// <summary>
        /// Executes the render pass.
        /// </summary>
        /// <param name="context">The scriptable render context.</param>
        /// <param name="renderingData">State and settings of the current rendering.</param>
        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            // The buffer comes from the pool and is returned as soon as the inner pass has used
            // it.
            var cmd = CommandBufferPool.Get("InstanceSegmentationUrpPass");
            m_InstanceSegmentationPass.Execute(context, cmd, renderingData.cameraData.camera, renderingData.cullResults);
            CommandBufferPool.Release(cmd);
        }

        /// <summary>
        /// Releases what the inner pass holds. Call this when the pass is removed from the
        /// renderer.
        /// </summary>
        public void Cleanup()
        {
            m_InstanceSegmentationPass.Cleanup();
        }
    }
}
