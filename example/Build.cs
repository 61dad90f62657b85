// Shared helpers of the scene builders: they set up objects as a scene file would.
using System.Linq;
using NWH.DWP2.ShipController;
using Unity.MLAgents;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    // A boat: body, box collider, ship controller, and a hull child that carries the renderer.
    public static GameObject Boat(string name, string tag, Vector3 position, float heading)
    {
        var boat = Thing(name, tag, position, new Vector3(2, 1, 4), false);
        boat.transform.rotation = Quaternion.AngleAxis(heading, Vector3.up);
        boat.AddComponent<Rigidbody>();
        boat.AddComponent<AdvancedShipController>();
        return boat;
    }

    // An object with a box collider and a child renderer of the same size.
    public static GameObject Thing(string name, string tag, Vector3 position, Vector3 size, bool trigger)
    {
        var thing = new GameObject(name) { tag = tag };
        thing.transform.position = position;
        var box = thing.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        var body = new GameObject(name + "Body");
        body.transform.parent = thing.transform;
        body.transform.localPosition = Vector3.zero;
        body.transform.localScale = size;
        body.AddComponent<MeshRenderer>();
        return thing;
    }

    public static Text Text(string name)
    {
        var text = new GameObject(name).AddComponent<Text>();
        text.text = "0";
        return text;
    }

    // The agent's action sizes, as its behaviour parameters would give them.
    public static T Agent<T>(GameObject on, int continuous, int discrete) where T : Agent, new()
    {
        var agent = on.AddComponent<T>();
        agent.ContinuousActionSize = continuous;
        agent.DiscreteActionSize = discrete;
        return agent;
    }

    public static string Show(Agent agent)
    {
        var rewards = string.Join(", ", agent.EpisodeRewards.Select(r => r.ToString("0.###")));
        return $"{agent.gameObject.name}: reward now {agent.GetCumulativeReward():0.###}, completed episodes {agent.CompletedEpisodes}, episode rewards [{rewards}]";
    }

    public static string Show(GameObject g)
    {
        var renderer = g.GetComponentInChildren<Renderer>();
        var colour = renderer == null ? "" : $", colour {renderer.material.color}";
        return $"{g.name}: tag {g.tag}, position {g.transform.position}{colour}";
    }
}
