// Tests of the USV scenes (defence with its bounding-box observation, threat search, navigation) and
// of the rules they rest on.
using System;
using System.Linq;
using Unity.MLAgents.Sensors;
using UnityEngine;
using UnityEngine.Perception.GroundTruth;
using Xunit;
using Object = UnityEngine.Object;

public class UsvTests
{
    static T One<T>() where T : Object => Object.FindObjectsOfType<T>(true).Single();

    [Fact]
    public void DefenseSceneTagsBoatsEndsOnAssetHitAndOnTheTimeLimit()
    {
        var scene = Scenes.Load("USVDefense").Run(1);
        var env = One<USVEnvController>();
        var d = env.defenderUSVsList[0].Agent;
        var tags = Object.FindObjectsOfType<USVExpertController>(true).Select(e => (e.gameObject.name, e.gameObject.tag, e.GetComponent<Labeling>().labels.Single()));
        Assert.Equal(new[] { ("Attacker", "ship_doubt", "ship_doubt"), ("Boat", "ship_danger", "ship_danger"), ("FarBoat", "ship_regular", "ship_regular") }, tags);
        float t = 0;
        for (int frame = 0; env.attack_score.text == "0" && frame < 1000; frame++)
        {
            t = env.m_ResetTimer + 1;
            scene.Run(1);
        }
        // -1 for starting on the asset, +1 for ramming the boat ahead, then the hit's time-scaled penalty.
        Assert.Equal(-1 + 1 + (t - 300) / (t + 1), d.EpisodeRewards.Single(), 4);
        // The reset sends the circling asset back to the centre.
        scene.Run(1);
        Assert.True(env.asset.transform.position == Vector3.zero);
        // The attacker starts its round again at the first waypoint.
        var attacker = env.attackUSVsList[0].Agent;
        var toWaypoint = attacker.getAngle(attacker.transform.forward, attacker.targets[0].position - attacker.transform.position);
        Assert.Equal(Math.Sign(toWaypoint), Math.Sign(attacker.getController().input.Steering));
        // The defender stays on the asset: the attacker turns away until the time limit; then it rams again.
        scene.Run(419);
        Assert.Equal(("1", "1", "1"), (env.defender_score.text, env.attack_score.text, env.defender_num.text));
        Assert.Equal(-1f, d.EpisodeRewards[1]);
        Assert.Equal(40, d.GetObservations().Count);
    }

    [Fact]
    public void DefenderSensorPaintsTheBoxesItObserves()
    {
        Scenes.Load("USVDefense").Run(580);
        var d = One<DefenderUSVAgent>();
        var o = d.GetObservations();
        var rgb = d.VisualObservations.Single();
        var painted = Enumerable.Range(0, 84 * 84).Where(p => rgb[3 * p] + rgb[3 * p + 1] + rgb[3 * p + 2] > 0).ToList();
        // Red (ship_danger, label 1), rows from the top, inside the box widened by the jitter (up to 1 per edge).
        Assert.Equal(1f, o[4]);
        Assert.Contains((int)(o[1] + o[2] / 2) * 84 + (int)(o[0] + o[3] / 2), painted);
        Assert.All(painted, p => Assert.True(rgb[3 * p] == 1 && rgb[3 * p + 1] == 0 && rgb[3 * p + 2] == 0
            && p % 84 >= (int)o[0] && p % 84 < o[0] + o[3] + 2 && p / 84 >= (int)o[1] && p / 84 < o[1] + o[2] + 2));
    }

    [Fact]
    public void SearchSceneLiftsFoundThreatsAndRewardsTheQuickFinish()
    {
        var scene = Scenes.Load("ThreatSearch");
        var env = One<USVThreatSearchEnvController>();
        var s = env.defenderUSVsList.Select(i => i.Agent).ToList();
        var threat = env.attackUSVsList[0].Agent.transform;
        for (int frame = 0; threat.position.y < 1 && frame < 1000; frame++)
        {
            scene.Run(1);
        }
        Assert.Equal((100.5f, "1", 1f, env.m_ResetTimer.ToString()), (threat.position.y, env.search_num.text, s[0].GetCumulativeReward(), env.search_time.text));
        float t = 0;
        for (int frame = 0; s[0].CompletedEpisodes == 0 && frame < 1000; frame++)
        {
            t = env.m_ResetTimer + 1;
            scene.Run(1);
        }
        // Each searcher: its finds (+1) and other hits (-1), plus MaxEnvironmentSteps / steps.
        Assert.Equal(1 + 360 / t, s[0].EpisodeRewards[0], 4);
        Assert.Equal(-1 + 1 + 360 / t, s[1].EpisodeRewards[0], 4);
        Assert.Equal((0.5f, "0", "1"), (threat.position.y, env.search_num.text, env.search_time.text));
        // The reset restored the count of threats still to find: the next step ends nothing.
        scene.Run(1);
        Assert.Equal(1, s[0].CompletedEpisodes);
    }

