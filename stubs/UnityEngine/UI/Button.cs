// Stand-in for the Unity engine's UI Button: onClick runs when the button is clicked while active, enabled and
// interactable. Press() is the click (the start and pointer clicks use it).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// Clicks the button: runs onClick if it is active, enabled and interactable. Returns whether it ran.
        public bool Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return false;
            }
            try
            {
                onClick.Invoke();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e, this, "onClick");
            }
            return true;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Press();
        }
    }
}
