/*
 * Drives a defender boat in the threat search by writing throttle and steering into its
 * AdvancedShipController. OnActionReceived maps two continuous actions or one of six discrete
 * presets onto Act, and Heuristic fills the same action buffers from the keyboard.
 * CollectObservations adds no observations; ListenThreatCollide and USVThreatSearchEnvController
 * add rewards to this agent.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;
using NWH.DWP2;
using NWH.DWP2.ShipController;

public class USVSearchAgent : Agent
{
    public GameObject asset;
    public GameObject defender;
    public USVThreatSearchEnvController envController;

    private AdvancedShipController controller;
    public bool continuous_actions = false;

    public override void Initialize()
    {
        controller = defender.GetComponent<AdvancedShipController>();
        // The agent object is moved once onto the boat's position.
        this.transform.position = defender.transform.position;
    }

    public override void CollectObservations(VectorSensor sensor)
    {
    }

    public float initialScaleMin = 60f;
    public float initialScaleMax = 60f;




    public override void OnActionReceived(ActionBuffers actionBuffers)
    {

        if (this.continuous_actions)
        {
            // Throttle (a + 1) / 2 maps -1 to 0 and 1 to full, so in-range input never reverses.
            var Throttle = Mathf.Clamp((actionBuffers.ContinuousActions[0] + 1) / 2, -1f, 1f);
            var Steering = Mathf.Clamp(actionBuffers.ContinuousActions[1], -1f, 1f);
            Act(Throttle, Steering);
        }
        else
        {
            // Presets are stop, straight at 0.8, turns at 0.7 with steering of ±0.5, and hard
            // turns at 0.6; values outside 0 to 5 leave the last inputs unchanged.
            switch (actionBuffers.DiscreteActions[0])
            {
                case 0:
                    Act(0.0f, 0.0f);
                    break;
                case 1:
                    Act(0.8f, 0.0f);
                    break;
                case 2:
                    Act(0.7f, -0.5f);
                    break;
                case 3:
                    Act(0.7f, 0.5f);
                    break;
                case 4:
                    Act(0.6f, -1.0f);
                    break;
                case 5:
                    Act(0.6f, 1.0f);
                    break;
            }

        }


    }


    /// <summary>
    /// Each ship_danger object adds -1/distance to the asset, so one at 25 units costs 0.04.
    /// </summary>
    void setReward()
    {
        foreach (var item in GameObject.FindGameObjectsWithTag("ship_danger"))
        {
            var distance = Vector3.Distance(item.transform.position, asset.transform.position);
            AddReward(-1f / distance);
        }
    }


    public override void Heuristic(in ActionBuffers actionsOut)
    {
        if (continuous_actions)
        {
            var continuousActionsOut = actionsOut.ContinuousActions;
            continuousActionsOut[0] = Input.GetAxis("Vertical");
            continuousActionsOut[1] = Input.GetAxis("Horizontal");
        }
        else
        {
            var discreteActionsOut = actionsOut.DiscreteActions;

            // With several keys held, the last matching check wins.
            if (Input.GetKey(KeyCode.Q))
            {
                discreteActionsOut[0] = 0;
            }

            if (Input.GetKey(KeyCode.W))
            {
                discreteActionsOut[0] = 1;
            }

            if (Input.GetKey(KeyCode.E))
            {
                discreteActionsOut[0] = 2;
            }

            if (Input.GetKey(KeyCode.R))
            {
                discreteActionsOut[0] = 3;
            }

            if (Input.GetKey(KeyCode.T))
            {
                discreteActionsOut[0] = 4;
            }

            if (Input.GetKey(KeyCode.Y))
            {
                discreteActionsOut[0] = 5;
            }
        }
    }

    /// <summary>
    /// These inputs remain on the controller until the next call.
    /// </summary>
    void Act(float Throttle, float Steering)
    {
        controller.input.Throttle = Throttle;
        controller.input.Steering = Steering;
    }

}
