/*
 * Wraps the cross-pipeline semantic segmentation pass as a Universal Render Pipeline pass. The
 * label config goes to the shared pass, which decides what is drawn. This pass only sets the
 * render target to the given texture and its depth buffer, and then forwards execution.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace UnityEngine.Perception.GroundTruth
{
    public class SemanticSegmentationUrpPass : ScriptableRenderPass
    {
        /// <summary>
        /// Public so the owner can reach the wrapped pass directly.
        /// </summary>
        public SemanticSegmentationCrossPipelinePass m_SemanticSegmentationCrossPipelinePass;
        public SemanticSegmentationUrpPass(Camera camera, RenderTexture targetTexture,
            SemanticSegmentationLabelConfig labelConfig)
        {
            m_SemanticSegmentationCrossPipelinePass =
                new SemanticSegmentationCrossPipelinePass(camera, labelConfig);
            ConfigureTarget(targetTexture, targetTexture.depthBuffer);
            // Setup runs once here, after the target is configured and before any Execute call.
            m_SemanticSegmentationCrossPipelinePass.Setup();
        }

        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            // Each frame's buffer is taken from the pool and released after the wrapped pass has
            // used it.
            var cmd = CommandBufferPool.Get("SemanticSegmentationUrpPass");
            m_SemanticSegmentationCrossPipelinePass.Execute(context, cmd, renderingData.cameraData.camera,
                renderingData.cullResults);
            CommandBufferPool.Release(cmd);
        }

        /// <summary>
        /// The owner calls this to free what the wrapped pass set up.
        /// </summary>
        public void Cleanup()
        {
            m_SemanticSegmentationCrossPipelinePass.Cleanup();
        }
    }
}
