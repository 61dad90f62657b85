// Stand-in for NWH Dynamic Water Physics 2's ship controller: throttle gives forward speed, steering yaw rate.
using UnityEngine;

namespace NWH.DWP2.ShipController
{
    [System.Serializable]
    public class ShipInputHandler
    {
        public float Throttle;
        public float Steering;
    }

    public class AdvancedShipController : MonoBehaviour
    {
        public ShipInputHandler input = new ShipInputHandler();
        [System.NonSerialized]
        public Rigidbody vehicleRigidbody;
        // Speed at full throttle, units/s.
        public float maxSpeed = 10;
        // Yaw rate at full steering, radians/s.
        public float maxYawRate = 1;

        private void Awake()
        {
            vehicleRigidbody = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            vehicleRigidbody.velocity = transform.forward * input.Throttle * maxSpeed;
            vehicleRigidbody.angularVelocity = Vector3.up * input.Steering * maxYawRate;
        }
    }
}
