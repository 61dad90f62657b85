/*
 * Feeds four continuous actions into a DroneMovement component as paired opposing commands and
 * zeroes the rigidbody's motion at each episode start; it adds no observations itself and its
 * heuristic writes no actions.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;

public class UAVDefenderAgent : Agent
{
    private DroneMovement m_DroneController;
    protected Rigidbody m_AgentRb;

    public override void Initialize()
    {
        m_DroneController = GetComponent<DroneMovement>();
        m_AgentRb = GetComponent<Rigidbody>();
    }

    public override void OnEpisodeBegin()
    {
        // Zero the Agent's momentum
        m_AgentRb.velocity = Vector3.zero;
        m_AgentRb.angularVelocity = Vector3.zero;
    }


    // 置換為來自 python 的動作資料
    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        ActionSegment<float> continuousActions = actionBuffers.ContinuousActions;
        // Each axis goes to both feeds of a pair with opposite signs, e.g. action 0 at 0.5 sets
        // leftward -0.5 and rightward 0.5; indices 0 to 3 cover sideways, forward, yaw and
        // vertical.
        m_DroneController.customFeed_leftward = -continuousActions[0]; 
        m_DroneController.customFeed_rightward = +continuousActions[0]; 
        m_DroneController.customFeed_forward = +continuousActions[1];  
        m_DroneController.customFeed_backward = -continuousActions[1];  
        m_DroneController.customFeed_rotateLeft = -continuousActions[2]; 
        m_DroneController.customFeed_rotateRight = +continuousActions[2]; 
        m_DroneController.customFeed_upward = +continuousActions[3]; 
        m_DroneController.customFeed_downward = -continuousActions[3]; 
    }

    public override void Heuristic(in ActionBuffers actionsOut)
    {
    }
}
