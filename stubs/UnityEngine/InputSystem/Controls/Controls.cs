// Stand-in for UnityEngine.InputSystem.Controls (AxisControl, ButtonControl, KeyControl,
// Vector2Control, StickControl): values the host sets with Press/Release or SetValue.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal override float magnitude => Mathf.Abs(ReadValue());
    }

    public class ButtonControl : AxisControl
    {
        int pressFrame = -1;
        int releaseFrame = -1;

        public bool isPressed => IsPressed();

        // A press made between frames counts for the next frame.
        public bool wasPressedThisFrame => pressFrame == Time.frameCount;

        public bool wasReleasedThisFrame => releaseFrame == Time.frameCount;

        // Host side: press the button (value 1).
        public void Press()
        {
            if (isPressed) return;
            Set(1f);
            pressFrame = InputState.Frame;
        }

        // Host side: release it (value 0).
        public void Release()
        {
            if (!isPressed) return;
            Set(0f);
            releaseFrame = InputState.Frame;
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal override float magnitude => ReadValue().magnitude;

        // Host side: a stick position or a pointer position.
        public void SetValue(Vector2 v) => Set(v);
    }

    public class StickControl : Vector2Control
    {
    }
}
