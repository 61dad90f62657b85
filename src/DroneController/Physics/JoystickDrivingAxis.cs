/*
 * Names the joystick axes a driving input can map to, plus none.
 */
namespace DroneController.Physics
{
    public enum JoystickDrivingAxis
    {
        none,
        forward,
        sideward,
        upward,
        rotation
    }
}
