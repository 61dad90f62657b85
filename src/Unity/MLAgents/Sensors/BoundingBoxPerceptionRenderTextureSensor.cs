using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Perception.GroundTruth;

namespace Unity.MLAgents.Sensors
{
    /// <summary>
    /// A Render Texture Sensor which stores a BoundingBoxPerceptionCamera's annotated bounding box output and passes
    /// it into the ML-Agents data pipeline for image ingest and training purposes
    /// </summary>
    public class BoundingBoxPerceptionRenderTextureSensor : ISensor
    {
        int m_Width;
        int m_Height;
        int m_Random;
        RenderTexture m_RenderTexture;
        BoundingBoxPerceptionCamera m_PerceptionCamera;
        //RenderTextureSensor that this BoundingBoxPerceptionRenderTextureSensor sits ontop of
        RenderTextureSensor m_RenderTextureSensor;
        Texture2D m_ImageTexture;
        List<Vector2Int> m_PrevPixels = new List<Vector2Int>();

        /// <summary>
        /// Initializes sensor based on the size of the captured image
        /// </summary>
        /// <param name="width">The width of the captured Bounding Box Texture</param>
        /// <param name="height">The height of the captured Bounding Box Texture</param>
        /// <param name="perceptionCamera">The Perception Camera used to get the associated bounding box annotations</param>
        /// <param name="random">The maximum random offset added to each bounding box edge</param>
        /// <param name="grayscale">Whether the observation is grayscale</param>
        /// <param name="name">The name of the sensor</param>
        /// <param name="compressionType">The compression used for the observation</param>
        public BoundingBoxPerceptionRenderTextureSensor(int width, int height, BoundingBoxPerceptionCamera perceptionCamera, int random, bool grayscale, string name,
                                                        SensorCompressionType compressionType)
        {
            m_Width = width;
            m_Height = height;
            m_RenderTexture = new RenderTexture(width, height, 24);
            m_PerceptionCamera = perceptionCamera;
            m_Random = random;
            m_PerceptionCamera.GetComponent<Camera>().targetTexture = RenderTexture.GetTemporary(width, height, 24);
            // Captures happen only when Update requests one, which ties annotations to sensor
            // steps.
            m_PerceptionCamera.ManuallyCapture = true;
            m_PerceptionCamera.RenderedObjectInfosCalculated += RenderedObjectInfosCalculated;
            // Force a refresh of LabelManager Singleton
            LabelManager.singleton.RegisterPendingLabels();

            m_RenderTextureSensor = new RenderTextureSensor(m_RenderTexture, grayscale, name, compressionType);
            // The texture starts all black so that areas outside any box read as background.
            m_ImageTexture = new Texture2D(width, height);
            var numPixels = width * height;
            var pixels = Enumerable.Repeat(Color.black, numPixels).ToArray();
            m_ImageTexture.SetPixels(pixels);
        }

        void RenderedObjectInfosCalculated(List<BoundingBoxInfo> boundingBoxInfos)
        {
            // Only the last frame's box pixels are reset to black, which avoids clearing the whole
            // texture.
            foreach (var pixel in m_PrevPixels)
            {
                // m_PrevPixels holds unflipped box coordinates, so it needs the same y flip used
                // when painting.
                m_ImageTexture.SetPixel(pixel.x, m_Height-pixel.y-1, Color.black);
            }
            m_PrevPixels.Clear();
            foreach (var boundingBoxInfo in boundingBoxInfos)
            {
                var box = boundingBoxInfo.boundingBox;
                // Random.Range with int bounds excludes the maximum, so each edge gets 0 to
                // m_Random inclusive. Setting x or y moves the whole box and keeps its size, while
                // xMax and yMax stretch it. For example, with x=10, width 20 and jitter 1 then 2,
                // the box spans 11 to 33.
                box.x += UnityEngine.Random.Range(0, m_Random+1);
                box.y += UnityEngine.Random.Range(0, m_Random+1);
                box.xMax += UnityEngine.Random.Range(0, m_Random+1);
                box.yMax += UnityEngine.Random.Range(0, m_Random+1);
                // The start is truncated, and any fractional xMax or yMax still includes its last
                // partial column or row.
                for (var x = (int)box.x; x < box.xMax; ++x)
                    for (var y = (int)box.y; y < box.yMax; ++y)
                    {
                        // Box rows count from the top, so row y maps to texture row m_Height-y-1.
                        // With height 84, y=0 lands on row 83.
                        m_ImageTexture.SetPixel(x, m_Height-y-1, boundingBoxInfo.labelIdColor);
                        m_PrevPixels.Add(new Vector2Int(x, y));
                    }
            }
            // Apply uploads the CPU-side pixel changes to the GPU, which must happen before Blit
            // reads the texture.
            m_ImageTexture.Apply();
            // Saving and restoring the active target keeps this copy from changing where other
            // rendering goes.
            var active = RenderTexture.active;
            RenderTexture.active = m_RenderTexture;
            Graphics.Blit(m_ImageTexture, m_RenderTexture);
            RenderTexture.active = active;
        }

        /// <summary>
        /// Getter for the RenderTexture the bounding box texture is written into
        /// </summary>
        public RenderTexture RenderTexture { get { return m_RenderTexture; } }


        public void SetRandom(int random)
        {
            m_Random = random;
        }

        /// <inheritdoc/>
        public string GetName()
        {
            return m_RenderTextureSensor.GetName();
        }

        /// <inheritdoc/>
        public ObservationSpec GetObservationSpec()
        {
            return m_RenderTextureSensor.GetObservationSpec();
        }

        /// <inheritdoc/>
        public byte[] GetCompressedObservation()
        {
            return m_RenderTextureSensor.GetCompressedObservation();
        }

        /// <inheritdoc/>
        public int Write(ObservationWriter writer)
        {
            return m_RenderTextureSensor.Write(writer);
        }

        /// <inheritdoc/>
        public void Update()
        {
            // Labels are registered again each step so that objects labelled since the last step
            // are picked up.
            LabelManager.singleton.RegisterPendingLabels();
            m_PerceptionCamera.ShouldCapture = true;
            m_PerceptionCamera.GetComponent<Camera>().Render();
        }

        /// <inheritdoc/>
        public void Reset()
        {
        }

        /// <inheritdoc/>
        public CompressionSpec GetCompressionSpec()
        {
            return m_RenderTextureSensor.GetCompressionSpec();
        }

        /// <summary>
        /// Removes the sensor's event listener and releases its textures
        /// </summary>
        public void Dispose()
        {
            m_PerceptionCamera.RenderedObjectInfosCalculated -= RenderedObjectInfosCalculated;
            var camera = m_PerceptionCamera.GetComponent<Camera>();
            RenderTexture.ReleaseTemporary(camera.targetTexture);
            camera.targetTexture = null;
            UnityEngine.Object.Destroy(m_RenderTexture);
            UnityEngine.Object.Destroy(m_ImageTexture);
        }
    }
}
