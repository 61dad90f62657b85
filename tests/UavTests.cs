// Tests of the UAV scene's jobs, InitialScene's scene choice and the rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using Common.Initialization;
using UAV;
using Unity.MLAgents;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Checks the UAV scene's behaviour and InitialScene's scene choice with xUnit. Some tests load the
/// whole UAV scene with Scenes.Load, step it with Run, and find objects with
/// FindObjectsOfType(true), which also returns inactive objects, so the results depend on what the
/// scene contains. Other tests call Host.Clear and build bare objects by hand, keeping the holder
/// inactive until its fields are set and stepping with Host.Step. One test starts a separate dotnet
/// process so that --scene is on a real command line.
/// </summary>
public class UavTests
{
    /// <summary>
    /// Takes the first InitializeSettings found and the UAVAgent under its TrainingArea; a scene
    /// with no InitializeSettings makes the index throw.
    /// </summary>
    static UAVAgent Pilot() => Object.FindObjectsOfType<InitializeSettings>(true)[0].TrainingArea.GetComponentInChildren<UAVAgent>();

    [Fact]
    public void DroneReachesTargetThenFailsOnWallAndPillar()
    {
        var scene = Scenes.Load("UAV");
        var agent = Pilot();
        scene.Run(150);
        // Only the first three rewards are compared, in the order they came: 5 when the target is
        // reached, then -2 for each of the two failures.
        Assert.Equal(new[] { 5f, -2f, -2f }, agent.EpisodeRewards.Take(3));
        Assert.Equal(9, agent.GetObservations().Count);
        var p = agent.Target.transform.localPosition;
        // Spawned in the agent's area, away from where the scene put it.
        Assert.True(Mathf.Abs(p.x) <= 8 && Mathf.Abs(p.y - 5) <= 3 && Mathf.Abs(p.z) <= 8 && p != new Vector3(3, 5, 3));
    }

    [Fact]
    public void DefenderActionsReachFeedsAndEpisodeStartZeroesMomentum()
    {
        var scene = Scenes.Load("UAV");
        var agent = Object.FindObjectsOfType<UAVDefenderAgent>(true)[0];
        var feeds = agent.GetComponent<DroneMovement>();
        scene.Run(5);
        // The feeds are read in pairs (leftward/rightward, forward/backward,
        // rotateLeft/rotateRight, upward/downward), and in each pair the expected values have
        // opposite signs.
        Assert.Equal(new[] { -0.5f, 0.5f, 1f, -1f, -0.25f, 0.25f, -0.5f, 0.5f }, new[] { feeds.customFeed_leftward, feeds.customFeed_rightward,
            feeds.customFeed_forward, feeds.customFeed_backward, feeds.customFeed_rotateLeft, feeds.customFeed_rotateRight, feeds.customFeed_upward, feeds.customFeed_downward });
        var body = agent.GetComponent<Rigidbody>();
        Assert.NotEqual(Vector3.zero, body.velocity);
        // No frame runs between this call and the next assertion, so the velocities must be zeroed
        // during the call itself.
        agent.EpisodeInterrupted();
        Assert.True(body.velocity == Vector3.zero && body.angularVelocity == Vector3.zero);
    }

