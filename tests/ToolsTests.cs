// Tests of the Tools scene's jobs and the rules they rest on.
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using NWH.Common.PostProcessing;
using UnityEngine;
using UnityEngine.Perception.GroundTruth;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering.Universal;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Most tests load the Tools scene and run it some steps; the rest build their objects by hand
/// after Host.Clear.
/// </summary>
public class ToolsTests
{
    /// <summary>
    /// Includes inactive objects; First throws when no object has the name.
    /// </summary>
    static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>(true).First(c => c.gameObject.name == name);

    [Fact]
    public void CameraSaveWritesOneJpegPerCameraEachCapture()
    {
        // 100 steps leave four files, named from two indices that are each 0 or 1.
        Scenes.Load("Tools").Run(100);
        // The Windows path is one file name in the working directory, beside an empty folder of that name.
        var files = Directory.GetFiles(ToolsScene.Images).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        // Only the part from the last \Images\ on is compared, which drops the working-directory
        // prefix.
        Assert.Equal(new[] { "0 -0", "0 -1", "1 -0", "1 -1" }.Select(n => @"\Images\tools\" + n + ".jpg"), files.Select(f => f.Substring(f.LastIndexOf(@"\Images\"))));
        var jpg = File.ReadAllBytes(Path.Combine(ToolsScene.Images, files[0]));
        // 0xFF 0xC0 is the JPEG baseline start-of-frame marker; stopping the search at Length - 9
        // keeps the reads up to sof + 8 inside the array.
        int sof = Enumerable.Range(0, jpg.Length - 9).First(i => jpg[i] == 0xFF && jpg[i + 1] == 0xC0);
        // The file must open with the FF D8 start-of-image marker; the frame header holds height
        // and then width as big-endian 16-bit values, both 1024 here.
        Assert.Equal((0xFF, 0xD8, 1024, 1024), (jpg[0], jpg[1], jpg[sof + 5] << 8 | jpg[sof + 6], jpg[sof + 7] << 8 | jpg[sof + 8]));
    }

    [Fact]
    public void FindersPickTheNearestBoat()
    {
        var scene = Scenes.Load("Tools");
        // Looked up before any step, then read again as the scene runs on.
        var runner = Find<checkObstacle>("Runner");
        scene.Run(2);
        Assert.Equal("ShipNear", Find<CheckCollider>("Checker").closestObj.name);   // Ship layer only, in range
        Assert.Equal("Ship", runner.closestObj.name);
        scene.Run(20);
        // Twenty steps later the runner's closest boat is the Defender; 45 steps after that
        // nothing is in range and closestObj is null.
        Assert.Equal("Defender", runner.closestObj.name);
        scene.Run(45);
        Assert.Null(runner.closestObj);
    }

    [Fact]
    public void FollowersAndScriptedRunsMove()
    {
        var scene = Scenes.Load("Tools");
        var ferry = Find<Transform>("Ferry");
        var circle = Find<RunCircle>("Circler").transform;
        // Records the circler's distance from the origin after each of 100 single steps.
        var radii = Enumerable.Range(0, 100).Select(_ => { scene.Run(1); return circle.position.magnitude; }).ToList();
        Assert.InRange(radii.Max(), 1f, 1.1f);
        // After the peak the distance must fall under 0.01, and the last value must be above 0.5.
        Assert.True(radii.Skip(radii.IndexOf(radii.Max())).Min() < 0.01f && radii.Last() > 0.5f);   // out, back to 0, out again
        // 0.2 a step toward the goal at (40, 30), bending as the direction is taken anew each step.
        var run = Find<RunLine>("Runner").transform.position - new Vector3(0, 0, 20);
        Assert.True(Mathf.Abs(run.magnitude - 20) < 1e-3f && run.z > 4.5f);
        // Both followers run in FixedUpdate, before the physics step moves the ferry.
        var before = ferry.position - ferry.GetComponent<Rigidbody>().velocity * Time.deltaTime;
        var follower = Find<FollowShip>("Follower").transform;
        // The follower takes the ferry's x and z but keeps its own height of 0.5.
        Assert.True(new Vector3(before.x, 0.5f, before.z) == follower.position);
        // The ferry is pitched while the follower's forward stays level.
        Assert.True(ferry.forward.y > 0.1f && Mathf.Abs(follower.forward.y) < 1e-5f);
        var marker = Find<FollowUSV>("Marker");
        // The marker must sit at the ferry's screen point plus its offset.
        var screen = (Vector2)marker.MainCamera.WorldToScreenPoint(before) + marker.offset;
        Assert.True(Vector2.Distance(screen, marker.transform.position) < 0.01f);
    }

    [Fact]
    public void GizmosDrawCircleSpawnBoxAndSpheres()
    {
        Scenes.Load("Tools");
        var drawn = Host.DrawGizmos();
        var circle = drawn.Where(d => d.Color == Color.green).ToList();
        // 63 green segments all start 5 from (0, 0, 40), a circle of radius 5 around that point.
        Assert.Equal(63, circle.Count);
        Assert.All(circle, d => Assert.Equal(5, Vector3.Distance(d.From, new Vector3(0, 0, 40)), 3));
        var box = drawn.Where(d => d.Color == Color.red).ToList();
        // 12 red lines, the edges of a box, all at a height of ±0.01.
        Assert.Equal(12, box.Count);
        Assert.All(box, d => Assert.Equal(0.01f, Mathf.Abs(d.From.y)));
        Utils.DrawCircleArea(3);
        // The last record must be a sphere whose radius, 3, sits in To.x.
        Assert.Equal(("Sphere", 3f), (drawn.Last().Kind, drawn.Last().To.x));
    }

    [Fact]
    public void GeneratorAddsTemplateAndClonesAsChildren()
    {
        var scene = Scenes.Load("Tools");
        var gen = Object.FindObjectsOfType<ObstacleGenerator>(true)[0];
        scene.Run(1);
        // The template Rock comes first, then its two clones, then Buoy; only the clones are
        // children of the generator.
        Assert.Equal(new[] { "Rock", "Rock(Clone)", "Rock(Clone)", "Buoy" }, gen.Obstacles.Select(o => o.name));
        Assert.Equal(new[] { false, true, true, false }, gen.Obstacles.Select(o => o.transform.parent == gen.transform));
        // The generator is scaled by 2; the clones keep the template's world size.
        Assert.All(gen.Obstacles, o => Assert.Equal(new Vector3(2, 1, 4), o.GetComponent<Collider>().bounds.size));
    }

    [Fact]
    public void EveryCameraGetsOnePostProcessLayer()
    {
        Scenes.Load("Tools").Run(10);
        var cams = Object.FindObjectsOfType<Camera>(true);
        // Four cameras, each needing exactly one PostProcessLayer on its own object, the
        // PostProcessing layer and resources set.
        Assert.Equal(4, cams.Length);
        foreach (var cam in cams)
        {
            var layer = Assert.Single(Object.FindObjectsOfType<PostProcessLayer>(true), p => p.gameObject == cam.gameObject);
            Assert.Equal(LayerMask.NameToLayer("PostProcessing"), cam.gameObject.layer);
            Assert.NotNull(layer.resources);
        }
    }

    [Fact]
    public void PassesSetTargetAndExecuteOnTheFramesCamera()
    {
        Scenes.Load("Tools").Run(1);
        var cam = Find<Camera>("MainCamera");
        var rt = new RenderTexture(8, 8, 0);
        // Only the camera is set; it is the camera the inner pass must receive on Execute.
        var data = new RenderingData { cameraData = new CameraData { camera = cam } };
        foreach (var (pass, buffer) in new (ScriptableRenderPass, string)[] { (new InstanceSegmentationUrpPass(cam, rt), "Instance"),
            (new LensDistortionUrpPass(cam, rt), "Semantic"), (new SemanticSegmentationUrpPass(cam, rt, null), "Semantic") })
        {
            // Cleanup is called through dynamic, as the loop variable is typed
            // ScriptableRenderPass.
            pass.Execute(new ScriptableRenderContext(), ref data);
            ((dynamic)pass).Cleanup();
            // The pass must hold exactly one field of the inner pass type, public or not; Single
            // throws otherwise.
            var inner = pass.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(f => f.GetValue(pass)).OfType<GroundTruthCrossPipelinePass>().Single();
            Assert.Same(rt, pass.colorAttachment);
            // The stub's inner pass records Setup, the Execute with the buffer's name, and
            // Cleanup, in the order called.
            Assert.Equal(new[] { "Setup", $"Execute {buffer}SegmentationUrpPass", "Cleanup" }, inner.calls);
            Assert.Same(cam, inner.executedCamera);
            // The pool hands back the very buffer the pass used, so the pass released it;
            // releasing it again below leaves the pool as it was for the next case.
            Assert.Same(inner.executedCommandBuffer, CommandBufferPool.Get("next"));   // back in the pool
            CommandBufferPool.Release(inner.executedCommandBuffer);
        }
    }

    [Fact]
    public void GeometryHelpers()
    {
        Scenes.Load("Tools");
        var b = Utils.GetBounds(Find<Transform>("Dock").gameObject);
        Assert.Equal((new Vector3(21.5f, 0, -8), new Vector3(5, 1, 8)), (b.center, b.size));
        // Only x and z count: (3, 4) from the origin gives 5, whatever the heights.
        Assert.Equal(5f, Utils.V3ToXZV2Distance(new Vector3(0, 5, 0), new Vector3(3, -2, 4)));
        var spawn = Object.FindObjectsOfType<SpawnArea>(true)[0];
        // 50 draws must all lie within 5 of SpawnCenter in x and z and at its height.
        Assert.All(Enumerable.Range(0, 50).Select(_ => spawn.GenerateRandomPosition() - spawn.SpawnCenter),
            p => Assert.True(Mathf.Abs(p.x) <= 5 && p.y == 0 && Mathf.Abs(p.z) <= 5));
    }

    [Theory]
    [InlineData(5f, 2)]   // a hit
    [InlineData(4f, 1)]   // a miss: the last element below the key
    [InlineData(0f, 0)]   // below all, clamped to 0
    public void BinarySearchFindsKeyOrLastBelow(float key, int index)
    {
        // Searched between indices 0 and 3 of the sorted array: 4 falls between 3 and 5 and gives
        // 1, the index of 3.
        Assert.Equal(index, Utils.BinarySearch(new float[] { 1, 3, 5, 7 }, 0, 3, key));
    }

    [Fact]
    public void CameraSaveCapturesEveryHalfSecondNumberTimes()
    {
        Host.Clear();
        // A fresh temporary directory becomes the working directory, so the only files counted are
        // this test's.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        var save = new GameObject("Save").AddComponent<CameraSave>();
        save.mCamera = new[] { new GameObject("Cam").AddComponent<Camera>() };
        save.number = 2;
        // 24 steps at 0.02 s are 0.48 s, just short of the first half second, so nothing is
        // written yet.
        Host.Run(24);
        Assert.Empty(Directory.GetFiles("."));
        Host.Run(40);
        // Captures at steps 25 and 50, for the one camera, give the two files.
        Assert.Equal(2, Directory.GetFiles(".").Length);
        // After a capture the camera renders to the screen again.
        Assert.Null(save.mCamera[0].targetTexture);
        Host.Run(60);
        Assert.Equal(2, Directory.GetFiles(".").Length);
        // number is spent and below zero, so no further files appear.
        Assert.True(save.number < 0);
    }

    [Theory]
    [InlineData(false, "PostProcessing")]   // no resources
    [InlineData(true, "Missing")]           // layer not in the project
    public void PostProcessingControllerGuards(bool resources, string layer)
    {
        Host.Clear();
        var cam = new GameObject("Cam").AddComponent<Camera>();
        var controller = new GameObject("PostFX").AddComponent<PostProcessingController>();
        controller.resources = resources ? new PostProcessResources() : null;
        controller.postProcessingLayer = layer;
        // Either guard leaves the camera untouched: no PostProcessLayer and still on layer 0.
        Host.Step();
        Assert.Null(cam.GetComponent<PostProcessLayer>());
        Assert.Equal(0, cam.gameObject.layer);
    }
}
