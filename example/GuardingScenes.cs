// The guarding scenes: AssetGuarding and PrireLia (guarding with trails), as their scene files would set them up.
using System;
using System.Collections.Generic;
using System.Linq;
using NWH.DWP2.ShipController;
using Unity.MLAgents;
using UnityEngine;

public static class GuardingScenes
{
    // Held W drives the discrete boats (action 1); the Vertical axis -0.5 gives continuous boats
    // throttle 0.25, and the Horizontal axis 0.05 turns them slowly.
    static void Keys()
    {
        Input.Hold(KeyCode.W);
        Input.SetAxis("Vertical", -0.5f);
        Input.SetAxis("Horizontal", 0.05f);
    }

    static GameObject Asset() => Build.Thing("Asset", "asset", Vector3.zero, new Vector3(4, 2, 4), false);

    // One line per boat: rewards, episodes, tag, colour, pose against its start pose, throttle.
    static string Line(Agent agent, GameObject boat, Vector3 start)
    {
        var input = boat.GetComponent<AdvancedShipController>().input;
        return $"{Build.Show(agent)}; {Build.Show(boat)}, start {start}, throttle {input.Throttle:0.##}";
    }

    // AssetGuarding: D1 rams the red A1 (within 40) once; A2 runs in from 42 (orange, red within 40) and hits
    // the asset at step 272; A3 heads away (green) and A4 comes in slowly from 60 (orange); the
    // time limit (300 steps) interrupts all and restores the start poses; the run ends 200 steps
    // into the second episode, after the ram and before the asset hit.
    public static Scene AssetGuarding()
    {
        var asset = Asset();
        var defenders = new List<DefenderAgent>();
        var attackers = new List<AttackerAgent>();
        void Defender(string name, float x, float z, float heading, bool continuous)
        {
            var boat = Build.Boat(name, "defender", new Vector3(x, 0.5f, z), heading);
            var d = Build.Agent<DefenderAgent>(boat, continuous ? 2 : 0, continuous ? 0 : 1);
            d.defender = boat;
            d.asset = asset;
            d.continuous_actions = continuous;
            boat.AddComponent<OnCollision>().Agent = boat;
            defenders.Add(d);
        }
        void Attacker(string name, float x, float z, float heading, bool continuous)
        {
            var boat = Build.Boat(name, "ship_regular", new Vector3(x, 0.5f, z), heading);
            var a = Build.Agent<AttackerAgent>(boat, continuous ? 2 : 0, continuous ? 0 : 1);
            a.attacker = boat;
            a.asset = asset;
            a.continuous_actions = continuous;
            a.changecolor = true;
            a.changeColorOBJ = boat;
            a.canReset = true;
            boat.AddComponent<OnCollision>().Agent = boat;
            attackers.Add(a);
        }
        Defender("D1", -6, -16, 180, false);
        Defender("D2", -45, 0, 270, true);
        Attacker("A1", -20, -30, 90, false);
        Attacker("A2", 0, 42, 180, false);
        Attacker("A3", 0, -45, 180, true);
        Attacker("A4", 60, 0, 270, true);
        // Last, so its reset comes after the boats' fixed steps and leaves them at their start poses.
        var env = new GameObject("Env").AddComponent<AssetGuardingEnvController>();
        env.MaxEnvironmentSteps = 300;
        asset.AddComponent<UnderAttack>().area = env.gameObject;
        foreach (var d in defenders)
        {
            d.envController = env;
            env.defenderList.Add(new AssetGuardingEnvController.defenderInfo { Agent = d });
        }
        foreach (var a in attackers)
        {
            a.envController = env;
            env.attackerList.Add(new AssetGuardingEnvController.attackerInfo { Agent = a });
        }
        Keys();
        return new Scene
        {
            Report = () =>
            {
                env.defenderList.ForEach(i => Console.WriteLine(Line(i.Agent, i.Agent.defender, i.StartingPos)));
                env.attackerList.ForEach(i => Console.WriteLine(Line(i.Agent, i.Agent.attacker, i.StartingPos)));
                Console.WriteLine($"Env: steps since reset {env.m_ResetTimer}");
            }
        };
    }

    // PrireLia: D1 rams the red A1 (within 30): +1, A1 -0.25 and reset; D2 rams the green A3: -0.2, A3
    // -0.25 and reset; A2 runs in from 32 and hits the asset at step 201: reset, trail cleared,
    // -0.25/+1; every boat leaves a trail; the time limit (300 steps) interrupts all and clears the
    // trails; the run ends 10 steps after the second asset hit.
    public static Scene PrireLia()
    {
        var asset = Asset();
        var defenders = new List<PrireLiaDefenderAgent>();
        var attackers = new List<PrireLiaAttackerAgent>();
        var trails = new List<drawLine>();
        drawLine Trail(GameObject boat)
        {
            var draw = new GameObject(boat.name + "Trail").AddComponent<drawLine>();
            draw.line = draw.gameObject.AddComponent<LineRenderer>();
            draw.DrawObject = boat;
            draw.isDraw = true;
            draw.points = new List<Vector3>();
            trails.Add(draw);
            return draw;
        }
        GameObject Boat(string name, string tag, float x, float z, float heading)
        {
            var boat = Build.Boat(name, tag, new Vector3(x, 0.5f, z), heading);
            boat.AddComponent<BeCollision>().Agent = boat;
            return boat;
        }
        void Defender(string name, float x, float z, float heading)
        {
            var boat = Boat(name, "defender", x, z, heading);
            var d = Build.Agent<PrireLiaDefenderAgent>(boat, 0, 1);
            d.defender = boat;
            d.asset = asset;
            Trail(boat);
            defenders.Add(d);
        }
        void Attacker(string name, float x, float z, float heading)
        {
            var boat = Boat(name, "ship_regular", x, z, heading);
            var a = Build.Agent<PrireLiaAttackerAgent>(boat, 0, 1);
            a.attacker = boat;
            a.asset = asset;
            a.changecolor = true;
            a.changeColorOBJ = boat;
            a.canReset = true;
            a.draw = Trail(boat);
            attackers.Add(a);
        }
        Defender("D1", -4, -6, 180);
        Defender("D2", 54, 8, 270);
        Attacker("A1", -15, -20, 90);
        Attacker("A2", 0, 32, 180);
        Attacker("A3", 40, -6, 0);
        var env = new GameObject("Env").AddComponent<PrireLiaEnvController>();
        env.MaxEnvironmentSteps = 300;
        env.asset = asset;
        env.drawLines = trails;
        asset.AddComponent<BeAttack>().area = env.gameObject;
        foreach (var d in defenders)
        {
            d.envController = env;
            env.defenderList.Add(new PrireLiaEnvController.defenderInfo { Agent = d });
        }
        foreach (var a in attackers)
        {
            a.envController = env;
            env.attackerList.Add(new PrireLiaEnvController.attackerInfo { Agent = a });
        }
        Keys();
        string Trails(GameObject boat)
        {
            var draw = env.drawLines.First(l => l.DrawObject == boat);
            return $", trail {draw.points.Count} points (line {draw.line.positionCount})";
        }
        return new Scene
        {
            Report = () =>
            {
                env.defenderList.ForEach(i => Console.WriteLine(Line(i.Agent, i.Agent.defender, i.StartingPos) + Trails(i.Agent.defender)));
                env.attackerList.ForEach(i => Console.WriteLine(Line(i.Agent, i.Agent.attacker, i.StartingPos) + Trails(i.Agent.attacker)));
                Console.WriteLine($"Env: steps since reset {env.m_ResetTimer}, asset at {env.asset.transform.position}");
            }
        };
    }
}
