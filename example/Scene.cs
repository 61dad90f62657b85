// One scene of the example: the builder that stands in for its scene file, the host's input for
// each frame (held keys, stick values, trainer parameters) and the report printed at the end.
using System;
using UnityEngine.SceneManagement;

public class Scene
{
    public static Scene Current;

    public string Name;
    public int Frames;
    // Host input before frame i of the scene (0 is the first frame after loading).
    public Action<int> OnFrame;
    public Action Report;
    int m_Frame;

    public static void RegisterAll()
    {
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

    public void Frame()
    {
        OnFrame?.Invoke(m_Frame++);
    }
}
