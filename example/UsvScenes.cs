// The USV scenes: USVDefense (with its bounding-box image observation), ThreatSearch and Navigation,
// as their scene files would set them up.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using UnityEngine;
using UnityEngine.Perception.GroundTruth;
using UnityEngine.UI;

public static class UsvScenes
{
    // A scripted boat: controller, obstacle check and perception label.
    public static USVExpertController Expert(string name, string tag, Vector3 position, float heading, float goV, float safeScale)
    {
        var boat = Build.Boat(name, tag, position, heading);
        var expert = boat.AddComponent<USVExpertController>();
        expert.position = USVExpertController.Position.boatUSV;
        expert.Go_V = goV;
        expert.changeColorOBJ = boat;
        boat.AddComponent<checkObstacle>().safeScale = safeScale;
        boat.AddComponent<Labeling>().labels.Add(tag);
        return expert;
    }

    public static Scene USVDefense()
    {
        UnityEngine.Random.InitState(1);
        var env = new GameObject("USVEnv").AddComponent<USVEnvController>();
        env.MaxEnvironmentSteps = 300;
        env.defender_score = Build.Text("defender_score");
        env.attack_score = Build.Text("attack_score");
        env.defender_time = Build.Text("defender_time");
        env.defender_num = Build.Text("defender_num");
        // The asset spirals a little around the origin.
        var asset = Build.Thing("Asset", "asset", Vector3.zero, new Vector3(4, 2, 4), false);
        env.asset = asset;
        asset.AddComponent<AssetMonitor>().area = env.gameObject;
        var circle = asset.AddComponent<RunCircle>();
        circle.isRun = true;
        circle.DistanceScale = 1;

        // The defender starts on the asset facing north: arriving there touches it (ListenCollide's -1).
        var boat = Build.Boat("Defender", "defender", new Vector3(0, 0.5f, 0), 0);
        // The perception camera rides behind and above the defender, tilted down 15 degrees.
        var cam = new GameObject("DefenderCamera").AddComponent<Camera>();
        cam.transform.parent = boat.transform;
        cam.transform.localPosition = new Vector3(0, 3, -4);
        cam.transform.localRotation = Quaternion.AngleAxis(15, Vector3.right);
        var perception = cam.gameObject.AddComponent<BoundingBoxPerceptionCamera>();
        perception.LabelColors.Add(new LabelColor { Label = "ship_danger", Color = Color.red });
        perception.LabelColors.Add(new LabelColor { Label = "ship_doubt", Color = Color.yellow });
        perception.LabelColors.Add(new LabelColor { Label = "ship_regular", Color = Color.green });
        var sensor = boat.AddComponent<BoundingBoxPerceptionRenderTextureSensorComponent>();
        sensor.PerceptionCamera = perception;
        sensor.Random = 1;
        var d = Build.Agent<DefenderUSVAgent>(boat, 0, 1);
        d.asset = asset;
        d.defender = boat;
        d.envController = env;
        d.camera_ = cam;
        boat.AddComponent<ListenCollide>().DefenderUSVAgent = d;
        env.defenderUSVsList.Add(new USVEnvController.defenderUSVInfo { Agent = d });

        // Attacker: west through a waypoint to the asset (doubt beyond 40, danger within); turns away from a defender within 15.
        var a1 = Expert("Attacker", "attacker", new Vector3(45, 0.5f, 5), 270, 1f, 15);
        a1.position = USVExpertController.Position.attackerUSV;
        a1.targets.Add(new GameObject("Waypoint").transform);
        a1.targets[0].position = new Vector3(22, 0.5f, 8);
        a1.targets.Add(asset.transform);
        env.attackUSVsList.Add(new USVEnvController.attackUSVInfo { Agent = a1 });
        // A boat ahead of the defender, going north within 40 (danger): the defender overtakes and rams it.
        var b1 = Expert("Boat", "ship", new Vector3(0, 0.5f, 12), 0, 0.4f, 10);
        env.shipUSVsList.Add(new USVEnvController.shipUSVInfo { Agent = b1 });
        // A boat passing far out: regular.
        var b2 = Expert("FarBoat", "ship", new Vector3(-45, 0.5f, -20), 0, 0.4f, 10);
        env.shipUSVsList.Add(new USVEnvController.shipUSVInfo { Agent = b2 });

        // What the boats held over the run: tags and the obstacles they avoided.
        var experts = new[] { a1, b1, b2 };
        var seen = experts.ToDictionary(e => e, e => new List<string>());
        var avoided = experts.ToDictionary(e => e, e => new HashSet<string>());
        return new Scene
        {
            // W drives the defender north except in the second episode, where it stays on the asset.
            OnFrame = i =>
            {
                if (env.attack_score.text == "1" && env.defender_score.text == "0")
                {
                    Input.Release(KeyCode.W);
                }
                else
                {
                    Input.Hold(KeyCode.W);
                }
                foreach (var e in experts)
                {
                    if (seen[e].LastOrDefault() != e.gameObject.tag)
                    {
                        seen[e].Add(e.gameObject.tag);
                    }
                    var near = e.GetComponent<checkObstacle>().closestObj;
                    if (near != null)
                    {
                        avoided[e].Add(near.name);
                    }
                }
            },
            Report = () =>
            {
                Console.WriteLine(Build.Show(d));
                foreach (var e in experts)
                {
                    Console.WriteLine($"{Build.Show(e.gameObject)}, label {e.GetComponent<Labeling>().labels[0]}, tags seen {string.Join(" > ", seen[e])}, avoided {string.Join(" ", avoided[e])}");
                }
                Console.WriteLine($"{asset.name}: position {asset.transform.position}");
                Console.WriteLine($"texts: defender_score {env.defender_score.text}, attack_score {env.attack_score.text}, defender_time {env.defender_time.text}, defender_num {env.defender_num.text}");
                var obs = d.GetObservations();
                Console.WriteLine($"observation ({obs.Count} floats): {string.Join(" ", obs.Take(15).Select(o => o.ToString("0.#")))} ...");
                Console.WriteLine($"bounding-box image {sensor.Width}x{sensor.Height}: {Pixels(d.VisualObservations[0])}");
            }
        };
    }

    // Non-black pixels of an RGB observation, counted per colour.
    public static string Pixels(float[] rgb)
    {
        var colours = Enumerable.Range(0, rgb.Length / 3).Select(p => new Color(rgb[3 * p], rgb[3 * p + 1], rgb[3 * p + 2]));
        var groups = colours.Where(c => c != Color.black).GroupBy(c => c.ToString());
        return string.Join(", ", groups.Select(g => $"{g.Key} {g.Count()} px")) + $" (of {rgb.Length / 3})";
    }

    public static Scene ThreatSearch()
    {
        var env = new GameObject("SearchEnv").AddComponent<USVThreatSearchEnvController>();
        env.MaxEnvironmentSteps = 360;
        env.search_time = Build.Text("search_time");
        env.search_num = Build.Text("search_num");
        var asset = Build.Thing("Asset", "asset", new Vector3(5, 0, -20), new Vector3(4, 2, 4), false);
        // Two searchers heading north on two lanes; each lane has one threat, the east one a regular boat first.
        var searchers = new List<USVSearchAgent>();
        var threats = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            var boat = Build.Boat("Searcher" + i, "defender", new Vector3(10 * i, 0.5f, 0), 0);
            var s = Build.Agent<USVSearchAgent>(boat, 0, 1);
            s.asset = asset;
            s.defender = boat;
            s.envController = env;
            boat.AddComponent<ListenThreatCollide>().DefenderUSVAgent = s;
            env.defenderUSVsList.Add(new USVThreatSearchEnvController.defenderUSVInfo { Agent = s });
            searchers.Add(s);
            threats.Add(Build.Boat("Threat" + i, "ship_danger", new Vector3(10 * i, 0.5f, 15 + 10 * i), 180));
            env.attackUSVsList.Add(new USVThreatSearchEnvController.attackUSVInfo { Agent = threats[i] });
        }
        var regular = Build.Boat("Regular", "ship_regular", new Vector3(10, 0.5f, 12), 90);
        return new Scene
        {
            // W drives both searchers except in the second episode, which runs into the time limit.
            OnFrame = i =>
            {
                if (searchers[0].CompletedEpisodes == 1)
                {
                    Input.Release(KeyCode.W);
                }
                else
                {
                    Input.Hold(KeyCode.W);
                }
            },
            Report = () =>
            {
                searchers.ForEach(s => Console.WriteLine(Build.Show(s)));
                threats.Append(regular).ToList().ForEach(t => Console.WriteLine(Build.Show(t)));
                Console.WriteLine($"texts: search_time {env.search_time.text}, search_num {env.search_num.text}");
            }
        };
    }

