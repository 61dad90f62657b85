/*
 * An ML-Agents agent that drives one defender boat by writing throttle and steering into its
 * AdvancedShipController. OnActionReceived turns either two continuous values or one of six
 * discrete choices into an Act call, and Heuristic fills the same action buffers from the
 * keyboard. With intention_option set, the observations are bounding boxes from a perception
 * camera, padded to 40 floats. USVEnvController groups the agent and restores the defender's pose,
 * and ListenCollide adds collision rewards to it.
 */
using NWH.DWP2.ShipController;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Unity.Barracuda;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DefenderUSVAgent : Agent
{
    //PreassignedReferenceObject
    public GameObject asset;
    public GameObject defender;
    public USVEnvController envController;
    public float initialScaleMin = 60f;
    public float initialScaleMax = 60f;
    public bool continuous_actions;
    public bool intention_option = true;
    public Camera camera_;

    //PrivateVariable
    private AdvancedShipController controller;

    public override void Initialize()
    {
        controller = defender.GetComponent<AdvancedShipController>();
        // The agent's own transform is separate from the boat's, and it is copied to the boat's
        // position only here.
        transform.position = defender.transform.position;
    }

    public override void CollectObservations(VectorSensor sensor)
    {
        if (intention_option)
        {
            // Each detected box adds five floats, so only the first eight boxes fit in the 40
            // floats that the padding below fills up.
            List<UnityEngine.Perception.GroundTruth.BoundingBoxInfo> list = camera_.GetComponent<UnityEngine.Perception.GroundTruth.BoundingBoxPerceptionCamera>().Get_boundingBoxInfos();
            List<float> observation = new List<float>();
            foreach(var info in list.Take(8))
            {
                observation.Add(info.boundingBox.x);
                observation.Add(info.boundingBox.y);
                observation.Add(info.boundingBox.height);
                observation.Add(info.boundingBox.width);
                observation.Add(info.labelId);
            }
            // Boxes go in first and the zeros after them make up the 40 floats; with three boxes,
            // 15 values go here and 25 zeros follow.
            sensor.AddObservation(observation.ToArray());

            var complementArray = new float[40-observation.Count];
            for (int i = 0; i < complementArray.Length; i++)
            {
                complementArray[i] = 0;
            }
            sensor.AddObservation(complementArray);
        }

    }

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        if (continuous_actions)
        {
            // Maps actions in -1..1 to a throttle of 0..1 (-1 stops, 0 is half, 1 is full), so
            // this path does not reverse.
            var Throttle = Mathf.Clamp((actionBuffers.ContinuousActions[0] +1)/2,-1f,1f);
            var Steering = Mathf.Clamp(actionBuffers.ContinuousActions[1], -1f, 1f);

            Act(Throttle, Steering);
        }
        else
        {
            var action = actionBuffers.DiscreteActions[0];
            // A value outside 0 to 5 matches no case, so Act is not called and the controller
            // keeps its last inputs.
            switch (action)
            {
                case 0:
                    Act(0f, 0f);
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
    }

    private void setReward()
    {
        GameObject[] danger_object = GameObject.FindGameObjectsWithTag("ship_danger");
        foreach (GameObject danger in danger_object)
        {
            // Each ship_danger object costs the inverse of its distance to the asset: at 20 units
            // it costs 0.05, at 5 units 0.2, and these costs add up over all threats.
            float distance = Vector3.Distance(danger.transform.position,asset.transform.position);
            AddReward(-1/distance);
        }
    }

    public void initialPositionandRotation()
    {
        // Min and max both default to 60, which fixes the ring radius; slot 9, for example, gives
        // 90 degrees and a position near (0, 0.5, 60).
        float initialScale = UnityEngine.Random.Range(initialScaleMin, initialScaleMax);
        // Picks one of 36 slots; Angle runs from 0 to 350 degrees and is turned into radians for
        // Mathf.Cos and Mathf.Sin.
        int slot = UnityEngine.Random.Range(0, 36);
        float Angle = slot * 10f;
        float posX = initialScale * Mathf.Cos(Angle * Mathf.Deg2Rad);
        float posZ = initialScale * Mathf.Sin(Angle * Mathf.Deg2Rad);
        defender.transform.position = new Vector3(posX, 0.5f, posZ);
        // From the defender's new position to the origin.
        Vector3 dir = Vector3.zero - defender.transform.position;
        // Slots 0 to 17 (0 to 170 degrees) turn the inward heading by -80 to -40 degrees about the
        // up axis, and the rest by 40 to 80, so the boat never starts pointing straight at the
        // centre.
        if (slot < 18)
        {
            defender.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(-80f, -40), Vector3.up) * dir;
        }
        else
        {
            defender.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(40, 80f), Vector3.up) * dir;
        }
        // Clears momentum so that the teleport does not carry old motion forward.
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
            // Each key overwrites the same slot, so when several are held the last matching check
            // wins.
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
