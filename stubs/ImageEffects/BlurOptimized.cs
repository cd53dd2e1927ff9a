// Renderer stand-in for the Standard Assets image effect BlurOptimized (UnityStandardAssets.ImageEffects): the
// camera blur's settings as the menu drives them; with no renderer here, nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3.0f;
    }
}
