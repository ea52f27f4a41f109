// Stand-in for UnityEngine.InputSystem.InputAction: a named action with no bindings; the host or a
// test presses, releases or sets it (Press, Release, SetValue) and the game reads it.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        // Host side: seconds the action must be held before performed fires (a Hold interaction);
        // 0 fires performed on press.
        public float holdTime;

        Vector2 value;
        bool pressed;
        int pressFrame = -1;
        int releaseFrame = -1;
        float holdStart;
        bool holdDone;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }

        public bool enabled { get; private set; }

        public void Enable() => enabled = true;

        public bool IsPressed() => pressed;

        public bool WasPressedThisFrame() => pressFrame == Time.frameCount;

        public bool WasReleasedThisFrame() => releaseFrame == Time.frameCount;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            object v;
            if (typeof(TValue) == typeof(Vector2)) v = value;
            else if (typeof(TValue) == typeof(float)) v = value.x;
            else if (typeof(TValue) == typeof(bool)) v = pressed;
            else throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{name}'.");
            return (TValue)v;
        }

        // Host side: press a button (value 1).
        public void Press() => SetValue(new Vector2(1f, 0f));

        // Host side: release it (value 0).
        public void Release() => SetValue(Vector2.zero);

        // Host side: an axis value; zero is released.
        public void SetValue(float v) => SetValue(new Vector2(v, 0f));

        // Host side: a stick or pointer delta; zero is released. Non-zero from zero starts and
        // performs (performed waits holdTime if set); a change while held performs again; zero
        // cancels.
        public void SetValue(Vector2 v)
        {
            bool was = pressed;
            bool changed = v.x != value.x || v.y != value.y;
            value = v;
            pressed = v.x != 0f || v.y != 0f;
            if (!was && pressed)
            {
                pressFrame = InputState.Frame;
                Fire(started);
                if (holdTime > 0f)
                {
                    holdStart = InputState.FrameTime;
                    holdDone = false;
                    Engine.FrameStarted -= CheckHold;
                    Engine.FrameStarted += CheckHold;
                }
                else
                {
                    Fire(performed);
                }
            }
            else if (was && pressed)
            {
                if (changed && holdTime <= 0f) Fire(performed);
            }
            else if (was)
            {
                releaseFrame = InputState.Frame;
                Fire(canceled);
            }
        }

        // Runs at the start of each frame while a hold is pending.
        void CheckHold()
        {
            if (!pressed || holdDone)
            {
                Engine.FrameStarted -= CheckHold;
                return;
            }
            if (Time.unscaledTime - holdStart >= holdTime - 1e-4f)
            {
                holdDone = true;
                Engine.FrameStarted -= CheckHold;
                Fire(performed);
            }
        }

        // Handlers' exceptions are logged, as the input system does.
        void Fire(Action<CallbackContext> handlers)
        {
            if (handlers == null) return;
            var context = new CallbackContext(this);
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
            {
                try
                {
                    h(context);
                }
                catch (Exception e)
                {
                    Engine.Write("Exception", e);
                }
            }
        }

        public struct CallbackContext
        {
            internal CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }
        }
    }
}
