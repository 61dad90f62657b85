/*
 * Looks for a "--scene" flag among the command-line arguments and loads the scene named by the
 * argument that follows it; without the flag the application quits instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Common.Initialization
{
    public class InitialScene : MonoBehaviour
    {
        void Start()
        {
            var args = new List<string>(System.Environment.GetCommandLineArgs());
            var index = args.IndexOf("--scene");
            if (index == -1)
            {
                Application.Quit();
                return;
            }
            
            SceneManager.LoadScene(args[index + 1]);
        }
    }
}
