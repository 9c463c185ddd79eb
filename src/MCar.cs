using UnityEngine;

/// <summary>
/// A car: its speed along its forward, the nitro it burns, whether it is dead, and its engine.
/// </summary>
public class MCar : MonoBehaviour
{
    public float highSpeed = 100;
    public float forwardSpeed;
    public float nitroUsing;
    public bool dead;
    public bool engineRunning;

    // Looks for ground straight down from just above the car.
    public bool isGrounded()
    {
        RaycastHit hit;
        return Physics.Raycast(transform.position + Vector3.up * 0.5f, -Vector3.up, out hit, 1f, Globals._GroundLayer);
    }

    public void startEngine()
    {
        engineRunning = true;
    }
}
