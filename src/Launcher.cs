using UnityEngine;

/// <summary>
/// Carries a thrown seed. CannonFire pushes the launcher up with its Rigidbody while the seed's
/// XSnapPosition follows it; at the top of the throw SetTarget takes over and flies the launcher to
/// the target cell, where XSnapPosition snaps the seed in and resets the launcher.
/// </summary>
public class Launcher : MonoBehaviour
{
    internal Rigidbody _rigidBody;
    internal bool isActive;

    /// <summary>
    /// The flight starts at startSpeed and speeds up like a fall, up to maxSpeed (units a second).
    /// </summary>
    [SerializeField] private float startSpeed = 2f;
    [SerializeField] private float acceleration = 25f;
    [SerializeField] private float maxSpeed = 12f;

    private Transform target;
    private float speed;

    internal void MStart()
    {
        _rigidBody = GetComponent<Rigidbody>();
        Reset();
    }

    /// <summary>
    /// Frees the launcher for the next throw: no target, physics off, no rotation.
    /// </summary>
    internal void Reset()
    {
        isActive = false;
        target = null;
        speed = 0f;
        StopBody();
        transform.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Places the launcher where the seed is and turns it by the throw angle (degrees from straight
    /// down towards the target).
    /// </summary>
    internal void SetPositionOfLauncher(Vector3 position, float angle)
    {
        transform.position = position;
        transform.eulerAngles = new Vector3(0f, 0f, angle);
    }

    /// <summary>
    /// Flies the seed to the cell. Called again with a new cell while the seed is still attached
    /// (the grid moved it), the flight just turns to the new cell. A launcher already released by a
    /// snap carries nothing and ignores the call.
    /// </summary>
    internal void SetTarget(Transform cell)
    {
        if (!isActive)
        {
            return;
        }
        // The throw's physics end here; the flight below moves the launcher itself.
        StopBody();
        if (target == null)
        {
            speed = startSpeed;
        }
        target = cell;
    }

    private void StopBody()
    {
        if (_rigidBody != null)
        {
            _rigidBody.velocity = Vector3.zero;
            _rigidBody.isKinematic = true;
        }
    }

    private void Update()
    {
        if (target == null)
        {
            return;
        }

        speed += acceleration * Time.deltaTime;
        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }

        // The launcher keeps its own depth; the seed's snap tween puts it on the cell's.
        Vector3 position = transform.position;
        Vector3 goal = target.position;
        goal.z = position.z;
        float distance = Vector3.Distance(position, goal);
        float step = speed * Time.deltaTime;
        if (step >= distance)
        {
            // Arrived: it stays on the cell until the seed snaps and resets it.
            transform.position = goal;
        }
        else
        {
            transform.position = position + (goal - position) * (step / distance);
        }
    }
}
