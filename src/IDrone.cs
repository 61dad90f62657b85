using UnityEngine;

/// <summary>
/// Contract for a movable drone: it exposes its transform, current direction and speed, and offers
/// motion updates from relative polar or global direction input, axis updates and a reset.
/// </summary>
public interface IDrone
{
    public Transform Transform { get; }
    public Vector3 CrntDir { get; }
    public float CrntSpeed { get; }

    public void UpdateMotion(Vector2 relPolar, float speed);
    public void UpdateMotion(Vector3 glbDir, float speed);
    public void UpdateMotion();
    
    public void UpdateAxes(Vector3 fwd, Vector3 up);
    public void UpdateAxes();
    public void AgentReset();
}
