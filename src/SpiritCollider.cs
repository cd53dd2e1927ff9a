using UnityEngine;

/// <summary>
/// A colour's goal statue: the spirits of swiped seeds fly into its collider and count on its
/// GoalCounter.
/// </summary>
public class SpiritCollider : MonoBehaviour
{
    [SerializeField] internal Collider2D _collider2d;
    [SerializeField] internal GoalCounter _Goal;
}
