// Stand-in for the input system's update: which frame an input made now belongs to, and the
// devices dropped when the engine stand-in resets.

namespace UnityEngine.InputSystem
{
    internal static class InputState
    {
        internal static Keyboard keyboard;
        internal static Mouse mouse;

        static InputState()
        {
            Engine.ResetHooks += Reset;
        }

        // A press made during a frame counts for that frame; one made between frames (by the host
        // or a test) counts for the next frame, as Unity's input update runs before Update.
        internal static int Frame => Engine.InFrame ? Time.frameCount : Time.frameCount + 1;

        // Unscaled time of that frame.
        internal static float FrameTime => Engine.InFrame ? Time.unscaledTime : Time.unscaledTime + Engine.FrameTime;

        static void Reset()
        {
            keyboard = null;
            mouse = null;
        }
    }
}
