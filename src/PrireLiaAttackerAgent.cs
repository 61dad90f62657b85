/*
 * Drives an attacker boat as an ML-Agents agent by writing throttle and steering into its
 * AdvancedShipController. OnActionReceived turns two continuous actions or one of six discrete
 * presets into a call to Act, and Heuristic builds the same action shapes from the keyboard. When
 * changecolor is set, each action step classifies the boat by its distance and bearing to the
 * asset, retags it and recolours changeColorOBJ. initialPositionandRotation places the boat on a
 * ring around the origin, and attackerReset restores the pose that Initialize recorded.
 * CollectObservations adds no observations.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;
using NWH.DWP2;
using NWH.DWP2.ShipController;

public class PrireLiaAttackerAgent : Agent
{
    public GameObject asset;
    public GameObject attacker;
    public PrireLiaEnvController envController;

    private AdvancedShipController controller;
    public bool continuous_actions = false;

    public bool changecolor;
    public GameObject changeColorOBJ;
    /// <summary>
    /// Danger class from IsDanger, read by changeColor: 0 regular, 1 doubtful, 2 attacker.
    /// </summary>
    int isDanger;

    public override void Initialize()
    {
        controller = attacker.GetComponent<AdvancedShipController>();
        this.transform.position = attacker.transform.position;
        // The pose recorded here and Rb are what attackerReset restores, so Initialize must run
        // before any reset.
        StartingPos = attacker.transform.position;
        StartingRot = attacker.transform.rotation;
        Rb = attacker.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// attackerReset does nothing while this is false.
    /// </summary>
    public bool canReset;
    public drawLine draw;

    Vector3 StartingPos;
    Quaternion StartingRot;
    Rigidbody Rb;

    public void attackerReset()
    {
        if (canReset)
        {
            attacker.transform.position = StartingPos;
            attacker.transform.rotation = StartingRot;
            Rb.velocity = Vector3.zero;
            Rb.angularVelocity = Vector3.zero;

            draw.Reset();
        }
    }

    public override void CollectObservations(VectorSensor sensor)
    {
        
    }

    /// <summary>
    /// Bounds of the spawn radius; with both left at 60, every placement lies 60 units from the
    /// origin.
    /// </summary>
    public float initialScaleMin = 60f;
    public float initialScaleMax = 60f;
    

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {

        if (this.continuous_actions)
        {
            // The first action in [-1, 1] becomes throttle in [0, 1] through (a + 1) / 2, so -1
            // gives 0, 0 gives 0.5 and 1 gives full throttle; in-range input never reverses.
            var Throttle = Mathf.Clamp((actionBuffers.ContinuousActions[0] + 1) / 2, -1f, 1f);
            var Steering = Mathf.Clamp(actionBuffers.ContinuousActions[1], -1f, 1f);
            Act(Throttle, Steering);
        }
        else
        {
            // Presets are stop, straight at 0.7, moderate turns at 0.6 with steering of opposite
            // signs, and hard turns at 0.3; a value outside 0 to 5 skips Act and leaves the
            // previous inputs in place.
            switch (actionBuffers.DiscreteActions[0])
            {
                case 0:
                    Act(0.0f, 0.0f);
                    break;
                case 1:
                    Act(0.7f, 0.0f);
                    break;
                case 2:
                    Act(0.6f, -0.5f);
                    break;
                case 3:
                    Act(0.6f, 0.5f);
                    break;
                case 4:
                    Act(0.3f, -1.0f);
                    break;
                case 5:
                    Act(0.3f, 1.0f);
                    break;
            }

        }

        if (changecolor)
        {
            IsDanger();
        }

    }


    /// <summary>
    /// Adds -1/distance for every ship_danger object, so one at 20 units from the asset costs 0.05.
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
        // locate the attacker in random initial position
        //guarded object is at the origin
        //make the attacker facing the object
        float initialScale = UnityEngine.Random.Range(initialScaleMin, initialScaleMax);
        // The integer Range excludes 36, so slot is 0 to 35 and degree a multiple of 10 from 0 to
        // 350; slot 9 gives 90 degrees and a position of about (0, 0.5, 60).
        int slot = UnityEngine.Random.Range(0, 36);
        float degree = slot * 10f;
        float rand_x = initialScale * Mathf.Cos(degree * Mathf.Deg2Rad);
        float rand_z = initialScale * Mathf.Sin(degree * Mathf.Deg2Rad);
        attacker.transform.position = new Vector3(rand_x, 0.5f, rand_z);
        // The direction runs from the attacker's new position to the origin.
        Vector3 dir_to_target = Vector3.zero - attacker.transform.position;
        // The heading is turned 40 to 80 degrees away from the line to the origin, one way for
        // slots 0 to 17 (0 to 170 degrees) and the other way for slots 18 to 35.
        if (slot < 18)
            attacker.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(-80f, -40f), Vector3.up) * dir_to_target;
        else
            attacker.transform.forward = Quaternion.AngleAxis(UnityEngine.Random.Range(40f, 80f), Vector3.up) * dir_to_target;
        // Clearing the velocities keeps motion from before the teleport from carrying into the new
        // pose.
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

            // The checks run in order without else, so when several keys are held the last one
            // wins, with Y taking priority over all the others.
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
    /// The inputs stay on the controller until the next call, so the boat keeps its last command
    /// between decisions.
    /// </summary>
    void Act(float Throttle, float Steering)
    {
        controller.input.Throttle = Throttle;
        controller.input.Steering = Steering;
    }

    void IsDanger()
    {
        var distance = Vector3.Distance(attacker.transform.position, asset.transform.position);
        var angle = getAngle(asset.transform.position - attacker.transform.position, attacker.transform.forward);
        // Beyond 30 units a boat heading within 25 degrees of the asset is doubtful and any other
        // is regular; at 30 units or nearer it is an attacker whatever its heading. For example,
        // 40 units away and 10 degrees off, it becomes ship_doubt and turns orange.
        if (distance > 30f)
        {
            if (angle > -25f && angle < 25f)
            {
                isDanger = 1;
                attacker.tag = "ship_doubt";
            }
            else
            {
                isDanger = 0;
                attacker.tag = "ship_regular";
            }
        }
        else
        {
            isDanger = 2;
            attacker.tag = "attacker";
        }
        changeColor();
    }
    void changeColor()
    {
        if (isDanger == 0)
        {
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = Color.green;
        }
        else if (isDanger == 1)
        {
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = new Color(248f / 255f, 100f / 255f, 0f);
        }
        else
        {
            // This branch covers class 2 and any other value.
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = Color.red;
        }
    }

    /// <summary>
    /// Both vectors are flattened onto the horizontal plane; Vector3.Angle gives 0 to 180 degrees,
    /// and the sign comes from the vertical part of their cross product. With dirA forward and dirB
    /// to its right the cross points up, giving +90; parallel vectors give a zero cross and a
    /// positive sign.
    /// </summary>
    float getAngle(Vector3 dirA,Vector3 dirB)                        //Vector3.angle(,) can not calculate the (A-B angle) & (B-A angle)
    {
        dirA -= Vector3.Project(dirA, Vector3.up);
        dirB -= Vector3.Project(dirB, Vector3.up);

        var angle = Vector3.Angle(dirA, dirB);

        var cross = Vector3.Dot(Vector3.up, Vector3.Cross(dirA, dirB));

        var signed = cross < 0 ? -1 : 1;

        return angle * signed;
    }

}
