// Tests of the guarding scenes (AssetGuarding, PrireLia) and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using NWH.DWP2.ShipController;
using Unity.MLAgents;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test builds a scene through Scenes and Build, advances it with Run, Host.Step or Host.Run,
/// and then reads rewards, positions, tags and colours back through the static helpers below.
/// </summary>
public class GuardingTests
{
    /// <summary>
    /// 248, 100 and 0 out of 255, scaled to the 0 to 1 range Color uses; the tests expect it on a
    /// boat tagged ship_doubt, beside green for ship_regular and red for attacker.
    /// </summary>
    static readonly Color Orange = new Color(248f / 255f, 100f / 255f, 0f);

    /// <summary>
    /// Searches inactive objects too; First throws when no object has that name, and with duplicate
    /// names the first one found wins.
    /// </summary>
    static T Get<T>(string name) where T : Component => Object.FindObjectsOfType<T>(true).First(c => c.gameObject.name == name);

    // Tag and colour of a boat.
    static string Look(string name) => Look(Get<Agent>(name));

    /// <summary>
    /// Tag and colour are joined as text, so an expected value must be built the same way, through
    /// the colour's own ToString.
    /// </summary>
    static string Look(Component c) => c.gameObject.tag + " " + c.GetComponentInChildren<Renderer>().material.color;

    static Vector3 Pos(string name) => Get<Agent>(name).transform.position;

    /// <summary>
    /// Single throws unless the agent holds exactly one episode reward; rounding to three places
    /// lets sums such as 0.75 or -0.45 compare exactly.
    /// </summary>
    static float[] Rewards(params string[] names) => names.Select(n => (float)Math.Round(Get<Agent>(n).EpisodeRewards.Single(), 3)).ToArray();

    /// <summary>
    /// A 4 by 2 by 4 box at the origin; trigger picks whether the UnderAttack and BeAttack tests go
    /// through the trigger path or the collision path.
    /// </summary>
    static GameObject Asset(bool trigger = false) => Build.Thing("Asset", "asset", Vector3.zero, new Vector3(4, 2, 4), trigger);

    // A boat named B with one agent kind: D/A (AssetGuarding) or PD/PA (PrireLia); attackers can reset,
    // PA with a trail.
    static Agent Boat(string kind, GameObject asset, string name, string tag, Vector3 at, float heading, bool continuous, bool retag = false)
    {
        var boat = Build.Boat(name, tag, at, heading);
        // A kind other than D, A or PD falls to the default and builds a PrireLia attacker.
        switch (kind)
        {
            case "D":
                var d = Build.Agent<DefenderAgent>(boat, 2, 1);
                (d.defender, d.continuous_actions) = (boat, continuous);
                // D and A boats get OnCollision, PD and PA boats BeCollision, each pointed back at
                // the boat itself.
                boat.AddComponent<OnCollision>().Agent = boat;
                return d;
            case "A":
                // retag feeds changecolor, so only the retagging tests turn it on; the boat is its
                // own changeColorOBJ, the object whose renderer Look reads the colour from.
                var a = Build.Agent<AttackerAgent>(boat, 2, 1);
                (a.attacker, a.asset, a.continuous_actions, a.changecolor, a.changeColorOBJ, a.canReset) = (boat, asset, continuous, retag, boat, true);
                boat.AddComponent<OnCollision>().Agent = boat;
                return a;
            case "PD":
                var pd = Build.Agent<PrireLiaDefenderAgent>(boat, 2, 1);
                (pd.defender, pd.continuous_actions) = (boat, continuous);
                boat.AddComponent<BeCollision>().Agent = boat;
                return pd;
            default:
                var pa = Build.Agent<PrireLiaAttackerAgent>(boat, 2, 1);
                (pa.attacker, pa.asset, pa.continuous_actions, pa.changecolor, pa.changeColorOBJ, pa.canReset) = (boat, asset, continuous, retag, boat, true);
                pa.draw = new GameObject("Trail").AddComponent<drawLine>();
                pa.draw.line = pa.draw.gameObject.AddComponent<LineRenderer>();
                // The trail starts with one point, so a count of 0 after a step shows it was
                // cleared; BeAttackResetsAndRewards checks exactly that.
                pa.draw.points = new List<Vector3> { Vector3.one };
                boat.AddComponent<BeCollision>().Agent = boat;
                return pa;
        }
    }

