/*
 * Exposes one UI Image field, _sprite, for other components to assign and read.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridState : MonoBehaviour {

    public Image _sprite;
}
