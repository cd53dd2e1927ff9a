// Stand-in for the Unity engine's Component and Behaviour: the link to the GameObject and its Transform,
// component look-ups, SendMessage, and the enabled flag (which calls OnEnable/OnDisable).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject { get { return gameObject_; } }
        public Transform transform { get { return gameObject_.transform; } }
        public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
        public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

        public T GetComponent<T>()
        {
            return gameObject_.GetComponent<T>();
        }

        public Component GetComponent(Type t)
        {
            return gameObject_.GetComponent(t);
        }

        public T[] GetComponents<T>()
        {
            return gameObject_.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject_.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject_.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject_.GetComponentInParent<T>();
        }

        public bool CompareTag(string t)
        {
            return gameObject_.tag == t;
        }

        public void SendMessage(string methodName)
        {
            gameObject_.SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObject_.SendMessage(methodName, value);
        }

        /// Called by the frame loop once a frame, after the scripts' Update, coroutines, invokes and tweens, for each
        /// component of an active object (and enabled, for a Behaviour). Engine components do their own work here.
        internal virtual void EngineUpdate()
        {
        }

        /// Called by the frame loop once a frame after the physics step, before LateUpdate.
        internal virtual void EnginePhysics()
        {
        }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value)
                {
                    return;
                }
                enabled_ = value;
                EngineLoop.Sync(gameObject_);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabled_ && gameObject_ != null && gameObject_.activeInHierarchy; }
        }
    }
}