    // The throttle and steering the agent gave its boat.
    static (float, float) Drive(Agent agent)
    {
        // Read after a step, this is the input the agent last set, which is what the action tables
        // compare.
        var input = agent.GetComponent<AdvancedShipController>().input;
        return (input.Throttle, input.Steering);
    }

    [Fact]
    public void AssetGuardingRunsRamsHitsAndTimeLimit()
    {
        // Run returns the scene, so it can be kept and run further.
        var scene = Scenes.Load("AssetGuarding").Run(300);
        // Step 300: the time limit interrupted every agent and put every boat back at its start.
        var env = Object.FindObjectsOfType<AssetGuardingEnvController>(true)[0];
        // Defenders and attackers are checked on both position and rotation; a boat left where the
        // episode ended would fail here.
        Assert.All(env.defenderList, i => Assert.Equal(i.StartingPos, i.Agent.defender.transform.position));
        Assert.All(env.attackerList, i => Assert.Equal((i.StartingPos, i.StartingRot), (i.Agent.attacker.transform.position, i.Agent.attacker.transform.rotation)));
        Assert.All(env.defenderList, i => Assert.Equal(i.StartingRot, i.Agent.defender.transform.rotation));
        // D1 rammed A1 (+1/-1), A2 hit the asset (defenders -1, attackers +1).
        Assert.Equal(new[] { 0f, -1, 0, 1, 1, 1 }, Rewards("D1", "D2", "A1", "A2", "A3", "A4"));
        // The rewards above sum per agent: D1 +1 for the ram and -1 for the hit gives 0, A1 -1 and
        // +1 likewise, D2 paid only the hit and A2 to A4 got only its +1.
        scene.Run(100);
        // GetCumulativeReward counts only the new episode, 100 steps in: the ram at step 79 has
        // paid again, D1 +1 and A1 -1, and no asset hit has come yet.
        Assert.Equal((1f, -1f), (Get<Agent>("D1").GetCumulativeReward(), Get<Agent>("A1").GetCumulativeReward()));
        // Moved on their actions: D1 at 8 units/s (W), D2 at 2.5 (axis -0.5); A1 (7 units/s) was sent
        // back at step 79, when its box, 4 wide heading east, came within 1 + 2 of D1's 2-wide one.
        Assert.Equal(-32f, Pos("D1").z, 1);
        Assert.Equal(-50f, Pos("D2").x, 1);
        // 21 steps since the reset at step 79, each 7 × 0.02 = 0.14 units east from the start at
        // -20.
        Assert.Equal(-20f + 21 * 0.14f, Pos("A1").x, 2);
        // A2 to A4 stand for the three tags an attacker can take, each with its colour.
        Assert.Equal(new[] { "attacker " + Color.red, "ship_regular " + Color.green, "ship_doubt " + Orange }, new[] { Look("A2"), Look("A3"), Look("A4") });
    }

