/*
 * Declares two options, FromTo and To, inside the DentedPixel.LTEditor namespace.
 */
using UnityEngine;

namespace DentedPixel.LTEditor {
	public enum LeanTweenBetween {
		FromTo, To
	}
}
