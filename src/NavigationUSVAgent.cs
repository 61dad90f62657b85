/*
 * An ML-Agents agent that steers a boat toward the asset object. Each episode starts by respawning
 * the boat on a ring around the origin. Each action becomes throttle and steering on the
 * AdvancedShipController, and a distance reward follows every action, with the episode ending once
 * the boat is close enough. Heuristic maps the keyboard to the same actions for manual driving.
 */
using NWH.DWP2.ShipController;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using UnityEngine;

public class NavigationUSVAgent : Agent
{
    //PreassignedReferenceObject
    public GameObject asset;
    public GameObject navigationUSV;
    public float initialScaleMin = 60f;
    public float initialScaleMax = 60f;
    public bool continuous_actions;

    //PrivateVariable
    private AdvancedShipController controller;
    public override void Initialize()
    {
        controller = navigationUSV.GetComponent<AdvancedShipController>();
        transform.position = navigationUSV.transform.position;
    }

    /// <summary>
    /// Runs at every episode start, including after the EndEpisode call in setReward, so each
    /// success respawns the boat.
    /// </summary>
    public override void OnEpisodeBegin()
    {
        initialPositionandRotation();
    }
    public override void OnActionReceived(ActionBuffers actionBuffers)
    {

        if (continuous_actions)
        {
            // Maps -1..1 to a throttle of 0..1, where -1 stops and 1 is full ahead.
            var Throttle = Mathf.Clamp((actionBuffers.ContinuousActions[0] + 1) / 2, -1f, 1f);
            var Steering = Mathf.Clamp(actionBuffers.ContinuousActions[1], -1f, 1f);

            Act(Throttle, Steering);
        }
        else
        {
            var action = actionBuffers.DiscreteActions[0];

            switch (action)
            {
                case 0:
                    Act(0f, 0);
                    break;
                case 1:
                    Act(0.8f, 0f);
                    break;
                case 2:
                    Act(0.7f, -0.5f);
                    break;
                case 3:
                    Act(0.7f, 0.5f);
                    break;
                case 4:
                    Act(0.6f, -1f);
                    break;
                case 5:
                    Act(0.6f, 1f);
                    break;
            }
        }
        // Scores every action step in both action modes, after the new inputs have been written.
        setReward();
    }

    private void setReward()
    {
        // Each step costs 0.001 per unit of distance, so 50 units away costs 0.05 per step and
        // long, far runs build up large penalties. Inside 10 units the agent gets +10 and the
        // episode ends.
        float distance = Vector3.Distance(navigationUSV.transform.position, asset.transform.position);
        AddReward(-0.001f * distance);

        if (distance < 10)
        {
            AddReward(10);
            EndEpisode();
        }
    }

    public void initialPositionandRotation()
    {
        // Uses the same ring spawn as the defender, with the heading turned 40 to 80 degrees to
        // one side or the other depending on which half the slot falls in.
        float initialScale = UnityEngine.Random.Range(initialScaleMin, initialScaleMax);
        // The slot becomes 0 to 350 degrees, turned into radians for Mathf.Cos and Mathf.Sin.
        int slot = UnityEngine.Random.Range(0, 36);
        float Angle = slot * 10f;
        float posX = initialScale * Mathf.Cos(Angle * Mathf.Deg2Rad);
        float posZ = initialScale * Mathf.Sin(Angle * Mathf.Deg2Rad);
        navigationUSV.transform.position = new Vector3(posX, 0.5f, posZ);
        // From the boat's new position to the origin.
        Vector3 dir = Vector3.zero - navigationUSV.transform.position;
        if (slot < 18)
        {
            navigationUSV.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(-80f, -40), Vector3.up) * dir;
        }
        else
        {
            navigationUSV.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(40, 80f), Vector3.up) * dir;
        }
        controller.vehicleRigidbody.angularVelocity = Vector3.zero;
        controller.vehicleRigidbody.velocity = Vector3.zero;
    }

    public override void Heuristic(in ActionBuffers actionsOut)
    {
        if (continuous_actions)
        {
            var cAction = actionsOut.ContinuousActions;
            cAction[0] = Input.GetAxis("Vertical");
            cAction[1] = Input.GetAxis("Horizontal");
        }

        else
        {
            var dAction = actionsOut.DiscreteActions;
            // When several keys are held, later key checks overwrite earlier ones.
            if (Input.GetKey(KeyCode.Q))
            {
                dAction[0] = 0;
            }

            if (Input.GetKey(KeyCode.W))
            {
                dAction[0] = 1;
            }

            if (Input.GetKey(KeyCode.E))
            {
                dAction[0] = 2;
            }

            if (Input.GetKey(KeyCode.R))
            {
                dAction[0] = 3;
            }

            if (Input.GetKey(KeyCode.T))
            {
                dAction[0] = 4;
            }

            if (Input.GetKey(KeyCode.Y))
            {
                dAction[0] = 5;
            }
        }
    }

    private void Act(float Throttle, float Steering)
    {
        controller.input.Throttle = Throttle;
        controller.input.Steering = Steering;

    }
}