    [Fact]
    public void SettingsCopyAreasAndFlagForceResetForOneStep()
    {
        int fired = 0;
        // Each PostAwake call adds the number of UAVAgents that exist at that moment, so the total
        // reflects both how many calls there are and when each one happens.
        Action count = () => fired += Object.FindObjectsOfType<UAVAgent>(true).Length;
        InitializeSettings.PostAwake += count;
        var scene = Scenes.Load("UAV");
        // Unsubscribing here stops the static event from calling this lambda again in later tests.
        InitializeSettings.PostAwake -= count;
        Assert.Equal(3, fired);
        var areas = Object.FindObjectsOfType<Transform>(true).Where(t => t.gameObject.name.StartsWith("TrainingArea")).ToList();
        // The comparison depends on order, so FindObjectsOfType must return the original area at
        // the origin first, then the copies at +35 z and at (35, 0, 35).
        Assert.Equal(new[] { "(0.00, 0.00, 0.00)", "(0.00, 0.00, 35.00)", "(35.00, 0.00, 35.00)" }, areas.Select(t => t.position.ToString()));
        Assert.Equal(new[] { 10, 11, 12 }, areas.Select(t => t.gameObject.layer));
        // One WireCube gizmo per training area is expected, three in all.
        Assert.Equal(3, Host.DrawGizmos().Count(g => g.Kind == "WireCube"));
        Academy.Instance.EnvironmentParameters.Set("force_reset", 1);
        // The flag is read straight after the parameter is set, before any frame has run.
        Assert.True(InitializeSettings.ForceReset);
        scene.Run(1);
        Assert.False(InitializeSettings.ForceReset);
    }

    [Fact]
    public void CameraFollowsOrbitsRaisesAndZooms()
    {
        var scene = Scenes.Load("UAV");
        var cam = Object.FindObjectsOfType<SmoothCamera>(true)[0];
        scene.Run(60);
        // The drone stops, and the camera settles where nine deltas of 40 (36 degrees), the height clamp and the zoom put it.
        var t = cam.Target;
        t.GetComponent<DroneMovement>().enabled = false;
        // The target is stopped so that the camera has a fixed point to settle on during the next
        // 40 frames.
        t.GetComponent<Rigidbody>().velocity = t.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        scene.Run(40);
        // This is the expected camera position: six units behind the target along its forward
        // direction turned 36 degrees about the up axis, raised by the height limit of 10.
        var wanted = t.position + Quaternion.AngleAxis(36, Vector3.up) * t.forward * -6 + Vector3.up * 10;
        Assert.True(Vector3.Distance(wanted, cam.transform.position) < 0.05f);
    }

    [Fact]
    public void TimescaleKeysSetAndDouble()
    {
        var scene = Scenes.Load("UAV");
        scene.Run(200);
        // Takes five readings, each after two more frames, so every timescale key gets its own
        // pair of frames.
        var seen = Enumerable.Range(0, 5).Select(_ => { scene.Run(2); return Time.timeScale; }).ToArray();
        Assert.Equal(new[] { 3f, 6f, 12f, 9f, 1f }, seen);
    }

    [Fact]
    public void InitialSceneWithoutSceneArgumentQuits()
    {
        // After Host.Clear the Boot object is the only thing in the host, so a single step with no
        // --scene argument must lead to a quit request.
        Host.Clear();
        new GameObject("Boot").AddComponent<InitialScene>();
        Host.Step();
        Assert.True(Application.QuitRequested);
    }

