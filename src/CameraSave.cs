/*
 * Saves JPEG snapshots from every camera in mCamera. Start creates the output folder named by
 * savePath under a fixed images directory. FixedUpdate counts timer down and, once it expires and
 * capture rounds remain, renders each camera offscreen through Screenshot and writes one file per
 * camera. All cameras in a round share the same framecount in their file names.
 */
using UnityEngine;
using System.IO;

public class CameraSave : MonoBehaviour
{
    public string savePath = "asset_guarding_easy";
    public Camera[] mCamera;
    /// <summary>
    /// Countdown in seconds until the next capture round; it is set back to 0.5 after each round,
    /// so the initial value sets the delay before the first one.
    /// </summary>
    public float timer = 0.5f;
    /// <summary>
    /// Capture rounds left; it drops by one on each expiry of the timer, and capturing stops once
    /// it is no longer positive.
    /// </summary>
    public int number = 500;
    int framecount = 0;
    // Start is called before the first frame update
    void Start()
    {
        if(!Directory.Exists(@"C:\Users\galletor\Desktop\mlagents\Multi-USVEnvs-release_17\Assets\Environments\USVs\Images\" + savePath))
        {
            Directory.CreateDirectory(@"C:\Users\galletor\Desktop\mlagents\Multi-USVEnvs-release_17\Assets\Environments\USVs\Images\" + savePath);
        }
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so with a 0.02 s step the 0.5
        // s countdown runs out after 25 calls.
        timer -= Time.deltaTime;
        if(timer <= 0.0f)
        {
            if(number > 0)
            {
                for (int i = 0; i < mCamera.Length; i++)
                {
                    // Camera index 1 in round 3 gives a file named "1 -3.jpg" in the savePath
                    // folder.
                    Screenshot(mCamera[i], @"C:\Users\galletor\Desktop\mlagents\Multi-USVEnvs-release_17\Assets\Environments\USVs\Images\" + savePath +  "\\" + i.ToString() + " -" + framecount.ToString() + ".jpg");
                }
                timer = 0.5f;
                framecount = framecount + 1;
            }
            number = number - 1;
        }
    }


    private void Screenshot(Camera m_Camera, string filePath)
    {
        // A new RenderTexture and Texture2D are made on every capture and released at its end,
        // when the camera goes back to rendering to the screen.
        RenderTexture rt = new RenderTexture(1024, 1024, 0, RenderTextureFormat.Default, RenderTextureReadWrite.sRGB);
        m_Camera.targetTexture = rt;
        m_Camera.Render();

        // ReadPixels copies from whichever RenderTexture is active, so rt must be made active
        // after the camera has rendered into it.
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D(1024, 1024);
        screenShot.ReadPixels(new Rect(0, 0, screenShot.width, screenShot.height), 0, 0);

        screenShot.Apply();

        File.WriteAllBytes(filePath, screenShot.EncodeToJPG());

        m_Camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        Destroy(screenShot);
    }
}
