/*
 * Trains a drone with ML-Agents to reach a target. Each episode reads its rewards from environment
 * parameters, places the drone and the target at random points of the drone's own spawn area, and
 * clears the contact flags. Physics callbacks raise and lower those flags as the drone touches the
 * target trigger, walls or static obstacles. The next action step turns a raised flag into a
 * reward and ends the episode. Each of the four continuous actions drives a pair of opposing
 * DroneMovement inputs.
 */
using Common;
using Common.Initialization;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using UnityEngine;

namespace UAV
{
    public class UAVAgent : Agent
    {
        DroneMovement m_DroneController;

        public Transform FixRotation;
        protected Rigidbody m_AgentRb;
        protected SpawnArea m_SpawnArea;
        /// <summary>
        /// Used only to scale the position observation, so its SpawnSize sets what counts as a full
        /// unit on each axis.
        /// </summary>
        public SpawnArea WallSpawnArea;

        /// <summary>
        /// These flags are set and cleared by the trigger and collision callbacks, read in
        /// OnActionReceived, and reset in OnEpisodeBegin.
        /// </summary>
        protected bool m_TargetCollided;
        protected bool m_WallCollided;
        protected bool m_BlockCollided;

        public GameObject Target;

        public float SuccessReward = 10f;
        public float FailureReward = -1f;

        public override void Initialize()
        {
            m_DroneController = GetComponent<DroneMovement>();
            m_AgentRb = GetComponent<Rigidbody>();
            m_SpawnArea = GetComponent<SpawnArea>();
        }

        void RandomSetObject(GameObject obj)
        {
            obj.transform.localPosition = m_SpawnArea.GenerateRandomPosition();
        }

        public override void OnEpisodeBegin()
        {
            // GetWithDefault falls back to the current field value, so inspector values hold when
            // the trainer sends no parameter.
            SuccessReward = Academy.Instance.EnvironmentParameters.GetWithDefault("success_reward", SuccessReward);
            FailureReward = Academy.Instance.EnvironmentParameters.GetWithDefault("failure_reward", FailureReward);

            // The drone is placed first and its velocities are zeroed so no motion carries over
            // from the last episode, and then the target is placed from the same spawn area.
            RandomSetObject(gameObject);
            m_AgentRb.velocity = Vector3.zero;
            m_AgentRb.angularVelocity = Vector3.zero;
            RandomSetObject(Target);

            m_WallCollided = false;
            m_TargetCollided = false;
            m_BlockCollided = false;
        }

        public override void CollectObservations(VectorSensor sensor)
        {
            // Velocity is turned into the drone's local frame and divided by 10, so 5 units per
            // second forward observes as 0.5.
            var vel = transform.InverseTransformDirection(m_AgentRb.velocity);
            sensor.AddObservation(vel/10f);
            sensor.AddObservation(FixRotation.forward);

            var pos = transform.localPosition;
            // Each axis is divided by the matching spawn size, so x = 5 with SpawnSize.x = 20
            // gives 0.25, for nine observations in all.
            pos = new Vector3(pos.x / WallSpawnArea.SpawnSize.x, pos.y / WallSpawnArea.SpawnSize.y, pos.z / WallSpawnArea.SpawnSize.z);
            sensor.AddObservation(pos);
        }

        public override void OnActionReceived(ActionBuffers actionBuffers)
        {
            // Reaching the target takes precedence, so touching the target and a wall in the same
            // step earns SuccessReward.
            if (m_TargetCollided)
            {
                SetReward(SuccessReward);
                EndEpisode();
            }
            else if (m_WallCollided || m_BlockCollided)
            {
                SetReward(FailureReward);
                EndEpisode();
            }

            // Each action feeds two opposite inputs with opposite signs, so action 0 = 0.4 gives
            // leftward -0.4 and rightward 0.4.
            m_DroneController.customFeed_leftward = -actionBuffers.ContinuousActions[0];
            m_DroneController.customFeed_rightward = actionBuffers.ContinuousActions[0];
            m_DroneController.customFeed_forward = actionBuffers.ContinuousActions[1];
            m_DroneController.customFeed_backward = -actionBuffers.ContinuousActions[1];
            m_DroneController.customFeed_rotateLeft = -actionBuffers.ContinuousActions[2];
            m_DroneController.customFeed_rotateRight = actionBuffers.ContinuousActions[2];
            m_DroneController.customFeed_upward = actionBuffers.ContinuousActions[3];
            m_DroneController.customFeed_downward = -actionBuffers.ContinuousActions[3];
        }

        void OnTriggerEnter(Collider collider){
            if(collider.gameObject.CompareTag("Target")){
                m_TargetCollided = true;
            }
        }

        /// <summary>
        /// Clearing on exit means success counts only while the drone is still inside the target
        /// trigger.
        /// </summary>
        void OnTriggerExit(Collider collider){
            if(collider.gameObject.CompareTag("Target")){
                m_TargetCollided = false;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Wall"))
            {
                m_WallCollided = true;
            }
            else if (collision.gameObject.CompareTag("StaticObstacle"))
            {
                m_BlockCollided = true;
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            if (collision.gameObject.CompareTag("Wall"))
            {
                m_WallCollided = false;
            }
            else if (collision.gameObject.CompareTag("StaticObstacle"))
            {
                m_BlockCollided = false;
            }
        }

        /// <summary>
        /// Move fills actions 0 and 1 (sideways, forward) and AdditionalMove fills 2 and 3
        /// (rotation, vertical), matching the mapping in OnActionReceived.
        /// </summary>
        public override void Heuristic(in ActionBuffers actionsOut)
        {
            var continuousActions = actionsOut.ContinuousActions;
            var Move = InitializeSettings.InputControl.Heuristic.Move.ReadValue<Vector2>();
            continuousActions[0] = Move[0];
            continuousActions[1] = Move[1];
            var AdditionalMove = InitializeSettings.InputControl.Heuristic.AdditionalMove.ReadValue<Vector2>();
            continuousActions[2] = AdditionalMove[0];
            continuousActions[3] = AdditionalMove[1];
        }
    }
}
