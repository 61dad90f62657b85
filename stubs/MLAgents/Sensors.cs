// Stand-in for ML-Agents' sensors: vector and render-texture observations and the sensor interfaces.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

namespace Unity.MLAgents.Sensors
{
    /// <summary>
    /// Turns a render texture into observation floats or PNG bytes, and gathers the agent's vector
    /// observations.
    /// </summary>
    public enum SensorCompressionType
    {
        None,
        PNG
    }

    public struct CompressionSpec
    {
        public SensorCompressionType SensorCompressionType { get; }

        public CompressionSpec(SensorCompressionType sensorCompressionType)
        {
            SensorCompressionType = sensorCompressionType;
        }
    }

    public struct ObservationSpec
    {
        public int[] Shape { get; private set; }

        public static ObservationSpec Visual(int height, int width, int channels)
        {
            return new ObservationSpec { Shape = new[] { height, width, channels } };
        }
    }

    // Writes into a float buffer laid out height, width, channel (channel fastest).
    public class ObservationWriter
    {
        readonly float[] m_Buffer;
        readonly int[] m_Shape;

        // Host-side: the host reads the buffer afterwards.
        public ObservationWriter(float[] buffer, int[] shape)
        {
            m_Buffer = buffer;
            m_Shape = shape;
        }

        public float this[int h, int w, int ch]
        {
            set { m_Buffer[(h * m_Shape[1] + w) * m_Shape[2] + ch] = value; }
        }
    }

    public interface ISensor
    {
        ObservationSpec GetObservationSpec();
        int Write(ObservationWriter writer);
        void Update();
        void Reset();
    }

    public abstract class SensorComponent : MonoBehaviour
    {
        public abstract ISensor[] CreateSensors();
    }

    public class VectorSensor
    {
        /// <summary>
        /// Grows with every call; ML-Agents' VectorSensor has a fixed size and pads with zeros or
        /// truncates with a warning.
        /// </summary>
        readonly List<float> m_Observations = new List<float>();

        // Host-side: the floats added so far.
        public ReadOnlyCollection<float> Observations
        {
            get { return m_Observations.AsReadOnly(); }
        }

        public void AddObservation(IList<float> observation)
        {
            m_Observations.AddRange(observation);
        }

        public void AddObservation(Vector3 observation)
        {
            m_Observations.Add(observation.x);
            m_Observations.Add(observation.y);
            m_Observations.Add(observation.z);
        }
    }

    public class RenderTextureSensor : ISensor
    {
        readonly RenderTexture m_Texture;
        readonly bool m_Grayscale;
        readonly string m_Name;
        readonly SensorCompressionType m_CompressionType;

        public RenderTextureSensor(RenderTexture renderTexture, bool grayscale, string name, SensorCompressionType compressionType)
        {
            m_Texture = renderTexture;
            m_Grayscale = grayscale;
            m_Name = name;
            m_CompressionType = compressionType;
        }

        public string GetName()
        {
            return m_Name;
        }

        public ObservationSpec GetObservationSpec()
        {
            return ObservationSpec.Visual(m_Texture.height, m_Texture.width, m_Grayscale ? 1 : 3);
        }

        // Row 0 of the observation is the top of the texture (texture rows count from the bottom).
        public int Write(ObservationWriter writer)
        {
            int width = m_Texture.width, height = m_Texture.height;
            for (var h = 0; h < height; h++)
            {
                for (var w = 0; w < width; w++)
                {
                    var c = m_Texture.pixels[(height - h - 1) * width + w];
                    if (m_Grayscale)
                    {
                        writer[h, w, 0] = (c.r + c.g + c.b) / 3f;
                    }
                    else
                    {
                        writer[h, w, 0] = c.r;
                        writer[h, w, 1] = c.g;
                        writer[h, w, 2] = c.b;
                    }
                }
            }
            return width * height * (m_Grayscale ? 1 : 3);
        }

        // PNG of the whole RGB texture, top row first; null without compression.
        public byte[] GetCompressedObservation()
        {
            if (m_CompressionType != SensorCompressionType.PNG)
            {
                return null;
            }
            int width = m_Texture.width, height = m_Texture.height;
            var bytes = new byte[width * height * 3];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var c = m_Texture.pixels[(height - y - 1) * width + x];
                    var i = (y * width + x) * 3;
                    bytes[i] = ToByte(c.r);
                    bytes[i + 1] = ToByte(c.g);
                    bytes[i + 2] = ToByte(c.b);
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(bytes, width, height, ColorComponents.RedGreenBlue, stream);
                return stream.ToArray();
            }
        }

        static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
        }

        public void Update() {}

        public void Reset() {}

        public CompressionSpec GetCompressionSpec()
        {
            return new CompressionSpec(m_CompressionType);
        }
    }
}
