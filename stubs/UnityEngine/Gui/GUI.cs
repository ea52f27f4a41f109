// Stand-in for UnityEngine.GUI, GUILayout and GUILayoutOption (immediate-mode GUI): a window runs
// its function at once; nothing is drawn. Host-side: GUILayout.Press(label) makes the next Button
// with that label return true once; GUILayout.LastLabels holds the labels drawn this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static void DragWindow()
        {
        }
    }

    public class GUILayout
    {
        static readonly List<string> pressed = new List<string>();
        static List<string> labels = new List<string>();
        static int labelsFrame = -1;

        static GUILayout()
        {
            Engine.ResetHooks += () =>
            {
                pressed.Clear();
                labels = new List<string>();
                labelsFrame = -1;
            };
        }

        // Host-side: the next Button drawn with this label returns true, once.
        public static void Press(string label) => pressed.Add(label);

        // Host-side: the labels drawn in the latest frame (empty if none were drawn in it).
        public static IReadOnlyList<string> LastLabels => labelsFrame == Time.frameCount ? labels : new List<string>();

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            if (labelsFrame != Time.frameCount)
            {
                labels = new List<string>();
                labelsFrame = Time.frameCount;
            }
            labels.Add(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options) => pressed.Remove(text);
    }
}
