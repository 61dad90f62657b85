// Issue 5's two slips: ring placement in degrees, and RunCircle's wrap at a full turn.
using System;
using UnityEngine;
using Xunit;

public class SlipTests
{
    public static TheoryData<string> Placers => new TheoryData<string> { "Attacker", "Defender", "DefenderUSV", "Expert" };

    [Theory, MemberData(nameof(Placers))]
    public void RingPlacementFallsOnTenDegreeSlotsAndTurnsByItsHalf(string kind)
    {
        GameObject boat = null;
        Action place = null;
        Scenes.Setup(() =>
        {
            boat = Build.Boat("Boat", "ship", new Vector3(0, 0.5f, 60), 0);
            switch (kind)
            {
                case "Attacker":
                    var attacker = boat.AddComponent<AttackerAgent>();
                    attacker.attacker = boat;
                    place = attacker.initialPositionandRotation;
                    break;
                case "Defender":
                    var defender = boat.AddComponent<DefenderAgent>();
                    defender.defender = boat;
                    place = defender.initialPositionandRotation;
                    break;
                case "DefenderUSV":
                    var usv = boat.AddComponent<DefenderUSVAgent>();
                    usv.defender = boat;
                    place = usv.initialPositionandRotation;
                    break;
                default:
                    place = boat.AddComponent<USVExpertController>().initialPositionandRotation;
                    break;
            }
        });
        UnityEngine.Random.InitState(3);
        for (int n = 0; n < 40; n++)
        {
            place();
            var p = boat.transform.position;
            var degrees = Math.Atan2(p.z, p.x) * 180 / Math.PI;
            var slot = ((int)Math.Round(degrees / 10) + 36) % 36;
            Assert.Equal(Math.Round(degrees / 10) * 10, degrees, 2);
            Assert.Equal(60, Math.Sqrt(p.x * p.x + p.z * p.z), 2);
            if (slot % 18 != 0)
            {
                var turn = Vector3.Cross(new Vector3(-p.x, 0, -p.z), boat.transform.forward).y;
                Assert.Equal(slot < 18 ? -1 : 1, Math.Sign(turn));
            }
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
        Assert.Equal(Math.Cos(500), p.x / p.magnitude, 3);
        Assert.Equal(Math.Sin(500), p.z / p.magnitude, 3);
    }
}