    [Fact]
    public void PrireLiaRunsRamsHitsTrailsAndTimeLimit()
    {
        var scene = Scenes.Load("PrireLia").Run(300);
        var env = Object.FindObjectsOfType<PrireLiaEnvController>(true)[0];
        Assert.All(env.attackerList, i => Assert.Equal(i.StartingPos, i.Agent.attacker.transform.position));
        // The time limit also emptied every trail.
        Assert.All(env.drawLines, l => Assert.Empty(l.points));
        // Rams: D1 +1, A1 -0.25; D2 -0.2, A3 -0.25; asset hit: defenders -0.25, attackers +1.
        Assert.Equal(new[] { 0.75f, -0.45f, 0.75f, 1, 0.75f }, Rewards("D1", "D2", "A1", "A2", "A3"));
        // 211 more steps put the new episode at step 211, ten steps after A2's hit at 201.
        scene.Run(211);
        // A2 hit the asset on step 201 of the episode: back at its start with a fresh trail.
        Assert.Equal(10, Get<PrireLiaAttackerAgent>("A2").draw.points.Count);
        Assert.Equal(30.6f, Pos("A2").z, 1);
        var d1 = env.drawLines.First(l => l.DrawObject.name == "D1").line;
        // D1 was not reset in this episode and gained a point every step, 211 in all; defender
        // trails are white and attacker trails red.
        Assert.Equal((211, Color.white, Color.red), (d1.positionCount, d1.material.color, Get<PrireLiaAttackerAgent>("A2").draw.line.material.color));
    }

    [Theory]
    [InlineData("A", 40.5f, 24f, "ship_doubt")]
    [InlineData("A", 40.5f, -26f, "ship_regular")]
    [InlineData("A", 39.5f, 0f, "attacker")]
    [InlineData("PA", 30.5f, -24f, "ship_doubt")]
    [InlineData("PA", 30.5f, 26f, "ship_regular")]
    [InlineData("PA", 29.5f, 0f, "attacker")]
    public void AttackerIsRetaggedByDistanceAndHeading(string kind, float distance, float offAsset, string tag)
    {
        Agent agent = null;
        // The boat sits on the z axis, distance from the asset at the origin, with offAsset added
        // to a heading of 180. Within 40 (A) or 30 (PA) it is an attacker whatever its heading;
        // beyond that, 24 degrees off gives ship_doubt and 26 gives ship_regular, with the sides
        // swapped between A and PA.
        Scenes.Setup(() => agent = Boat(kind, Asset(), "B", "ship_regular", new Vector3(0, 0, distance), 180 + offAsset, false, true));
        // A single step is enough for the tag and colour to change.
        Host.Step();
        Assert.Equal(tag + " " + (tag == "ship_doubt" ? Orange : tag == "ship_regular" ? Color.green : Color.red), Look(agent));
    }

    // Throttle and steering of actions 0-5; index 6 keeps the last input.
    [Theory]
    [InlineData("D", new[] { 0, 0.8f, 0.7f, 0.7f, 0.3f, 0.3f }, new[] { 0, 0, -0.5f, 0.5f, -1, 1f })]
    [InlineData("A", new[] { 0, 0.7f, 0.6f, 0.6f, 0.3f, 0.3f }, new[] { 0, 0, -0.5f, 0.5f, -1, 1f })]
    [InlineData("PD", new[] { 0, 0.8f, 0.7f, 0.7f, 0.4f, 0.4f }, new[] { 0, 0, -0.6f, 0.6f, -1, 1f })]
    [InlineData("PA", new[] { 0, 0.7f, 0.6f, 0.6f, 0.3f, 0.3f }, new[] { 0, 0, -0.5f, 0.5f, -1, 1f })]
    public void DiscreteActionTable(string kind, float[] throttle, float[] steering)
    {
        Agent agent = null;
        Scenes.Setup(() => agent = Boat(kind, Asset(), "B", "ship_regular", new Vector3(0, 0, 50), 0, false));
        // 0 comes after nonzero actions so that a return to zero input shows, and 6 comes last,
        // right after 5.
        foreach (var index in new[] { 1, 2, 3, 4, 0, 5, 6 })
        {
            // Each pass replaces the policy, which writes the one discrete branch; the foreach
            // variable is fresh on each pass, so each lambda keeps its own index.
            agent.Policy = b =>
            {
                var discrete = b.DiscreteActions;
                discrete[0] = index;
            };
            Host.Step();
            // Index 6 checks against row 5, the input action 5 left behind; for D that is throttle
            // 0.3 and steering 1.
            int row = Math.Min(index, 5);
            Assert.Equal((throttle[row], steering[row]), Drive(agent));
        }
    }

