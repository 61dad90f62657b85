/*
 * Sets up a PostProcessLayer once at Start on every camera in the scene, inactive ones included.
 * For each camera it reuses or adds the component, moves the camera object onto the named layer,
 * selects FXAA, finds volumes from the camera's own transform, and initialises the layer with the
 * assigned resources. It skips all of this when no resources are assigned or the layer name is
 * undefined.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;

namespace NWH.Common.PostProcessing
{
    /// <summary>
    /// Automatically sets up post-processing on all cameras in the scene.
    /// </summary>
    public class PostProcessingController : MonoBehaviour
    {
        public PostProcessResources resources;

        public string postProcessingLayer = "PostProcessing";

        void Start()
        {
            if (resources == null)
            {
                return;
            }

            int layer = LayerMask.NameToLayer(postProcessingLayer);
            // NameToLayer returns -1 for a name that is not defined as a layer, so a negative
            // value means nothing can be set up.
            if (layer < 0)
            {
                return;
            }

            // Passing true includes cameras on inactive objects, so they are ready when they are
            // enabled later.
            Camera[] cams = FindObjectsOfType<Camera>(true);
            foreach (Camera cam in cams)
            {
                PostProcessLayer postLayer = cam.gameObject.GetComponent<PostProcessLayer>();
                if (postLayer == null)
                {
                    postLayer = cam.gameObject.AddComponent<PostProcessLayer>();
                }

                cam.gameObject.layer = layer;

                postLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                postLayer.volumeTrigger = cam.gameObject.transform;
                // The mask holds this one layer, so only volumes on it affect the camera.
                postLayer.volumeLayer = LayerMask.GetMask(postProcessingLayer);
                postLayer.Init(resources);
            }
        }
    }
}