    public static Scene Navigation()
    {
        UnityEngine.Random.InitState(5);
        var asset = Build.Thing("Asset", "asset", Vector3.zero, new Vector3(4, 2, 4), false);
        var boat = Build.Boat("NavigationUSV", "Untagged", Vector3.zero, 0);
        var n = Build.Agent<NavigationUSVAgent>(boat, 0, 1);
        n.asset = asset;
        n.navigationUSV = boat;
        // Stands in for the trained policy: straight (1) when aimed within 5 degrees, else turn left (2) or right (3).
        n.Policy = a =>
        {
            var to = asset.transform.position - boat.transform.position;
            var forward = boat.transform.forward;
            var act = a.DiscreteActions;
            act[0] = Vector3.Angle(forward, to) < 5 ? 1 : Vector3.Cross(forward, to).y > 0 ? 3 : 2;
        };
        // Where each episode started (on the ring): taken before the first frame and after each end.
        var starts = new List<Vector3>();
        return new Scene
        {
            OnFrame = i =>
            {
                if (starts.Count == n.CompletedEpisodes)
                {
                    // Less this frame's move, which came after the placement.
                    starts.Add(boat.transform.position - boat.GetComponent<Rigidbody>().velocity * Time.fixedDeltaTime);
                }
            },
            Report = () =>
            {
                Console.WriteLine(Build.Show(n));
                var ring = starts.Select(p => $"{p} r {new Vector2(p.x, p.z).magnitude:0.0} at {Math.Atan2(p.z, p.x) * Mathf.Rad2Deg:0} deg");
                Console.WriteLine($"episode starts: {string.Join("; ", ring)}");
                var distance = Vector3.Distance(boat.transform.position, asset.transform.position);
                Console.WriteLine($"{Build.Show(boat)}, {distance:0.0} from the asset");
            }
        };
    }
}
