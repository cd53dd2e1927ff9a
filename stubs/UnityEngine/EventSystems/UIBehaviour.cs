// Stand-in for the Unity engine's UIBehaviour: the base of the UI components (a MonoBehaviour with IsActive).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
