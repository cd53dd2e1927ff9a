// Stand-in for the Unity engine's Selectable: the interactable flag of the UI controls, which a CanvasGroup above
// that is not interactable overrides.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable()
        {
            return interactable && CanvasGroup.AllowsInteraction(gameObject);
        }
    }
}
