// Stand-in for the Unity engine's Application: OpenURL and Quit print a line; Quit also tells the start to stop.
namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static bool quitRequested { get; private set; }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void OpenURL(string url)
        {
            Debug.Output("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Output("Application.Quit");
            quitRequested = true;
        }
    }
}
