// The UAV scene: drone areas copied by InitializeSettings, a drone piloted with the
// gamepad stick, a drone under a host policy, an orbit camera, timescale keys.
using System;
using System.Linq;
using Common;
using Common.Initialization;
using MLAgentsExamples;
using UAV;
using Unity.MLAgents;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the drone training scene and a one-shot PostAwake listener. The walls, pillar, target and
/// drone are built once under TrainingArea, and the report lists every object whose name starts
/// with TrainingArea.
/// </summary>
public static class UavScene
{
    public static Scene UAV()
    {
        // A fixed seed makes the random placements repeat from run to run.
        UnityEngine.Random.InitState(3);
        var parameters = Academy.Instance.EnvironmentParameters;
        // These parameters are set before InitializeSettings is added, so they exist before the
        // settings component does.
        parameters.Set("env_copys", 3);        // the trainer asks for three areas
        parameters.Set("success_reward", 5);   // read at each episode start
        // The handler is subscribed before the settings component is added.
        InitializeSettings.PostAwake += OnPostAwake;
        var settings = new GameObject("Settings").AddComponent<InitializeSettings>();
        settings.gameObject.AddComponent<AdjustTrainingTimescale>();
        var area = new GameObject("TrainingArea");
        // Everything built through Part becomes a child of this area. The Defender further down is
        // created outside it.
        settings.TrainingArea = area;
        GameObject Part(string name, string tag, Vector3 at, Vector3 size, bool trigger)
        {
            var g = Build.Thing(name, tag, at, size, trigger);
            g.transform.parent = area.transform;
            return g;
        }
        // Four walls round the spawn box, a pillar in a corner, the target trigger.
        for (int i = 0; i < 4; i++)
        {
            // The first two walls stand on the x axis and the last two on the z axis. i = 0 gives
            // (12, 5, 0) and i = 1 gives (-12, 5, 0), both 1x12x25. i = 2 gives (0, 5, 12) and i =
            // 3 gives (0, 5, -12), both 25x12x1.
            var x = i < 2;
            var s = i % 2 == 0 ? 12 : -12;
            Part("Wall" + i, "Wall", new Vector3(x ? s : 0, 5, x ? 0 : s), x ? new Vector3(1, 12, 25) : new Vector3(25, 12, 1), false);
        }
        var pillar = Part("Pillar", "StaticObstacle", new Vector3(-10, 5, -10), new Vector3(2, 12, 2), false);
        var target = Part("Target", "Target", new Vector3(3, 5, 3), new Vector3(2, 2, 2), true);
        // The area's spawn box is 12x6x12 around (0, 5, 0) and is handed over as WallSpawnArea.
        // The drone's own box below is 8x3x8.
        var walls = area.AddComponent<SpawnArea>();
        walls.SpawnCenter = new Vector3(0, 5, 0);
        walls.SpawnSize = new Vector3(12, 6, 12);
        var drone = Part("Drone", "Untagged", new Vector3(0, 5, 0), Vector3.one, false);
        drone.AddComponent<Rigidbody>();
        drone.AddComponent<DroneMovement>().speed = 15;
        var spawn = drone.AddComponent<SpawnArea>();
        spawn.SpawnCenter = new Vector3(0, 5, 0);
        spawn.SpawnSize = new Vector3(8, 3, 8);
        var fix = new GameObject("FixRotation");
        fix.transform.parent = drone.transform;
        // Four continuous actions and no discrete branch.
        var agent = Build.Agent<UAVAgent>(drone, 4, 0);
        agent.FixRotation = fix.transform;
        agent.WallSpawnArea = walls;
        agent.Target = target;

        // A drone driven by a host policy (its Heuristic writes nothing).
        var defender = Build.Thing("Defender", "Untagged", new Vector3(0, 5, -60), Vector3.one, false);
        var defenderBody = defender.AddComponent<Rigidbody>();
        var feeds = defender.AddComponent<DroneMovement>();
        var defenderAgent = Build.Agent<UAVDefenderAgent>(defender, 4, 0);
        // The policy writes the same four values, 0.5, 1, 0.25 and -0.5, into the continuous
        // actions every time it runs.
        defenderAgent.Policy = a => { var c = a.ContinuousActions; c[0] = 0.5f; c[1] = 1; c[2] = 0.25f; c[3] = -0.5f; };

        var camera = new GameObject("MainCamera");
        camera.transform.position = new Vector3(0, 8, -15);
        camera.AddComponent<Camera>();
        var orbit = camera.AddComponent<SmoothCamera>();
        orbit.Target = drone.transform;

        // Two frames per key, so (f - 200) / 2 maps frames 200 to 209 onto Alpha3, Alpha0, Alpha0,
        // Alpha9, Alpha1.
        var keys = new[] { KeyCode.Alpha3, KeyCode.Alpha0, KeyCode.Alpha0, KeyCode.Alpha9, KeyCode.Alpha1 };
        string reset = "", scales = "", ends = "", touch = "";
        int seen = 0;
        Action<int> onFrame = f =>
        {
            // Pilot: at the target, then into the wall away from it, then at the pillar, then the target again.
            var p = drone.transform.position;
            // The completed-episode count picks the goal. Phase 1 aims 30 along x away from the
            // target's side, phase 2 aims at the pillar, and every other phase aims at the target.
            var phase = agent.CompletedEpisodes;
            // What the drone touched just before each episode ended.
            ends += phase > seen ? touch + " " : "";
            seen = phase;
            var box = drone.GetComponent<Collider>().bounds;
            // Every active collider whose bounds overlap the drone's, triggers included, adds its
            // tag. An empty string means no contact.
            touch = string.Join("+", Object.FindObjectsOfType<Collider>(false).Where(c => c.gameObject != drone && c.bounds.Intersects(box)).Select(c => c.gameObject.tag));
            // With the drone at x 5 and the target at x 3, phase 1 aims 30 further east, at x 35,
            // away from the target.
            var goal = phase == 1 ? p + new Vector3((p.x > target.transform.position.x ? 30 : -30), 0, 0)
                : phase == 2 ? pillar.transform.position : target.transform.position;
            // The offset is taken into the drone's local frame, so the stick carries its right and
            // forward parts. A stick longer than 1 is scaled to length 1: (3, 4) becomes (0.6,
            // 0.8).
            var l = drone.transform.InverseTransformDirection(goal - p);
            var stick = new Vector2(l.x, l.z);
            InputSystem.SetControl("<Gamepad>/leftStick", stick.magnitude > 1 ? stick * (1 / stick.magnitude) : stick);
            // The right stick's y carries the height difference, clamped to [-1, 1].
            InputSystem.SetControl("<Gamepad>/rightStick", new Vector2(0.2f, Mathf.Clamp(l.y, -1, 1)));
            // Mouse: orbit and raise with the right button held (9 deltas pass the height clamp), one
            // delta without it, then zoom in past the floor of 2 and back out.
            InputSystem.SetControl("<Mouse>/rightButton", f >= 20 && f < 30 ? 1 : 0);
            if (f > 20 && f <= 31)
            {
                InputSystem.SetControl("<Mouse>/delta", new Vector2(40, -10));
            }
            if (f >= 40 && f <= 45)
            {
                // Frames 40 to 44 scroll by -3 each, and frame 45 scrolls back by +4.
                InputSystem.SetControl("<Mouse>/scroll/y", f < 45 ? -3 : 4);
            }
            if (f == 0)
            {
                parameters.Set("failure_reward", -2);  // the trainer changes it during the run
            }
            if (f == 100)
            {
                // reset logs the flag before the set, then "set", then its value on frame 100 and
                // again on frame 101.
                reset = $"{InitializeSettings.ForceReset}, set";
                parameters.Set("force_reset", 1);
            }
            if (f == 100 || f == 101)
            {
                reset += $" {InitializeSettings.ForceReset}";
            }
            if (f == 150)
            {
                // The trainer's max-step interrupt; a new episode zeroes the momentum.
                var v = defenderBody.velocity;
                // The velocity is read before the interrupt, so the printed pair compares it
                // before and after the new episode begins.
                defenderAgent.EpisodeInterrupted();
                Console.WriteLine($"Defender episode start: velocity {v} -> {defenderBody.velocity}");
            }
            if (f >= 200 && f < 210)
            {
                var k = keys[(f - 200) / 2];
                // The even frame presses the key and the next odd frame releases it and logs
                // Time.timeScale, giving one press-release pair per key.
                if (f % 2 == 0)
                {
                    Input.Hold(k);
                }
                else
                {
                    Input.Release(k);
                    scales += $" {k}:{Time.timeScale}";
                }
            }
        };
        Action report = () =>
        {
            Console.WriteLine($"Drone rewards success {agent.SuccessReward}, failure {agent.FailureReward}; episodes ended touching: {ends}");
            Console.WriteLine($"Drone at {drone.transform.position}, target at {target.transform.position}, observations {string.Join(" ", agent.GetObservations().Select(o => o.ToString("0.##")))}");
            // Layers are printed relative to TrainingArea0's index, so an object on layer
            // TrainingArea0 + k reads as TrainingArea k.
            var layer0 = LayerMask.NameToLayer("TrainingArea0");
            foreach (var a in Object.FindObjectsOfType<Transform>(true).Where(t => t.gameObject.name.StartsWith("TrainingArea")))
            {
                // GetComponentInChildren picks up the drone agent under each listed object.
                Console.WriteLine($"{a.gameObject.name} at {a.position}, layer TrainingArea{a.gameObject.layer - layer0}; {Build.Show(a.GetComponentInChildren<UAVAgent>())}");
            }
            Console.WriteLine($"ForceReset before, at the set, after the next step: {reset}");
            var g = Host.DrawGizmos();
            Console.WriteLine($"Gizmos: {g.Count(x => x.Kind == "Line")} lines, wire cubes at {string.Join(" ", g.Where(x => x.Kind == "WireCube").Select(x => x.From))}");
            // Each public DroneMovement field whose name begins with "custom" is read from the
            // defender's component and printed without its first 11 characters.
            var fs = typeof(DroneMovement).GetFields().Where(x => x.Name.StartsWith("custom")).Select(x => $"{x.Name.Substring(11)} {x.GetValue(feeds)}");
            Console.WriteLine($"Defender feeds {string.Join(", ", fs)}; velocity {defenderBody.velocity}");
            var c = camera.transform.position - drone.transform.position;
            Console.WriteLine($"Camera: Distance {orbit.Distance}, Height {orbit.Height}, offset from drone {c}");
            Console.WriteLine($"Timescale after keys:{scales}");
        };
        return new Scene { OnFrame = onFrame, Report = report };
    }

    // The host subscribes once before the scene wakes.
    static void OnPostAwake()
    {
        // The handler removes itself, so it runs once even if PostAwake is raised again.
        InitializeSettings.PostAwake -= OnPostAwake;
        // The count includes inactive UAVAgent objects.
        Console.WriteLine($"PostAwake: {Object.FindObjectsOfType<UAVAgent>(true).Length} drone agents");
    }
}
