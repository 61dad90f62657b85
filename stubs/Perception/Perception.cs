// Stand-in for the Perception package: labels; the ground-truth passes draw nothing and record their calls.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Perception.GroundTruth
{
    public class Labeling : MonoBehaviour
    {
        public List<string> labels = new List<string>();

        void OnEnable() => RefreshLabeling();

        // Registered again from the next RegisterPendingLabels.
        public void RefreshLabeling()
        {
            LabelManager.singleton.Unregister(this);
            LabelManager.singleton.Register(this);
        }
    }

    public class LabelManager
    {
        readonly List<Labeling> m_Registered = new List<Labeling>();
        readonly List<Labeling> m_Pending = new List<Labeling>();

        public static LabelManager singleton { get; private set; } = new LabelManager();

        public IEnumerable<Labeling> registeredLabels => m_Registered;

        public void RegisterPendingLabels()
        {
            m_Registered.AddRange(m_Pending);
            m_Pending.Clear();
        }

        internal void Register(Labeling labeling) => m_Pending.Add(labeling);

        internal void Unregister(Labeling labeling)
        {
            m_Registered.Remove(labeling);
            m_Pending.Remove(labeling);
        }

        internal static void Clear() => singleton = new LabelManager();
    }

    // A ScriptableObject asset in the package.
    public class SemanticSegmentationLabelConfig : Object
    {
    }

    public abstract class GroundTruthCrossPipelinePass
    {
        // Host-side: the calls ("Setup", "Execute " + buffer name, "Cleanup"); the last Execute's camera and buffer.
        public readonly List<string> calls = new List<string>();
        public Camera executedCamera;
        public CommandBuffer executedCommandBuffer;

        public void Setup() => calls.Add("Setup");

        public void Execute(ScriptableRenderContext renderContext, CommandBuffer cmd, Camera camera, CullingResults cullingResult)
        {
            calls.Add("Execute " + cmd.name);
            executedCamera = camera;
            executedCommandBuffer = cmd;
        }

        public void Cleanup() => calls.Add("Cleanup");
    }

    public class InstanceSegmentationCrossPipelinePass : GroundTruthCrossPipelinePass
    {
        /// <summary>
        /// The camera is dropped in this stub; the package's pass keeps it as the camera it renders
        /// ground truth for.
        /// </summary>
        public InstanceSegmentationCrossPipelinePass(Camera targetCamera)
        {
        }
    }

    public class LensDistortionCrossPipelinePass : GroundTruthCrossPipelinePass
    {
        public LensDistortionCrossPipelinePass(Camera targetCamera, RenderTexture targetTexture)
        {
        }
    }

    public class SemanticSegmentationCrossPipelinePass : GroundTruthCrossPipelinePass
    {
        public SemanticSegmentationCrossPipelinePass(Camera targetCamera, SemanticSegmentationLabelConfig labelConfig)
        {
        }
    }
}
