// Ring placement in degrees, its heading from the boat, and RunCircle's wrap at a full turn.
using System;
using UnityEngine;
using Xunit;

public class SlipTests
{
    /// <summary>
    /// Every class that places a boat on the ring; Expert, the last, sits on the boat itself rather
    /// than on an object of its own.
    /// </summary>
    public static TheoryData<string> Placers => new TheoryData<string> { "Attacker", "Defender", "DefenderUSV", "PrireLiaAttacker", "PrireLiaDefender", "Navigation", "Expert" };

    // The agents sit on an object of their own, which stays where Initialize put it.
    [Theory, MemberData(nameof(Placers))]
    public void RingPlacementFallsOnTenDegreeSlotsAndTurnsByItsHalf(string kind)
    {
        GameObject boat = null;
        Action place = null;
        Scenes.Setup(() =>
        {
            // Starts 60 from the origin, the radius every placement is checked against.
            boat = Build.Boat("Boat", "ship", new Vector3(0, 0.5f, 60), 0);
            var agent = new GameObject("Agent");
            switch (kind)
            {
                case "Attacker":
                    var attacker = agent.AddComponent<AttackerAgent>();
                    attacker.attacker = boat;
                    place = attacker.initialPositionandRotation;
                    break;
                case "Defender":
                    var defender = agent.AddComponent<DefenderAgent>();
                    defender.defender = boat;
                    place = defender.initialPositionandRotation;
                    break;
                case "DefenderUSV":
                    var usv = agent.AddComponent<DefenderUSVAgent>();
                    usv.defender = boat;
                    place = usv.initialPositionandRotation;
                    break;
                case "PrireLiaAttacker":
                    var prireLiaAttacker = agent.AddComponent<PrireLiaAttackerAgent>();
                    prireLiaAttacker.attacker = boat;
                    place = prireLiaAttacker.initialPositionandRotation;
                    break;
                case "PrireLiaDefender":
                    var prireLiaDefender = agent.AddComponent<PrireLiaDefenderAgent>();
                    prireLiaDefender.defender = boat;
                    place = prireLiaDefender.initialPositionandRotation;
                    break;
                case "Navigation":
                    var navigation = agent.AddComponent<NavigationUSVAgent>();
                    navigation.navigationUSV = boat;
                    place = navigation.initialPositionandRotation;
                    break;
                default:
                    place = boat.AddComponent<USVExpertController>().initialPositionandRotation;
                    break;
            }
        });
        // A fixed seed makes the 40 placements the same draws on every run.
        UnityEngine.Random.InitState(3);
        for (int n = 0; n < 40; n++)
        {
            place();
            var p = boat.transform.position;
            // Bearing of the boat around the origin in the XZ plane, in degrees from -180 to 180.
            var degrees = Math.Atan2(p.z, p.x) * 180 / Math.PI;
            // Adding 36 before the modulo maps negative bearings onto slots 0 to 35: -90 degrees
            // gives -9 + 36 = 27, and 90 gives 9.
            var slot = ((int)Math.Round(degrees / 10) + 36) % 36;
            // Within 0.01 of a multiple of 10, so no placement falls between slots.
            Assert.Equal(Math.Round(degrees / 10) * 10, degrees, 2);
            Assert.Equal(60, Math.Sqrt(p.x * p.x + p.z * p.z), 2);
            // Turned 40-80 degrees (the expert 65-85) off the line to the asset, the side by slot half.
            var f = boat.transform.forward;
            // Signed angle from the direction toward the origin, (-x, -z), to the boat's forward,
            // by atan2 of their cross and dot products in the XZ plane.
            var turn = Math.Atan2(-p.z * f.x + p.x * f.z, -p.x * f.x - p.z * f.z) * 180 / Math.PI;
            // 40 to 85 covers both ranges, 40 to 80 for the agents and 65 to 85 for the expert.
            Assert.InRange(Math.Abs(turn), 40, 85);
            // Slots 0 to 17 turn one way and 18 to 35 the other; a boat at 90 degrees, slot 9,
            // must come out with a negative turn.
            Assert.Equal(slot < 18 ? -1 : 1, Math.Sign(turn));
        }
    }

    [Fact]
    public void RunCircleStaysOnItsTurnAcrossTheWrap()
    {
        RunCircle circle = null;
        Scenes.Setup(() =>
        {
            circle = new GameObject("Asset").AddComponent<RunCircle>();
            circle.isRun = true;
            circle.angle = 100f;
            circle.DistanceScale = 10;
        });
        Host.Run(5);
        var p = circle.transform.position;
        // Five steps with an angle of 100 total 500; Math.Cos and Math.Sin take radians and ignore
        // whole turns, so 500 and a wrapped 500 - 79 × 2π ≈ 3.63 give the same direction, and
        // dividing by the magnitude removes DistanceScale.
        Assert.Equal(Math.Cos(500), p.x / p.magnitude, 3);
        Assert.Equal(Math.Sin(500), p.z / p.magnitude, 3);
    }
}
