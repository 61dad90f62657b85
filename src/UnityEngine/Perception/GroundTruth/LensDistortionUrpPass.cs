/*
 * Wraps the cross-pipeline lens distortion pass as a Universal Render Pipeline pass. The
 * constructor builds the shared pass for a camera and texture, points this pass's output at that
 * texture and its depth buffer, and then runs Setup.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace UnityEngine.Perception.GroundTruth
{
    public class LensDistortionUrpPass : ScriptableRenderPass
    {
        public LensDistortionCrossPipelinePass lensDistortionCrossPipelinePass;
        public LensDistortionUrpPass(Camera camera, RenderTexture targetTexture)
        {
            lensDistortionCrossPipelinePass = new LensDistortionCrossPipelinePass(camera, targetTexture);
            ConfigureTarget(targetTexture, targetTexture.depthBuffer);
            lensDistortionCrossPipelinePass.Setup();
        }

        /// <summary>
        /// Each call borrows a pooled command buffer and hands it to the wrapped pass with the
        /// camera and cull results. It then returns the buffer to the pool.
        /// </summary>
        public override void Execute(ScriptableRenderContext context, ref RenderingData renderingData)
        {
            var cmd = CommandBufferPool.Get("SemanticSegmentationUrpPass");
            lensDistortionCrossPipelinePass.Execute(context, cmd, renderingData.cameraData.camera,
                renderingData.cullResults);
            CommandBufferPool.Release(cmd);
        }

        /// <summary>
        /// The owner calls this to let the wrapped pass release what Setup created.
        /// </summary>
        public void Cleanup()
        {
            lensDistortionCrossPipelinePass.Cleanup();
        }
    }
}
