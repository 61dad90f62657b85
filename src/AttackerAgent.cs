/*
 * Drives one attacking ship by writing throttle and steering into its ship controller, from either
 * a continuous pair or a six-entry discrete table, with keyboard heuristics for both. After each
 * action, if changecolor is on, it classifies the ship by distance and heading to the asset,
 * retags it and tints a marker green, orange or red. The red case sets the tag attacker, which the
 * asset's hit detectors check for. Initialize stores the pose attackerReset returns to.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using NWH.DWP2.ShipController;

public class AttackerAgent : Agent
{
    public GameObject asset;
    public GameObject attacker;
    public AssetGuardingEnvController envController;//各種控制
    public bool continuous_actions;	
    public bool changecolor;//防禦船影響行為的顏色
	public GameObject changeColorOBJ;//存放防禦船的物件
    /// <summary>
    /// Gates attackerReset; when false a reset request leaves the ship where it is.
    /// </summary>
    public bool canReset;

    private AdvancedShipController controller;
    /// <summary>
    /// 0 is regular (green), 1 is heading at the asset from beyond 40 units (orange), 2 is within
    /// 40 units (red), as set by IsDanger.
    /// </summary>
    private int isDanger=0;
    public float initialScaleMin=60;
    public float initialScaleMax=60;

    private Vector3 StartingPos;
    private Quaternion StartingRot;//開始的起始位置與角度
    private Rigidbody Rb;

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Initialize()
    {
        controller = attacker.GetComponent<AdvancedShipController>();
        transform.position = attacker.transform.position;
        //起始位置和角度
        StartingPos = attacker.transform.position;
        StartingRot = attacker.transform.rotation;
        Rb = attacker.GetComponent<Rigidbody>();
    }

    public void attackerReset(){
        if(canReset){
            attacker.transform.position = StartingPos;
            attacker.transform.rotation = StartingRot;
            Rb.velocity = Vector3.zero;
            Rb.angularVelocity = Vector3.zero;
        }
    }

    public override void CollectObservations(VectorSensor sensor)
    {
    }

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        if (continuous_actions)
        {
            // Actions, size = 2
            var actions = actionBuffers.ContinuousActions;

            // Maps policy output in [-1, 1] to forward-only throttle: -1 gives 0, 0 gives 0.5, 1
            // gives 1.
            var Throttle = Mathf.Clamp((actions[0] + 1f) / 2, -1f, 1f);
            var Steering = Mathf.Clamp(actions[1], -1f, 1f);
        
            Act(Throttle, Steering);
        }
        else
        {
            // Six moves: stop, straight, two gentle turns and two sharp slow turns; any other
            // index sets no input, so the previous throttle and steering stay on the controller.
            var action = actionBuffers.DiscreteActions[0];
            switch (action)
            {
                case 0:
                    Act(0, 0);
                    break;
                case 1:
                    Act(0.7f, 0);
                    break;
                case 2:
                    Act(0.6f, -0.5f);
                    break;
                case 3:
                    Act(0.6f, 0.5f);
                    break;
                case 4:
                    Act(0.3f, -1f);
                    break;
                case 5:
                    Act(0.3f, 1f);
                    break;
            }
        }
        // 接收到場景訊號後，用訊號變更顏色
        if (changecolor)
			IsDanger();
    }

    private void setReward()
    {
        foreach (var danger in GameObject.FindGameObjectsWithTag("ship_danger"))
        {
            var distance = Vector3.Distance(danger.transform.position, asset.transform.position);
            // Each ship tagged ship_danger subtracts the inverse of its distance to the asset,
            // e.g. 10 units costs 0.1 and 50 units costs 0.02.
            AddReward(-1f / (distance));
        }
    }

    public void initialPositionandRotation()
    {
        // With min and max both 60 the radius is fixed at 60; slot picks one of 36 bearings 10
        // degrees apart, so slot 9 places the ship near (0, 0.5, 60).
        float range = Random.Range(initialScaleMin, initialScaleMax);
        int slot = Random.Range(0, 36);
        float angle = slot * 10;
        float x = range * Mathf.Cos(angle * Mathf.Deg2Rad);
        float z = range * Mathf.Sin(angle * Mathf.Deg2Rad);
        attacker.transform.position = new Vector3(x, 0.5f, z);
        Vector3 dir = Vector3.zero - attacker.transform.position;
        // Bearings below 180 degrees turn the inward direction by -80 to -40 degrees about the
        // vertical and the rest by 40 to 80, so the ship never starts aimed straight at the
        // origin.
        if (slot < 18)
        {
            attacker.transform.forward = Quaternion.AngleAxis(Random.Range(-80f, -40f), Vector3.up) * dir;
        }
        else
        {
            attacker.transform.forward = Quaternion.AngleAxis(Random.Range(40f, 80f), Vector3.up) * dir;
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
            // Later checks overwrite earlier ones, so holding W and Y together yields action 5.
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
    
    private void IsDanger(){
        float distance = Vector3.Distance(attacker.transform.position,asset.transform.position);//攻擊船與資產的距離
        float angle = getAngle(asset.transform.position - attacker.transform.position, attacker.transform.forward);
            // Worked cases: 50 units away with the asset 10 degrees off the bow is orange; 50
            // units away at 90 degrees is green; 30 units away is red whatever the heading.
            if (distance > 40)
            {
                if (angle > -25 && angle < 25)
                {
                    isDanger = 1;
                    attacker.tag = "ship_doubt";
                }
                else
                {
                    isDanger = 0;
                    attacker.tag = "ship_regular";
                }
                
            }else{
                isDanger = 2;
                attacker.tag = "attacker";
            }

        //改顏色
        changeColor();
    }

    private void changeColor(){
        if(isDanger==0)
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = Color.green;
        else if(isDanger==1)
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = new Color(248f / 255f, 100f / 255f, 0f); //橘
        else
            changeColorOBJ.GetComponentInChildren<Renderer>().material.color = Color.red;
    }

    /// <summary>
    /// Flattens both vectors onto the horizontal plane so height differences do not count, and
    /// returns a signed angle in [-180, 180] whose sign follows whether their cross product points
    /// up or down.
    /// </summary>
    private float getAngle(Vector3 dirA,Vector3 dirB){
		  dirA -= Vector3.Project (dirA,Vector3.up);
		  dirB -= Vector3.Project (dirB,Vector3.up);
		  float angle = Vector3.Angle(dirA,dirB);
		  float sign = (Vector3.Dot(Vector3.up,Vector3.Cross(dirA,dirB)) < 0) ? -1: 1;
		  return angle * sign;
	}
}
