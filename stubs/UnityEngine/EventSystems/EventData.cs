// Stand-in for the Unity engine's event data: what a pointer event hands its handlers.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public class BaseEventData : AbstractEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        /// The pointer's screen position.
        public Vector2 position { get; set; }

        /// The object the event was sent to.
        public GameObject pointerPress { get; set; }
    }
}