    [Fact]
    public void NavigationStartsOnTheRingAndEndsNearTheAsset()
    {
        var scene = Scenes.Load("Navigation");
        var n = One<NavigationUSVAgent>();
        var boat = n.navigationUSV.transform;
        AssertOnRing(boat.position);
        scene.Run(1);
        Assert.Equal(-0.001f * 60, n.GetCumulativeReward(), 4);
        float before = 0;
        for (int frame = 0; n.CompletedEpisodes == 0 && frame < 1000; frame++)
        {
            before = n.GetCumulativeReward();
            scene.Run(1);
        }
        // The last step: -0.001 * (under 10) and +10.
        Assert.InRange(n.EpisodeRewards[0] - before, 9.99f, 10f);
        AssertOnRing(boat.position - n.navigationUSV.GetComponent<Rigidbody>().velocity * Time.fixedDeltaTime);
    }

    // 60 units out on one of the 36 slots, 10 degrees apart.
    static void AssertOnRing(Vector3 p)
    {
        Assert.Equal(60f, new Vector2(p.x, p.z).magnitude, 3);
        var slot = Math.Atan2(p.z, p.x) * Mathf.Rad2Deg / 10;
        Assert.Equal(Math.Round(slot), slot, 3);
    }

    [Theory]
    [InlineData(39, 0, "ship_danger")]
    [InlineData(41, 204, "ship_doubt")]
    [InlineData(41, 206, "ship_regular")]
    public void ExpertRetagsByDistanceAndHeading(float z, float heading, string tag)
    {
        Host.Clear();
        var e = UsvScenes.Expert("E", "ship", new Vector3(0, 0.5f, z), heading, 0, 10);
        Host.Step();
        var colour = tag == "ship_danger" ? Color.red : tag == "ship_doubt" ? (Color)new Color32(248, 100, 0, 255) : Color.green;
        Assert.Equal((tag, tag), (e.gameObject.tag, e.GetComponent<Labeling>().labels.Single()));
        Assert.True(e.GetComponentInChildren<Renderer>().material.color == colour);
    }

    // A defence area alone: defender boat 20 north of a small asset, agent fields set before it wakes.
    static (USVEnvController, DefenderUSVAgent) Defense(float max)
    {
        Host.Clear();
        var env = new GameObject("Env").AddComponent<USVEnvController>();
        env.MaxEnvironmentSteps = max;
        env.defender_score = Build.Text("defender_score");
        env.attack_score = Build.Text("attack_score");
        env.defender_time = Build.Text("defender_time");
        env.defender_num = Build.Text("defender_num");
        env.asset = Build.Thing("Asset", "asset", Vector3.zero, Vector3.one, false);
        env.asset.AddComponent<RunCircle>();
        var boat = Build.Boat("D", "defender", new Vector3(0, 0.5f, 20), 0);
        boat.SetActive(false);
        var d = Build.Agent<DefenderUSVAgent>(boat, 0, 1);
        d.defender = boat;
        d.envController = env;
        d.intention_option = false;
        boat.SetActive(true);
        env.defenderUSVsList.Add(new USVEnvController.defenderUSVInfo { Agent = d });
        return (env, d);
    }

    [Fact]
    public void DefensePenaltyShrinksWithTimeAndScoreTextsCount()
    {
        var (env, d) = Defense(10);
        Host.Run(4);
        Assert.Equal("4", env.defender_time.text);
        env.UnderAttack(null);
        Assert.Equal((4f - 10) / (4 + 1), d.EpisodeRewards.Single(), 5);
        Assert.Equal(("1", "0", "0"), (env.attack_score.text, env.defender_time.text, env.defender_score.text));
        // The time limit: a defender win without penalty.
        Host.Run(10);
        Assert.Equal(("1", 0f), (env.defender_score.text, d.EpisodeRewards[1]));
    }

    [Theory]
    [InlineData(false, "ship_danger", "1")]
    [InlineData(true, "ship_danger", "1")]
    [InlineData(true, "ship_doubt", "0")]
    public void AssetMonitorEndsTheEpisodeOnDangerOnly(bool trigger, string tag, string attacks)
    {
        var (env, _) = Defense(100);
        env.asset.GetComponent<BoxCollider>().isTrigger = trigger;
        env.asset.AddComponent<AssetMonitor>().area = env.gameObject;
        Build.Boat("Ship", tag, Vector3.zero, 0);
        Host.Step();
        Assert.Equal(attacks, env.attack_score.text);
    }

