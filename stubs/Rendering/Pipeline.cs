// Stand-in for the render pipeline's pass API and the post-processing layer: what they are given is kept.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public struct CullingResults
    {
    }

    public class CommandBuffer
    {
        public string name { get; set; }
    }

    public static class CommandBufferPool
    {
        static readonly Stack<CommandBuffer> s_Pool = new Stack<CommandBuffer>();

        public static CommandBuffer Get(string name)
        {
            var buffer = s_Pool.Count > 0 ? s_Pool.Pop() : new CommandBuffer();
            buffer.name = name;
            return buffer;
        }

        public static void Release(CommandBuffer buffer) => s_Pool.Push(buffer);
    }
}

namespace UnityEngine.Rendering.Universal
{
    public struct CameraData
    {
        public Camera camera;
    }

    public struct RenderingData
    {
        public CameraData cameraData;
        public CullingResults cullResults;
    }

    public abstract class ScriptableRenderPass
    {
        // Host-side: the colour target given (the engine keeps render target identifiers).
        public RenderTexture colorAttachment { get; private set; }

        public void ConfigureTarget(RenderTexture colorAttachment, RenderBuffer depthAttachment)
        {
            this.colorAttachment = colorAttachment;
        }

        public abstract void Execute(ScriptableRenderContext context, ref RenderingData renderingData);
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    // A ScriptableObject asset in the package.
    public class PostProcessResources : Object
    {
    }

    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing
        }

        public Antialiasing antialiasingMode = Antialiasing.None;
        public Transform volumeTrigger;
        public LayerMask volumeLayer;
        // Host-side: the resources given to Init.
        public PostProcessResources resources;

        public void Init(PostProcessResources resources) => this.resources = resources;
    }
}
