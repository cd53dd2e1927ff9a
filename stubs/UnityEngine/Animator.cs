// Stand-in for the Unity engine's Animator. It keeps its parameters (bools, integers, floats, triggers) and the
// current state of each layer; there are no clips. What the engine's animation controller and clips would do is
// registered by scene code:
//   AddEvent(key, method, delay)    when trigger, bool or state `key` starts, SendMessage(method) after delay seconds
//                                   (an animation event in the clip);
//   AddTransition(key, state[, layer])  trigger or bool `key` moves the layer to `state`;
//   AddBehaviour(behaviour, state)  a StateMachineBehaviour on that state: OnStateEnter/Update/Exit.
// A trigger stays set until something registered for it consumes it, or ResetTrigger. Set triggers, bools that turn
// true and Play requests take effect at the Animator's next update (after the scripts' Update), while it is enabled
// on an active object; event delays count only then too. Every state has a placeholder clip length of 1 s.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string name;
        readonly float time;

        internal AnimatorStateInfo(string name, float time)
        {
            this.name = name;
            this.time = time;
        }

        public float length { get { return Animator.ClipLength; } }
        public float normalizedTime { get { return time / Animator.ClipLength; } }

        public bool IsName(string stateName)
        {
            return name == stateName;
        }

        /// The state's name, for the start's text screen.
        internal string Name { get { return name; } }
    }

    public class Animator : Behaviour
    {
        internal const float ClipLength = 1f;

        sealed class Layer
        {
            internal string state = "";
            internal float time;
        }

        sealed class AnimEvent
        {
            internal string key;
            internal string method;
            internal float delay;
        }

        sealed class Transition
        {
            internal string key;
            internal string state;
            internal int layer;
        }

        sealed class StateScript
        {
            internal string state;
            internal StateMachineBehaviour behaviour;
            internal int owner;
        }

        sealed class Request
        {
            internal string name;
            internal bool isBool;
            internal int playLayer = -1;
        }

        sealed class Pending
        {
            internal string method;
            internal float remaining;
        }

        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        List<string> triggers = new List<string>();
        List<Layer> layers = new List<Layer>();
        List<AnimEvent> events = new List<AnimEvent>();
        List<Transition> transitions = new List<Transition>();
        List<StateScript> scripts = new List<StateScript>();
        List<Request> requests = new List<Request>();
        List<Pending> pending = new List<Pending>();

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) ? v : triggers.Contains(name);
        }

        public void SetBool(string name, bool value)
        {
            bool was = bools.TryGetValue(name, out bool v) && v;
            bools[name] = value;
            if (value && !was)
            {
                requests.Add(new Request { name = name, isBool = true });
            }
        }

        public int GetInteger(string name)
        {
            return ints.TryGetValue(name, out int v) ? v : 0;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float v) ? v : 0f;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetTrigger(string name)
        {
            if (!triggers.Contains(name))
            {
                triggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public void Play(string stateName)
        {
            Play(stateName, -1);
        }

        /// Moves the layer (layer -1: layer 0) to the state at the next update.
        public void Play(string stateName, int layer)
        {
            requests.Add(new Request { name = stateName, playLayer = layer < 0 ? 0 : layer });
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            return new AnimatorStateInfo(l.state, l.time);
        }

        /// Scene code: when trigger, bool or state `key` starts, the object gets SendMessage(method) after delay seconds.
        public void AddEvent(string key, string method, float delay)
        {
            events.Add(new AnimEvent { key = key, method = method, delay = delay });
        }

        /// Scene code: trigger or bool `key` moves the layer to `state`.
        public void AddTransition(string key, string state, int layer = 0)
        {
            transitions.Add(new Transition { key = key, state = state, layer = layer });
        }

        /// Scene code: a StateMachineBehaviour on a state.
        public void AddBehaviour(StateMachineBehaviour behaviour, string state)
        {
            scripts.Add(new StateScript { state = state, behaviour = behaviour, owner = GetInstanceID() });
        }

        Layer GetLayer(int index)
        {
            while (layers.Count <= index)
            {
                layers.Add(new Layer());
            }
            return layers[index];
        }

        bool Registered(string key)
        {
            return events.Exists(e => e.key == key) || transitions.Exists(t => t.key == key);
        }

        internal override void EngineUpdate()
        {
            // An Instantiate copy shares the original's behaviours: give it its own.
            foreach (StateScript s in scripts)
            {
                if (s.owner != GetInstanceID())
                {
                    s.behaviour = s.behaviour.Copy();
                    s.owner = GetInstanceID();
                }
            }
            float dt = Time.deltaTime;
            foreach (Pending p in pending)
            {
                p.remaining -= dt;
            }
            foreach (Layer l in layers)
            {
                l.time += dt;
            }

            var now = new List<Request>(requests);
            requests.Clear();
            foreach (string t in triggers.ToArray())
            {
                if (Registered(t))
                {
                    triggers.Remove(t);
                    now.Add(new Request { name = t });
                }
            }
            foreach (Request r in now)
            {
                if (r.isBool && !GetBool(r.name))
                {
                    continue;
                }
                Begin(r);
            }

            for (int i = 0; i < layers.Count; i++)
            {
                foreach (StateScript s in scripts.ToArray())
                {
                    if (s.state == layers[i].state)
                    {
                        s.behaviour.OnStateUpdate(this, GetCurrentAnimatorStateInfo(i), i);
                    }
                }
            }

            foreach (Pending p in pending.ToArray())
            {
                if (p.remaining <= 0.0001f && pending.Remove(p))
                {
                    gameObject.SendMessage(p.method);
                }
            }
        }

        void Begin(Request r)
        {
            var started = new List<string> { r.name };
            if (r.playLayer >= 0)
            {
                EnterState(r.playLayer, r.name);
            }
            else
            {
                foreach (Transition t in transitions.ToArray())
                {
                    if (t.key == r.name)
                    {
                        EnterState(t.layer, t.state);
                        if (!started.Contains(t.state))
                        {
                            started.Add(t.state);
                        }
                    }
                }
            }
            foreach (string key in started)
            {
                foreach (AnimEvent e in events)
                {
                    if (e.key == key)
                    {
                        pending.Add(new Pending { method = e.method, remaining = e.delay });
                    }
                }
            }
        }

        void EnterState(int layerIndex, string state)
        {
            Layer l = GetLayer(layerIndex);
            if (l.state.Length > 0)
            {
                AnimatorStateInfo old = GetCurrentAnimatorStateInfo(layerIndex);
                foreach (StateScript s in scripts.ToArray())
                {
                    if (s.state == l.state)
                    {
                        s.behaviour.OnStateExit(this, old, layerIndex);
                    }
                }
            }
            l.state = state;
            l.time = 0f;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(layerIndex);
            foreach (StateScript s in scripts.ToArray())
            {
                if (s.state == state)
                {
                    s.behaviour.OnStateEnter(this, info, layerIndex);
                }
            }
        }
    }
}
