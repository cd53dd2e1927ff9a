// Stand-in for the Unity engine's Debug: each message prints one line on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// Where the lines go; the start and the tests may listen in.
        public static Action<string> Output = Console.WriteLine;

        public static void Log(object message)
        {
            Output("Debug.Log: " + message);
        }

        public static void LogWarning(object message)
        {
            Output("Debug.LogWarning: " + message);
        }

        public static void LogError(object message)
        {
            Output("Debug.LogError: " + message);
        }

        public static void LogException(Exception e)
        {
            Output("Exception: " + e);
        }
    }
}
