/*
 * Drives a defender boat as an ML-Agents agent by setting throttle and steering on its
 * AdvancedShipController. OnActionReceived maps two continuous actions or one of six discrete
 * presets onto Act, and Heuristic fills the same buffers from the keyboard.
 * initialPositionandRotation places the boat on a ring around the origin with a heading turned off
 * the line to it. CollectObservations adds no observations.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;
using NWH.DWP2;
using NWH.DWP2.ShipController;

public class PrireLiaDefenderAgent : Agent
{
    public GameObject asset;
    public GameObject defender;
    public PrireLiaEnvController envController;

    private AdvancedShipController controller;
    public bool continuous_actions = false;

    public override void Initialize()
    {
        // Initialize moves this agent onto the boat.
        controller = defender.GetComponent<AdvancedShipController>();
        this.transform.position = defender.transform.position;
    }

    public override void CollectObservations(VectorSensor sensor)
    {
    }

    /// <summary>
    /// Spawn radius bounds; with both at 60 every placement is exactly 60 units out.
    /// </summary>
    public float initialScaleMin = 60f;
    public float initialScaleMax = 60f;


    

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {

        if (this.continuous_actions)
        {
            // Throttle is (a + 1) / 2, so continuous input -1, 0 and 1 gives 0, 0.5 and 1, and
            // in-range input never reverses.
            var Throttle = Mathf.Clamp((actionBuffers.ContinuousActions[0] + 1) / 2, -1f, 1f);
            var Steering = Mathf.Clamp(actionBuffers.ContinuousActions[1], -1f, 1f);
            Act(Throttle, Steering);
        }
        else
        {
            // Presets here are stronger than the attacker's: straight at 0.8, turns at 0.7 with
            // steering of ±0.6, and hard turns at 0.4; values outside 0 to 5 leave the last inputs
            // in place.
            switch (actionBuffers.DiscreteActions[0])
            {
                case 0:
                    Act(0.0f, 0.0f);
                    break;
                case 1:
                    Act(0.8f, 0.0f);
                    break;
                case 2:
                    Act(0.7f, -0.6f);
                    break;
                case 3:
                    Act(0.7f, 0.6f);
                    break;
                case 4:
                    Act(0.4f, -1f);
                    break;
                case 5:
                    Act(0.4f, 1f);
                    break;
            }

        }


    }


    /// <summary>
    /// Each ship_danger object costs -1/distance to the asset; at 10 units that is -0.1.
    /// </summary>
    void setReward()
    {
        foreach (var item in GameObject.FindGameObjectsWithTag("ship_danger"))
        {
            var distance = Vector3.Distance(item.transform.position, asset.transform.position);
            AddReward(-1f / distance);
        }
    }


    public void initialPositionandRotation()
    {
        // locate the defender in random initial position
        //guarded object is at the origin
        float initialScale = UnityEngine.Random.Range(initialScaleMin, initialScaleMax);
        // slot runs from 0 to 35, giving an angle step of 10 degrees; slot 18 gives 180 degrees
        // and a position of about (-60, 0.5, 0).
        int slot = UnityEngine.Random.Range(0, 36);
        float degree = slot * 10f;
        float rand_x = initialScale * Mathf.Cos(degree * Mathf.Deg2Rad);
        float rand_z = initialScale * Mathf.Sin(degree * Mathf.Deg2Rad);
        defender.transform.position = new Vector3(rand_x, 0.5f, rand_z);
        // The heading direction runs from the defender's new position to the origin.
        Vector3 dir_to_target = Vector3.zero - defender.transform.position;
        // Slots 0 to 17 turn the heading 40 to 80 degrees one way from the line to the origin, and
        // slots 18 to 35 turn it the other way.
        if (slot < 18)
            defender.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(-80f, -40f), Vector3.up) * dir_to_target;
        else
            defender.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(40f, 80f), Vector3.up) * dir_to_target;
        // Zeroing both velocities keeps motion from before the teleport out of the new pose.
        controller.vehicleRigidbody.angularVelocity = Vector3.zero;
        controller.vehicleRigidbody.velocity = Vector3.zero;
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

            // Later checks overwrite earlier ones, so with several keys held the last matching key
            // wins.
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
    /// The controller keeps these values until the next call.
    /// </summary>
    void Act(float Throttle, float Steering)
    {
        controller.input.Throttle = Throttle;
        controller.input.Steering = Steering;
    }

}