    // Heuristic axes: throttle (a + 1) / 2, steering clamped to [-1, 1].
    [Theory]
    [InlineData("D")]
    [InlineData("A")]
    [InlineData("PD")]
    [InlineData("PA")]
    public void ContinuousThrottleMapping(string kind)
    {
        Agent agent = null;
        Scenes.Setup(() => agent = Boat(kind, Asset(), "B", "ship_regular", new Vector3(0, 0, 50), 0, true));
        // Worked through (a + 1) / 2: -1 gives 0, 0 gives 0.5 and 1 gives 1; steering -2 and 2
        // clamp to -1 and 1, and 0.5 passes through.
        foreach (var (a, s, throttle, steering) in new[] { (-1f, -2f, 0f, -1f), (0f, 0.5f, 0.5f, 0.5f), (1f, 2f, 1f, 1f) })
        {
            // The boat is built with continuous actions, so these axes are what the heuristic
            // reads.
            Input.SetAxis("Vertical", a);
            Input.SetAxis("Horizontal", s);
            Host.Step();
            Assert.Equal((throttle, steering), Drive(agent));
        }
    }

    // The boat is moved off its start onto the other object; a reset sends it back.
    [Theory]
    [InlineData("D", "defender", "attacker", 1f, false)]
    [InlineData("D", "defender", "ship_doubt", -1f, false)]
    [InlineData("A", "attacker", "defender", -1f, true)]
    [InlineData("A", "attacker", "asset", 0f, false)]
    [InlineData("A", "attacker", "wall", -1f, false)]
    [InlineData("PD", "defender", "attacker", 1f, false)]
    [InlineData("PD", "defender", "ship_doubt", -0.2f, false)]
    [InlineData("PA", "attacker", "defender", -0.25f, true)]
    [InlineData("PA", "attacker", "asset", 0f, false)]
    [InlineData("PA", "attacker", "wall", -0.2f, false)]
    public void CollisionRewards(string kind, string tag, string otherTag, float reward, bool reset)
    {
        Agent agent = null;
        var at = new Vector3(0, 0, 50);
        Scenes.Setup(() =>
        {
            // Built at the origin, so that is where a reset puts it; no asset is passed.
            agent = Boat(kind, null, "B", tag, Vector3.zero, 0, false);
            Build.Thing("Other", otherTag, at, Vector3.one, false);
        });
        // Moved after setup onto the 1-unit object at z 50, so the first step finds the two
        // overlapping.
        agent.transform.position = at;
        Host.Step();
        // Only a defender meeting an attacker earns +1; ship_doubt and wall cost -1 in
        // AssetGuarding and -0.2 in PrireLia, an attacker meeting a defender -1 or -0.25, and the
        // asset nothing.
        Assert.Equal(reward, agent.GetCumulativeReward(), 4);
        // Only the attacker that met a defender goes back to its start.
        Assert.Equal(reset ? Vector3.zero : at, agent.transform.position);
    }

    // Both the collision and the trigger path of UnderAttack pay every defender -1 and every attacker +1.
    [Theory]
    [InlineData(false, "attacker", 1f)]
    [InlineData(true, "attacker", 1f)]
    [InlineData(false, "ship_doubt", 0f)]
    [InlineData(true, "ship_doubt", 0f)]
    public void UnderAttackRewards(bool trigger, string tag, float paid)
    {
        var agents = new List<Agent>();
        Scenes.Setup(() =>
        {
            // The Hitter boat at the origin lies inside this 4 by 2 by 4 asset, so the two touch
            // from the first step.
            var asset = Asset(trigger);
            var env = new GameObject("Env").AddComponent<AssetGuardingEnvController>();
            asset.AddComponent<UnderAttack>().area = env.gameObject;
            for (int i = 0; i < 2; i++)
            {
                // Agents stand 20 and 30 units out along x, clear of the asset; attackers are
                // tagged ship_regular, so only the Hitter's tag decides the payment.
                var d = (DefenderAgent)Boat("D", asset, "D" + i, "defender", new Vector3(20 + 10 * i, 0, 0), 0, false);
                var a = (AttackerAgent)Boat("A", asset, "A" + i, "ship_regular", new Vector3(-20 - 10 * i, 0, 0), 0, false);
                env.defenderList.Add(new AssetGuardingEnvController.defenderInfo { Agent = d });
                env.attackerList.Add(new AssetGuardingEnvController.attackerInfo { Agent = a });
                agents.AddRange(new Agent[] { d, a });
            }
            Build.Boat("Hitter", tag, Vector3.zero, 0);
        });
        Host.Step();
        // agents holds D0, A0, D1, A1 in that order, so the expected values alternate -paid and
        // paid.
        Assert.Equal(new[] { -paid, paid, -paid, paid }, agents.Select(a => a.GetCumulativeReward()));
    }

