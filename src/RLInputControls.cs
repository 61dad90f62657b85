using UnityEngine.InputSystem;

/// <summary>
/// Input actions of the project: the orbit camera's mouse controls and the gamepad sticks read by
/// the drone heuristic. Nothing reaches an action until Enable is called, or after Disable.
/// </summary>
public class RLInputControls
{
    public SmoothCameraActions SmoothCamera { get; } = new SmoothCameraActions();
    public HeuristicActions Heuristic { get; } = new HeuristicActions();

    public void Enable()
    {
        SmoothCamera.RotationModifier.Enable();
        SmoothCamera.Rotation.Enable();
        SmoothCamera.Distance.Enable();
        Heuristic.Move.Enable();
        Heuristic.AdditionalMove.Enable();
    }

    public void Disable()
    {
        SmoothCamera.RotationModifier.Disable();
        SmoothCamera.Rotation.Disable();
        SmoothCamera.Distance.Disable();
        Heuristic.Move.Disable();
        Heuristic.AdditionalMove.Disable();
    }

    /// <summary>
    /// Right mouse button held to orbit, mouse delta to orbit and raise, scroll to zoom.
    /// </summary>
    public class SmoothCameraActions
    {
        public readonly InputAction RotationModifier = new InputAction("RotationModifier", InputActionType.Button, "<Mouse>/rightButton");
        public readonly InputAction Rotation = new InputAction("Rotation", InputActionType.Value, "<Mouse>/delta");
        public readonly InputAction Distance = new InputAction("Distance", InputActionType.Value, "<Mouse>/scroll/y");
    }

    /// <summary>
    /// Left stick for lateral and forward moves, right stick for yaw and vertical moves.
    /// </summary>
    public class HeuristicActions
    {
        public readonly InputAction Move = new InputAction("Move", InputActionType.Value, "<Gamepad>/leftStick");
        public readonly InputAction AdditionalMove = new InputAction("AdditionalMove", InputActionType.Value, "<Gamepad>/rightStick");
    }
}
