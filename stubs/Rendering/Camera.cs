// Stand-in for the engine's Camera: a pinhole projection; rendering draws nothing but the background.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPostRender;

        public float fieldOfView = 60f;
        public Color backgroundColor = new Color32(49, 77, 121, 5);
        public RenderTexture targetTexture;

        // Without a target: the screen, taken as 1024x768.
        public int pixelWidth => targetTexture != null ? targetTexture.width : 1024;
        public int pixelHeight => targetTexture != null ? targetTexture.height : 768;

        // Pixels from the bottom left; z is the depth along the camera's forward (negative behind it).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.InverseTransformDirection(position - transform.position);
            var f = pixelHeight / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector3(pixelWidth / 2f + p.x / p.z * f, pixelHeight / 2f + p.y / p.z * f, p.z);
        }

        // Fills the target with the background colour, then raises onPostRender.
        public void Render()
        {
            if (targetTexture != null)
            {
                Array.Fill(targetTexture.pixels, backgroundColor);
            }
            onPostRender?.Invoke(this);
        }
    }
}
