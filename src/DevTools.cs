/*
 * Has no methods and only holds two inspector fields.
 */
using UnityEngine;

public class DevTools : MonoBehaviour
{
    [SerializeField] bool AutoWinLevel;
    [SerializeField] RoundManager _RoundManager;
}
