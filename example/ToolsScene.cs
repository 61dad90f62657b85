// The Tools scene: the tool scripts and helpers, set up as a scene file would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using NWH.Common.PostProcessing;
using NWH.DWP2.ShipController;
using UnityEngine;
using UnityEngine.Perception.GroundTruth;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;

/// <summary>
/// Builds one scene that puts the tool components side by side. The builder wires everything up
/// front, the per-frame hook pokes some of them at fixed frames and logs changes, and the report
/// reads their state back at the end.
/// </summary>
public static class ToolsScene
{
    // CameraSave's Windows path is a plain file name on Linux: the run works in Images beside the binaries.
    public static readonly string Images = Path.Combine(AppContext.BaseDirectory, "Images");

    public static Scene Tools()
    {
        // Every entry already in Images is deleted first, so the report's listing shows only what
        // this run wrote.
        var dir = Directory.CreateDirectory(Images);
        Array.ForEach(dir.GetFileSystemInfos(), e => e.Delete());
        // From here on, relative paths resolve inside Images. That covers CameraSave's savePath
        // "tools" and the report's listing of ".".
        Directory.SetCurrentDirectory(dir.FullName);
        // Each camera looks at the origin from its given point. The main one at (0, 20, -40) is
        // also the marker's screen camera and the camera handed to the render passes in the
        // report.
        Camera Cam(string name, Vector3 at)
        {
            var c = new GameObject(name).AddComponent<Camera>();
            c.transform.position = at;
            c.transform.LookAt(Vector3.zero);
            return c;
        }
        var main = Cam("MainCamera", new Vector3(0, 20, -40));
        var save = new GameObject("CameraSave").AddComponent<CameraSave>();
        save.savePath = "tools";
        // number starts at 2, and the report prints its value afterwards. The two cameras in
        // mCamera sit opposite each other on the x axis.
        save.number = 2;
        save.mCamera = new[] { Cam("Cam0", new Vector3(30, 10, 0)), Cam("Cam1", new Vector3(-30, 10, 0)) };
        // It is deactivated right after creation, so only the report's search that includes
        // inactive objects finds it.
        Cam("SpareCamera", new Vector3(0, 10, 30)).gameObject.SetActive(false);

        // Nearest-boat finders: Ship-layer boats by the checker (one on Default, one too far); tagged
        // boats by the runner.
        int ship = LayerMask.NameToLayer("Ship");
        // Every helper boat is a non-trigger 2x1x4 box. Layer 0 and Untagged are the defaults, so
        // only boats given a layer or tag differ.
        GameObject Boat(string name, float x, float z, int layer = 0, string tag = "Untagged")
        {
            var b = Build.Thing(name, tag, new Vector3(x, 0, z), new Vector3(2, 1, 4), false);
            b.layer = layer;
            return b;
        }
        // Seen from the checker at (0, -30): OnDefault is 2 away, ShipNear 4, ShipSide 6 and
        // ShipOut 20. The closest box is therefore the one on layer 0 rather than on Ship.
        var checker = Boat("Checker", 0, -30).AddComponent<CheckCollider>();
        Boat("ShipNear", 0, -26, ship);
        Boat("ShipSide", 6, -30, ship);
        Boat("OnDefault", 0, -28);
        Boat("ShipOut", 0, -50, ship);
        // From the runner's start at (0, 20), Ship lies 3 away, Attacker about 5.4 and Defender
        // about 6.7.
        Boat("Ship", -3, 20, 0, "ship");
        Boat("Attacker", -5, 22, 0, "attacker");
        Boat("Defender", 3, 26, 0, "defender");
        var runner = Boat("Runner", 0, 20);
        var line = runner.AddComponent<RunLine>();
        line.isRun = true;
        line.distance = 0.2f;
        line.target = Boat("Goal", 40, 30);
        var finder = runner.AddComponent<checkObstacle>();

        // Followers and scripted motion: a pitched ferry under way, its follower and UI marker; a spiralling boat.
        var ferry = Build.Boat("Ferry", "Untagged", new Vector3(0, 2, -10), 45);
        // Multiplying on the right applies the -10 degree tilt about the ferry's own x axis after
        // its 45 degree heading. The pitch therefore follows the hull, not the world axes.
        ferry.transform.rotation *= Quaternion.AngleAxis(-10, Vector3.right);
        ferry.GetComponent<AdvancedShipController>().input.Throttle = 0.5f;
        var follower = new GameObject("Follower").AddComponent<FollowShip>();
        follower.followship = ferry;
        var marker = new GameObject("Marker").AddComponent<FollowUSV>();
        marker.followUSV = ferry;
        marker.MainCamera = main;
        marker.offset = new Vector2(0, 30);
        // The report's turn list comes from this object's distance to the origin, sampled once per
        // frame in the hook below.
        var circle = new GameObject("Circler").AddComponent<RunCircle>();
        circle.isRun = true;
        circle.angle = 0.3f;
        circle.distance = 0.05f;
        circle.DistanceScale = 1;

        // Gizmos and spawn helpers: a ring gizmo, a flat spawn box, a dock of two renderers.
        var ring = new GameObject("Ring").AddComponent<drawCircle>();
        ring.transform.position = new Vector3(0, 0, 40);
        ring.circle_scale = 5;
        var spawn = new GameObject("Spawn").AddComponent<SpawnArea>();
        spawn.SpawnCenter = new Vector3(0, 0, -10);
        // The spawn box has zero height. The report prints the y of the last gizmo line and three
        // points generated from it.
        spawn.SpawnSize = new Vector3(5, 0, 5);
        var dock = Boat("Dock", 20, -10);
        // Pier becomes Dock's child, which gives the report's GetBounds call a two-object
        // hierarchy to measure.
        Boat("Pier", 23, -6).transform.parent = dock.transform;

        // Obstacle generation and post-processing: templates under a generator scaled by 2; two guarded
        // controllers, the working one woken at frame 5.
        var generator = new GameObject("Obstacles").AddComponent<ObstacleGenerator>();
        // With a scale of 2 on the generator, each obstacle's collider size in the report shows
        // whether it picked up that scale. Rock and Buoy are ordinary boats in the scene, used as
        // templates with counts 3 and 1.
        generator.transform.localScale = Vector3.one * 2;
        generator.ObstacleCounts.Add(new ObjectCount { Go = Boat("Rock", -20, 0), Count = 3 });
        generator.ObstacleCounts.Add(new ObjectCount { Go = Boat("Buoy", -25, 0), Count = 1 });
        var resources = new PostProcessResources();
        // NoResources gets nothing assigned, and NoLayer gets resources plus the layer name
        // Missing. PostFX starts inactive and is activated only at frame 5, after the
        // PostProcessLayer count is printed.
        new GameObject("NoResources").AddComponent<PostProcessingController>();
        var noLayer = new GameObject("NoLayer").AddComponent<PostProcessingController>();
        noLayer.resources = resources;
        noLayer.postProcessingLayer = "Missing";
        var postFX = new GameObject("PostFX");
        postFX.SetActive(false);
        postFX.AddComponent<PostProcessingController>().resources = resources;

        // This state carries across frames. nearest and turns accumulate logs, and cur is the last
        // nearest name recorded; it starts null, so frame 0 always records. prev and last hold the
        // two previous radii.
        string nearest = "", turns = "", cur = null;
        float prev = 0, last = 0;
        Action<int> onFrame = f =>
        {
            if (f == 0)
            {
                generator.GenerateObstacles();   // the inspector button
            }
            if (f == 3)
            {
                checker.enabled = false;   // enough of its per-frame log
            }
            if (f == 5)
            {
                Console.WriteLine($"PostProcessLayers after the guarded controllers: {Object.FindObjectsOfType<PostProcessLayer>(true).Length}");
                postFX.SetActive(true);
            }
            var n = finder.closestObj == null ? "none" : finder.closestObj.name;
            // The assignment inside the interpolation runs only on the true branch. Each entry
            // therefore marks a frame where the nearest object's name changed.
            nearest += n != cur ? $" {cur = n}@{f}" : "";
            var r = circle.transform.position.magnitude;
            // A turn is a sign change between successive radius steps, logged against the previous
            // frame. For radii 1.0, 1.2, 1.1: (1.1 - 1.2) * (1.2 - 1.0) = -0.02 < 0, so 1.20 is
            // logged at f - 1. Because prev and last start at 0, frame 0 never logs a turn.
            turns += (r - last) * (last - prev) < 0 ? $" {last:0.00}@{f - 1}" : "";
            prev = last;
            last = r;
        };
        Action report = () =>
        {
            // The listing reads the working directory, which is Images since the builder moved
            // there.
            Console.WriteLine($"CameraSave: number now {save.number}; in {Images}:");
            foreach (var e in Directory.GetFileSystemEntries(".").OrderBy(e => e))
            {
                Console.WriteLine($"  '{Path.GetFileName(e)}' " + (File.Exists(e) ? $"{new FileInfo(e).Length} bytes" : "(folder)"));
            }
            Console.WriteLine($"CheckCollider: {checker.cols.Length} Ship colliders near, nearest {checker.closestObj.name}");
            Console.WriteLine($"RunLine: runner at {runner.transform.position}; checkObstacle nearest:{nearest}");
            Console.WriteLine($"FollowShip: ferry {ferry.transform.position} {ferry.transform.forward}, follower {follower.transform.position} {follower.transform.forward}");
            Console.WriteLine($"FollowUSV: marker {marker.transform.position}, ferry on screen {main.WorldToScreenPoint(ferry.transform.position)}");
            Console.WriteLine($"RunCircle turns (radius@frame):{turns}");
            var drawn = Host.DrawGizmos();
            Utils.DrawCircleArea(3);
            Utils.DrawCircleArea(new Vector3(0, 0, -10), 2, Color.yellow);
            // Lines are counted by colour: green as circle lines, red as spawn-box lines. Last
            // takes the final line in drawn order and throws if no line was drawn.
            var lines = drawn.Where(d => d.Kind == "Line").ToList();
            Console.WriteLine($"Gizmos: {lines.Count(d => d.Color == Color.green)} circle lines, {lines.Count(d => d.Color == Color.red)} spawn-box lines (y {lines.Last().From.y}), {drawn.Count(d => d.Kind == "Sphere")} spheres");
            Console.WriteLine($"ObstacleGenerator: {string.Join(", ", generator.Obstacles.Select(o => o.name + (o.transform.parent == generator.transform ? " (child)" : "") + " size " + o.GetComponent<Collider>().bounds.size))}");
            foreach (var cam in Object.FindObjectsOfType<Camera>(true))
            {
                var g = cam.gameObject;
                // Layers are matched to a camera by game object. The resources check compares by
                // reference with the single instance created in the builder.
                var layers = Object.FindObjectsOfType<PostProcessLayer>(true).Where(p => p.gameObject == g).ToList();
                Console.WriteLine($"{g.name} active {g.activeSelf}: layer {g.layer}, {layers.Count} PostProcessLayer" + string.Concat(layers.Select(l => $" {l.antialiasingMode}, resources {l.resources == resources}")));
            }
            // The renderer's part: build, execute with this frame's camera, clean up.
            var rt = new RenderTexture(64, 64, 0);
            // Only the camera is filled in the rendering data. Every pass gets the same 64x64
            // target and runs with a default render context.
            var data = new RenderingData { cameraData = new CameraData { camera = main } };
            ScriptableRenderPass[] passes = { new InstanceSegmentationUrpPass(main, rt), new LensDistortionUrpPass(main, rt), new SemanticSegmentationUrpPass(main, rt, new SemanticSegmentationLabelConfig()) };
            foreach (var p in passes)
            {
                p.Execute(new ScriptableRenderContext(), ref data);
                ((dynamic)p).Cleanup();
                // Reflection scans the pass's public and private instance fields and takes the
                // first value that is a GroundTruthCrossPipelinePass; First throws if there is
                // none. Its recorded calls and executed camera are then printed.
                var inner = p.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(x => x.GetValue(p)).OfType<GroundTruthCrossPipelinePass>().First();
                Console.WriteLine($"{p.GetType().Name}: target set {p.colorAttachment == rt}, calls [{string.Join(", ", inner.calls)}] on {inner.executedCamera.gameObject.name}");
            }
            var b = Utils.GetBounds(dock);
            // The two points differ by 3 in x, 4 in z and 7 in y. That separates an XZ distance of
            // 5 from the full distance of about 8.6.
            Console.WriteLine($"Utils: GetBounds(Dock) centre {b.center} size {b.size}; XZ distance {Utils.V3ToXZV2Distance(new Vector3(0, 5, 0), new Vector3(3, -2, 4))}");
            float[] arr = { 1, 3, 5, 7 };
            // The search covers indices 0 to 3 of {1, 3, 5, 7}. 5 and 7 are present, 4 falls
            // between two elements, 0 is below the range and 9 above it.
            Console.WriteLine($"BinarySearch {{1,3,5,7}}: {string.Join(" ", new float[] { 5, 7, 4, 0, 9 }.Select(k => $"{k}->{Utils.BinarySearch(arr, 0, 3, k)}"))}");
            Console.WriteLine($"Spawn points: {string.Join(" ", Enumerable.Range(0, 3).Select(_ => spawn.GenerateRandomPosition()))}");
        };
        // OnFrame gets each frame's index before that frame runs, and Report runs once after the
        // loop.
        return new Scene { OnFrame = onFrame, Report = report };
    }
}
