using System;
using System.Collections.Generic;
using Unity.MLAgents.Sensors;

namespace UnityEngine.Perception.GroundTruth
{
    /// <summary>
    /// One labelled object's box on the camera image, in pixels with the origin at the top left.
    /// </summary>
    public struct BoundingBoxInfo
    {
        public Rect boundingBox;
        /// <summary>1-based place of the object's label in the camera's LabelColors.</summary>
        public int labelId;
        public Color labelIdColor;
    }

    /// <summary>
    /// Computes, on each render of the Camera on this object, the screen boxes of the registered
    /// labelled objects whose first label is in LabelColors.
    /// </summary>
    public class BoundingBoxPerceptionCamera : MonoBehaviour
    {
        public List<LabelColor> LabelColors = new List<LabelColor>();
        /// <summary>When set, a render captures only while ShouldCapture is set.</summary>
        public bool ManuallyCapture;
        /// <summary>Asks for one capture; the capture clears it.</summary>
        public bool ShouldCapture;

        public event Action<List<BoundingBoxInfo>> RenderedObjectInfosCalculated;

        List<BoundingBoxInfo> m_BoundingBoxInfos = new List<BoundingBoxInfo>();

        public List<BoundingBoxInfo> Get_boundingBoxInfos()
        {
            return m_BoundingBoxInfos;
        }

        void OnEnable()
        {
            Camera.onPostRender += OnCameraRendered;
        }

        void OnDisable()
        {
            Camera.onPostRender -= OnCameraRendered;
        }

        void OnCameraRendered(Camera cam)
        {
            if (cam.gameObject != gameObject || (ManuallyCapture && !ShouldCapture))
            {
                return;
            }
            ShouldCapture = false;
            // Labels added since the last capture are registered before each capture.
            LabelManager.singleton.RegisterPendingLabels();
            var infos = new List<BoundingBoxInfo>();
            foreach (var labeling in LabelManager.singleton.registeredLabels)
            {
                if (!labeling.enabled || !labeling.gameObject.activeInHierarchy || labeling.labels.Count == 0)
                {
                    continue;
                }
                var index = LabelColors.FindIndex(c => c.Label == labeling.labels[0]);
                var renderer = labeling.GetComponentInChildren<Renderer>();
                if (index >= 0 && renderer != null && TryGetScreenBox(cam, renderer.bounds, out var box))
                {
                    infos.Add(new BoundingBoxInfo { boundingBox = box, labelId = index + 1, labelIdColor = LabelColors[index].Color });
                }
            }
            m_BoundingBoxInfos = infos;
            RenderedObjectInfosCalculated?.Invoke(infos);
        }

        // The 8 corners of the bounds on screen, clipped to the camera's pixels; false when a corner
        // is behind the camera or nothing is left on screen.
        static bool TryGetScreenBox(Camera cam, Bounds bounds, out Rect box)
        {
            box = default;
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            Vector3 min = bounds.min, max = bounds.max;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                var p = cam.WorldToScreenPoint(corner);
                if (p.z <= 0f)
                {
                    return false;
                }
                xMin = Mathf.Min(xMin, p.x);
                yMin = Mathf.Min(yMin, p.y);
                xMax = Mathf.Max(xMax, p.x);
                yMax = Mathf.Max(yMax, p.y);
            }
            xMin = Mathf.Max(xMin, 0f);
            yMin = Mathf.Max(yMin, 0f);
            xMax = Mathf.Min(xMax, cam.pixelWidth);
            yMax = Mathf.Min(yMax, cam.pixelHeight);
            if (xMax <= xMin || yMax <= yMin)
            {
                return false;
            }
            // Screen y counts from the bottom; the box's origin is the top left.
            box = new Rect(xMin, cam.pixelHeight - yMax, xMax - xMin, yMax - yMin);
            return true;
        }
    }
}
