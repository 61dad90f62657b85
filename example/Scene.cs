// One scene of the example: the builder that stands in for its scene file, the host's input for
// each frame (held keys, stick values, trainer parameters) and the report printed at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scene
{
    public static Scene Current;
    static bool s_Registered;

    public string Name;
    public int Frames;
    // Host input before frame i of the scene (0 is the first frame after loading).
    public Action<int> OnFrame;
    public Action Report;
    int m_Frame;

    public static void RegisterAll()
    {
        if (s_Registered)
        {
            return;
        }
        s_Registered = true;
        Add("AssetGuarding", 500, GuardingScenes.AssetGuarding);
        Add("PrireLia", 510, GuardingScenes.PrireLia);
        Add("USVDefense", 630, UsvScenes.USVDefense);
        Add("ThreatSearch", 600, UsvScenes.ThreatSearch);
        Add("Navigation", 600, UsvScenes.Navigation);
        Add("UAV", 300, UavScene.UAV);
        Add("Tools", 100, ToolsScene.Tools);
    }

    static void Add(string name, int frames, Func<Scene> build)
    {
        SceneManager.AddScene(name, () =>
        {
            var scene = build();
            scene.Name = name;
            scene.Frames = frames;
            Current = scene;
        });
    }

    // For tests: a fresh world with the named scene loaded.
    public static Scene Load(string name)
    {
        RegisterAll();
        Host.Clear();
        Current = null;
        SceneManager.LoadScene(name);
        return Current;
    }

    // For tests: a fresh world holding what build makes, woken as a loaded scene is.
    public static void Setup(Action build)
    {
        Host.Clear();
        SceneManager.AddScene("Setup", build);
        SceneManager.LoadScene("Setup");
    }

    public void Frame()
    {
        OnFrame?.Invoke(m_Frame++);
    }

    public Scene Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Frame();
            Host.Step();
        }
        return this;
    }
}
