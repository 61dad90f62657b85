using UnityEngine.Perception.GroundTruth;

namespace Unity.MLAgents.Sensors
{
    /// <summary>
    /// Sensor component that creates a BoundingBoxPerceptionRenderTextureSensor from its fields.
    /// </summary>
    public class BoundingBoxPerceptionRenderTextureSensorComponent : SensorComponent
    {
        /// <summary>The perception camera whose bounding boxes are painted.</summary>
        public BoundingBoxPerceptionCamera PerceptionCamera;
        public int Width = 84;
        public int Height = 84;
        /// <summary>The maximum random offset added to each box edge.</summary>
        public int Random = 0;
        public bool Grayscale;
        public string SensorName = "BoundingBoxPerceptionRenderTextureSensor";
        public SensorCompressionType CompressionType = SensorCompressionType.PNG;

        public override ISensor[] CreateSensors()
        {
            return new ISensor[]
            {
                new BoundingBoxPerceptionRenderTextureSensor(Width, Height, PerceptionCamera, Random, Grayscale, SensorName, CompressionType)
            };
        }
    }
}
