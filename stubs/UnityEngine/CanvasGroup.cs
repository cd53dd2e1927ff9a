// Stand-in for the Unity engine's CanvasGroup: alpha, interactable and blocksRaycasts for a UI subtree.
// Buttons under a group that is not interactable don't click; pointer events don't reach a subtree whose group
// doesn't block raycasts.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float alpha_ = 1f;

        public float alpha
        {
            get { return alpha_; }
            set { alpha_ = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        /// True unless an enabled CanvasGroup on the object or above it is not interactable.
        internal static bool AllowsInteraction(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
