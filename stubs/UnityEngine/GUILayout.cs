// Stand-in for the Unity engine's immediate-mode GUILayout. Nothing is drawn: once a frame the OnGUI pass calls each
// live behaviour's OnGUI, and the labels of the buttons it draws are kept in `Buttons`. Click(label) makes that
// button (the first with the label, or the given occurrence) return true in the next pass, as a click would.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly float value;

        internal GUILayoutOption(string type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }

    public static class GUILayout
    {
        /// The labels of the buttons the last OnGUI pass drew, in order.
        public static readonly List<string> Buttons = new List<string>();

        static List<string> drawing;
        static string clickLabel;
        static int clickOccurrence;
        static int seen;
        static int depth;

#pragma warning disable CA2255 // the stand-in hooks its pass into the frame loop when the engine assembly loads
        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.GuiPass = Pass;
        }
#pragma warning restore CA2255

        /// Clicks the button with this label (the occurrence-th one when several share it) in the next OnGUI pass.
        public static void Click(string label, int occurrence = 0)
        {
            clickLabel = label;
            clickOccurrence = occurrence;
            seen = 0;
        }

        static void Pass(List<MonoBehaviour> behaviours)
        {
            drawing = new List<string>();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.destroyed && EngineLoop.FindMethod(mb.GetType(), "OnGUI") != null)
                {
                    depth = 0;
                    EngineLoop.CallByName(mb, "OnGUI", null);
                    if (depth != 0)
                    {
                        Debug.LogError("GUI Error: OnGUI of " + mb.GetType().Name + " left " + depth + " layout groups open");
                    }
                }
            }
            Buttons.Clear();
            Buttons.AddRange(drawing);
            drawing = null;
            clickLabel = null;
        }

        public static void BeginArea(Rect screenRect)
        {
            depth++;
        }

        public static void EndArea()
        {
            depth--;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            depth++;
        }

        public static void EndHorizontal()
        {
            depth--;
        }

        public static void Space(float pixels)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            drawing?.Add(text);
            if (clickLabel == null || text != clickLabel)
            {
                return false;
            }
            if (seen++ != clickOccurrence)
            {
                return false;
            }
            clickLabel = null;
            return true;
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption("MaxHeight", maxHeight);
        }
    }
}
