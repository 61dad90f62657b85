using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine's world is static, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The host's part for tests: a fresh world with a scene in it, then frames run as the start runs them.
public static class Scenes
{
    // A fresh world with the named scene loaded.
    public static Scene Load(string name)
    {
        Scene.RegisterAll();
        Host.Clear();
        Scene.Current = null;
        SceneManager.LoadScene(name);
        return Scene.Current;
    }

    // A fresh world holding what build makes, woken as a loaded scene is.
    public static void Setup(Action build)
    {
        Host.Clear();
        SceneManager.AddScene("Setup", build);
        SceneManager.LoadScene("Setup");
    }

    public static Scene Run(this Scene scene, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            scene.Frame();
            Host.Step();
        }
        return scene;
    }
}
