// The start: stands in for the engine's player. It registers one builder per scene, loads a first
// scene that holds InitialScene, which picks the scene named by --scene, and runs the loop.
using System;
using Common.Initialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int index = Array.IndexOf(args, "--frames");
        int? frames = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : (int?)null;
        Scene.RegisterAll();
        SceneManager.AddScene("Boot", () => new GameObject("InitialScene").AddComponent<InitialScene>());
        SceneManager.LoadScene("Boot");
        for (int i = 0; !Application.QuitRequested && i < (frames ?? (Scene.Current == null ? 1 : Scene.Current.Frames + 1)); i++)
        {
            Scene.Current?.Frame();
            Host.Step();
        }
        if (Scene.Current == null)
        {
            Console.WriteLine(Application.QuitRequested ? "No --scene given: the player quit." : "No scene was loaded.");
            return 0;
        }
        Console.WriteLine($"== {Scene.Current.Name} after {Host.FrameCount} frames ==");
        Scene.Current.Report();
        return 0;
    }
}