    // BeAttack on either path resets the attacker (trail cleared) and pays -0.25 / +1; other tags do nothing.
    [Theory]
    [InlineData(false, "attacker", true)]
    [InlineData(true, "attacker", true)]
    [InlineData(false, "ship_doubt", false)]
    [InlineData(true, "ship_doubt", false)]
    public void BeAttackResetsAndRewards(bool trigger, string tag, bool hit)
    {
        PrireLiaDefenderAgent d = null;
        PrireLiaAttackerAgent a = null;
        var start = new Vector3(0, 0, 50);
        Scenes.Setup(() =>
        {
            var asset = Asset(trigger);
            var env = new GameObject("Env").AddComponent<PrireLiaEnvController>();
            env.asset = asset;
            asset.AddComponent<BeAttack>().area = env.gameObject;
            d = (PrireLiaDefenderAgent)Boat("PD", asset, "D", "defender", new Vector3(20, 0, 0), 0, false);
            // The attacker carries the tested tag and starts at z 50, the start a hit sends it
            // back to.
            a = (PrireLiaAttackerAgent)Boat("PA", asset, "A", tag, start, 0, false);
            env.defenderList.Add(new PrireLiaEnvController.defenderInfo { Agent = d });
            env.attackerList.Add(new PrireLiaEnvController.attackerInfo { Agent = a });
        });
        // Moved into the asset after setup, so the step finds it inside.
        a.transform.position = Vector3.zero;
        Host.Step();
        Assert.Equal(hit ? (-0.25f, 1f) : (0f, 0f), (d.GetCumulativeReward(), a.GetCumulativeReward()));
        Assert.Equal(hit ? start : Vector3.zero, a.transform.position);
        // Boat seeded the trail with one point: 0 means it was cleared, 1 that it was left alone.
        Assert.Equal(hit ? 0 : 1, a.draw.points.Count);
    }

    // A point is added only after a move of 0.1 or more, and never at the origin.
    [Fact]
    public void DrawLineSkipsSmallMovesAndTheOrigin()
    {
        // No scene here: the boat and its trail are made by hand.
        Host.Clear();
        var boat = new GameObject("B");
        var draw = new GameObject("Trail").AddComponent<drawLine>();
        draw.line = draw.gameObject.AddComponent<LineRenderer>();
        draw.DrawObject = boat;
        draw.points = new List<Vector3>();
        // 0 is the origin and skipped; 1 is kept; 1.05 is only 0.05 from 1; 0 is the origin again;
        // 1.2 is 0.2 from 1 and kept.
        foreach (var x in new[] { 0f, 1f, 1.05f, 0f, 1.2f })
        {
            boat.transform.position = Vector3.right * x;
            draw.AddPoints();
        }
        var last = new Vector3(1.2f, 0, 0);
        Assert.Equal(new[] { Vector3.right, last }, draw.points);
        // The LineRenderer mirrors the list: two positions, the second being the last point.
        Assert.Equal((2, last), (draw.line.positionCount, draw.line.GetPosition(1)));
    }
}
