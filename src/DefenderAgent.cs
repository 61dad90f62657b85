/*
 * Drives one defending ship by writing throttle and steering into its ship controller, taken from
 * a continuous pair or a six-entry discrete table, with keyboard heuristics for both. It keeps no
 * reset pose of its own; the environment controller restores it, and initialPositionandRotation
 * can instead place it on a ring around the world origin.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using NWH.DWP2.ShipController;

public class DefenderAgent : Agent
{
    public GameObject asset;
    public GameObject defender;
    public AssetGuardingEnvController envController;//各種控制
    public bool continuous_actions;	
    public float initialScaleMin=60;
    public float initialScaleMax=60;
    private AdvancedShipController controller;
    

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Initialize()
    {
        controller = defender.GetComponent<AdvancedShipController>();
        // Moves the agent's own object onto the ship, which can be a separate GameObject
        // referenced by defender.
        transform.position = defender.transform.position;
    }

    /// <summary>
    /// Adds nothing to the vector sensor.
    /// </summary>
    public override void CollectObservations(VectorSensor sensor)
    {
    }

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        if (continuous_actions)
        {
            // Actions, size = 2
            var actions = actionBuffers.ContinuousActions;

            // Same remap as the attacker: policy output -1, 0, 1 becomes throttle 0, 0.5, 1.
            var Throttle = Mathf.Clamp((actions[0] + 1f) / 2, -1f, 1f);
            var Steering = Mathf.Clamp(actions[1], -1f, 1f);
        
            Act(Throttle, Steering);
        }
        else
        {
            // Throttle is a little higher than the attacker's on the straight and gentle-turn
            // moves (0.8 and 0.7); indices outside 0 to 5 leave the last input in place.
            var action = actionBuffers.DiscreteActions[0];
            switch (action)
            {
                case 0:
                    Act(0, 0);
                    break;
                case 1:
                    Act(0.8f, 0);
                    break;
                case 2:
                    Act(0.7f, -0.5f);
                    break;
                case 3:
                    Act(0.7f, 0.5f);
                    break;
                case 4:
                    Act(0.3f, -1f);
                    break;
                case 5:
                    Act(0.3f, 1f);
                    break;
            }
        }
    }

    private void setReward()
    {
        foreach (var danger in GameObject.FindGameObjectsWithTag("ship_danger"))
        {
            var distance = Vector3.Distance(danger.transform.position, asset.transform.position);
            // The penalty shrinks with distance: a ship_danger ship 20 units from the asset costs
            // 0.05 per call.
            AddReward(-1f / (distance));
        }
    }

    public void initialPositionandRotation()
    {
        float range = Random.Range(initialScaleMin, initialScaleMax);
        // Bearing is slot times 10 degrees; with radius 60, slot 18 gives about (-60, 0.5, 0).
        int slot = Random.Range(0, 36);
        float angle = slot * 10;
        float x = range * Mathf.Cos(angle * Mathf.Deg2Rad);
        float z = range * Mathf.Sin(angle * Mathf.Deg2Rad);
        defender.transform.position = new Vector3(x, 0.5f, z);
        Vector3 dir = Vector3.zero - defender.transform.position;
        // The heading is the direction to the origin turned 40 to 80 degrees one way for the first
        // half of bearings and the other way for the second half.
        if (slot < 18)
        {
            defender.transform.forward = Quaternion.AngleAxis(Random.Range(-80f, -40f), Vector3.up) * dir;
        }
        else
        {
            defender.transform.forward = Quaternion.AngleAxis(Random.Range(40f, 80f), Vector3.up) * dir;
        }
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
            var action = actionsOut.DiscreteActions;
            // If several keys are held, the last matching line decides the action.
            if (Input.GetKey(KeyCode.Q))action[0] = 0;
            if (Input.GetKey(KeyCode.W))action[0] = 1;
            if (Input.GetKey(KeyCode.E))action[0] = 2;
            if (Input.GetKey(KeyCode.R))action[0] = 3;
            if (Input.GetKey(KeyCode.T))action[0] = 4;
            if (Input.GetKey(KeyCode.Y))action[0] = 5;
        }
    }

    private void Act(float Throttle, float Steering)
    {
        controller.input.Throttle = Throttle;
        controller.input.Steering = Steering;
    }
}