    // The start, run as its own process so that --scene is on its command line.
    [Fact]
    public void StartWithSceneArgumentLoadsThatScene()
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--scene", "Tools", "--frames", "1" })
        {
            start.ArgumentList.Add(arg);
        }
        using var process = Process.Start(start);
        // Standard output is read to the end before waiting, so the child process cannot block on
        // a full pipe; WaitForExit returns false if the 60-second limit runs out.
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(60000));
        Assert.Contains("== Tools after 1 frames ==", output);
    }

    [Fact]
    public void CopiesFollowTheSpiral()
    {
        Host.Clear();
        var area = new GameObject("Area");
        var body = new GameObject("Body");
        body.transform.parent = area.transform;
        body.transform.localScale = new Vector3(20, 1, 20);
        body.AddComponent<MeshRenderer>();
        var holder = new GameObject("Settings");
        // The holder stays inactive so that TrainingArea and NAgents are already set when
        // InitializeSettings wakes on SetActive(true).
        holder.SetActive(false);
        var settings = holder.AddComponent<InitializeSettings>();
        settings.TrainingArea = area;
        settings.NAgents = 10;
        holder.SetActive(true);
        // Ring 1 clockwise from (0,1), then ring 2 from (-1,2); a cell is size 20 + gap 10.
        var cells = new[] { (0, 1), (1, 1), (1, 0), (1, -1), (0, -1), (-1, -1), (-1, 0), (-1, 1), (-1, 2) };
        var copies = Object.FindObjectsOfType<Transform>(true).Where(t => t.gameObject.name == "Area(Clone)");
        // With NAgents set to 10, nine copies are made; for example cell (1, -1) lands at (30, 0,
        // -30).
        Assert.Equal(cells.Select(c => new Vector3(c.Item1 * 30, 0, c.Item2 * 30).ToString()), copies.Select(t => t.position.ToString()));
        // The copies take layers 11 through 19, one after another in spiral order.
        Assert.Equal(Enumerable.Range(11, 9), copies.Select(t => t.gameObject.layer));
    }

    [Fact]
    public void CameraHeightAndDistanceClamp()
    {
        Host.Clear();
        var cam = new GameObject("Camera").AddComponent<SmoothCamera>();
        InputSystem.SetControl("<Mouse>/delta", new Vector2(0, -500));
        // Mouse movement alone leaves the height at 2.5; only a drag with the right button held
        // orbits the camera.
        Assert.Equal(2.5f, cam.Height);   // no orbit without the button
        InputSystem.SetControl("<Mouse>/rightButton", 1);
        InputSystem.SetControl("<Mouse>/delta", new Vector2(0, -500));
        // A large drag in either direction stops at a height of 10 or -10, and a large scroll
        // stops the distance at 2.
        Assert.Equal(10f, cam.Height);
        InputSystem.SetControl("<Mouse>/delta", new Vector2(0, 500));
        Assert.Equal(-10f, cam.Height);
        InputSystem.SetControl("<Mouse>/scroll/y", -50);
        Assert.Equal(2f, cam.Distance);
    }

    // The physics' messages to the drone, then one decision.
    [Theory]
    [InlineData(new[] { "Target" }, true, null)]          // trigger exit clears
    [InlineData(new[] { "Wall" }, true, null)]            // collision exit clears
    [InlineData(new[] { "StaticObstacle" }, true, null)]
    [InlineData(new[] { "Wall", "Target" }, false, 10f)]  // the target wins
    public void ContactFlagsAndExits(string[] tags, bool exit, float? reward)
    {
        Host.Clear();
        var drone = new GameObject("Drone");
        // The drone stays inactive while its components and fields are wired, then SetActive(true)
        // starts it.
        drone.SetActive(false);
        drone.AddComponent<Rigidbody>();
        drone.AddComponent<DroneMovement>();
        var agent = drone.AddComponent<UAVAgent>();
        agent.ContinuousActionSize = 4;
        agent.Policy = a => { };
        agent.FixRotation = drone.transform;
        agent.WallSpawnArea = drone.AddComponent<SpawnArea>();
        agent.Target = new GameObject("Target");
        drone.SetActive(true);
        foreach (var phase in exit ? new[] { "Enter", "Exit" } : new[] { "Enter" })
        {
            foreach (var tag in tags)
            {
                var other = new GameObject(tag) { tag = tag }.AddComponent<BoxCollider>();
                var trigger = tag == "Target";
                // The private handler is called by reflection: an object tagged Target goes
                // through OnTrigger* with the collider, and any other tag goes through
                // OnCollision* with a Collision wrapping the collider.
                typeof(UAVAgent).GetMethod((trigger ? "OnTrigger" : "OnCollision") + phase, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(agent, new object[] { trigger ? other : new Collision { collider = other } });
            }
        }
        Host.Step();
        // A single step produces the decision: there is no reward when every contact was exited,
        // and 10 when a wall and the target are both still touching.
        Assert.Equal(reward == null ? new float[0] : new[] { reward.Value }, agent.EpisodeRewards);
    }
}
