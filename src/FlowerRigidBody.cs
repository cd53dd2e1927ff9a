using UnityEngine;

/// <summary>
/// Drops a flower off the horn. Ruya_Points calls MUpdate each frame while the fall runs: a plain
/// gravity fall of this transform, with a small sideways drift, that the flower follows.
/// </summary>
public class FlowerRigidBody : MonoBehaviour
{
    [SerializeField] private float gravity = 3f;
    [SerializeField] private float maxDrift = 0.4f;

    internal bool isActive;

    private RuyaFlower flower;
    private Vector3 velocity;
    private Vector3 startPosition;

    internal void MStart()
    {
        startPosition = transform.position;
        Reset();
    }

    /// <summary>
    /// Starts the fall from where the flower is.
    /// </summary>
    internal void SetFlower(ref RuyaFlower f)
    {
        flower = f;
        transform.position = flower.flowerTransform.position;
        velocity = new Vector3(Random.Range(-maxDrift, maxDrift), 0f, 0f);
        isActive = true;
    }

    internal void MUpdate()
    {
        if (!isActive)
        {
            return;
        }
        velocity.y -= gravity * Time.deltaTime;
        transform.position = transform.position + velocity * Time.deltaTime;
        flower.flowerTransform.position = transform.position;
    }

    /// <summary>
    /// Lets the flower go (RuyaFlower.LevelReset puts it back on the horn) and returns to the pool.
    /// </summary>
    internal void Reset()
    {
        isActive = false;
        flower = null;
        velocity = Vector3.zero;
        transform.position = startPosition;
    }
}