    // A 90-degree camera at the origin looking north, and a flat ship_danger object in front of it.
    static BoundingBoxPerceptionCamera Perception(Vector3 position, Vector3 size, out GameObject target)
    {
        Host.Clear();
        var cam = new GameObject("Camera").AddComponent<Camera>();
        cam.fieldOfView = 90;
        var p = cam.gameObject.AddComponent<BoundingBoxPerceptionCamera>();
        p.LabelColors.Add(new LabelColor { Label = "ship_danger", Color = Color.red });
        target = Build.Thing("Target", "ship_danger", position, size, false);
        target.AddComponent<Labeling>().labels.Add("ship_danger");
        return p;
    }

    [Fact]
    public void BoxSensorFlipsClearsAndJitters()
    {
        // On a 20x20 image the box spans 13.5-17.5 across and 2.5-6.5 down from the top.
        var p = Perception(new Vector3(5.5f, 5.5f, 10), new Vector3(4, 4, 0), out var target);
        var sensor = new BoundingBoxPerceptionRenderTextureSensor(20, 20, p, 0, true, "s", SensorCompressionType.None);
        int[] Painted()
        {
            var o = new float[400];
            sensor.Update();
            sensor.Write(new ObservationWriter(o, new[] { 20, 20, 1 }));
            return Enumerable.Range(0, 400).Where(i => o[i] > 0).ToArray();
        }
        int[] Box(int x, int y, int w, int h) => Enumerable.Range(y, h).SelectMany(r => Enumerable.Range(r * 20 + x, w)).ToArray();
        Assert.Equal(Box(13, 2, 5, 5), Painted());
        // The capture cleared ShouldCapture: the engine's own renders capture nothing more.
        target.transform.position = new Vector3(-5.5f, -5.5f, 10);
        p.GetComponent<Camera>().Render();
        Assert.Equal(13.5f, p.Get_boundingBoxInfos().Single().boundingBox.x, 3);
        Assert.Equal(Box(2, 13, 5, 5), Painted());
        // Jitter, on a box in the middle (8.5-12.5 both ways): each edge moves 0-3 further.
        target.transform.position = new Vector3(0.5f, -0.5f, 10);
        sensor.SetRandom(3);
        UnityEngine.Random.InitState(1);
        var jittered = Painted();
        int left = jittered.Min() % 20, top = jittered.Min() / 20, width = jittered.Max() % 20 - left + 1, height = jittered.Max() / 20 - top + 1;
        Assert.Equal(Box(left, top, width, height), jittered);
        Assert.NotEqual(Box(8, 8, 5, 5), jittered);
        Assert.True(left >= 8 && left <= 11 && top >= 8 && top <= 11 && width <= 8 && height <= 8);
    }

    [Fact]
    public void DefenderObservationIsBoxesPaddedTo40()
    {
        var p = Perception(new Vector3(0, 0, 10), new Vector3(4, 2, 0), out _);
        var g = new GameObject("Defender");
        g.SetActive(false);
        var d = g.AddComponent<DefenderUSVAgent>();
        d.camera_ = p.GetComponent<Camera>();
        d.camera_.Render();
        var sensor = new VectorSensor();
        d.CollectObservations(sensor);
        var box = p.Get_boundingBoxInfos().Single().boundingBox;
        Assert.Equal(new[] { box.x, box.y, box.height, box.width, 1 }.Concat(new float[35]), sensor.Observations);
        // Behind the camera: no box.
        Object.FindObjectsOfType<Labeling>(true).Single().transform.position = new Vector3(0, 0, -10);
        d.camera_.Render();
        Assert.Empty(p.Get_boundingBoxInfos());
        // Nine boxes: the first eight fill the 40 floats.
        for (int i = 0; i < 9; i++)
        {
            Build.Thing("Target" + i, "ship_danger", new Vector3(i * 2 - 8, 0, 20), new Vector3(1, 1, 0), false).AddComponent<Labeling>().labels.Add("ship_danger");
        }
        d.camera_.Render();
        sensor = new VectorSensor();
        d.CollectObservations(sensor);
        Assert.Equal(9, p.Get_boundingBoxInfos().Count);
        Assert.Equal(p.Get_boundingBoxInfos().Take(8).SelectMany(b => new[] { b.boundingBox.x, b.boundingBox.y, b.boundingBox.height, b.boundingBox.width, 1 }), sensor.Observations);
    }

    // The Tools scene's finder is untagged and never has an attacker nearest.
    [Fact]
    public void CheckObstacleLeavesItselfOutAndCountsAttackers()
    {
        Host.Clear();
        var check = Build.Thing("Self", "ship", Vector3.zero, Vector3.one, false).AddComponent<checkObstacle>();
        var attacker = Build.Thing("Attacker", "attacker", new Vector3(0, 0, 5), Vector3.one, false);
        Host.Step();
        Assert.Equal((attacker, 1), (check.closestObj, check.gameObjects.Count));
    }
}
