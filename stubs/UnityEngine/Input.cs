// Stand-in for the Unity engine's Input: the start (or a test) sets the pointer and keys between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32, I = 105, Escape = 27, Return = 13 }

    public static class Input
    {
        static bool button;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button_)
        {
            return button_ == 0 && button;
        }

        public static bool anyKey { get { return button || held.Count > 0; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(string key)
        {
            return GetKeyDown(ToKeyCode(key));
        }

        public static bool GetKeyUp(string key)
        {
            return GetKeyUp(ToKeyCode(key));
        }

        static KeyCode ToKeyCode(string key)
        {
            if (key == "space")
            {
                return KeyCode.Space;
            }
            return key.Length == 1 ? (KeyCode)char.ToLowerInvariant(key[0]) : KeyCode.None;
        }

        /// The start's part: set the pointer position (screen pixels) and the left button.
        internal static void SetPointer(Vector3 position, bool pressed)
        {
            mousePosition = position;
            button = pressed;
        }

        /// The start's part: a key goes down (seen by GetKeyDown this frame).
        internal static void KeyDown(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
        }

        /// The start's part: a key goes up (seen by GetKeyUp this frame).
        internal static void KeyUp(KeyCode key)
        {
            up.Add(key);
            held.Remove(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }
    }
}
