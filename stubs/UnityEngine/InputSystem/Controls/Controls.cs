// Stand-in for UnityEngine.InputSystem.Controls (AxisControl, ButtonControl, KeyControl,
// Vector2Control, StickControl): buttons the host presses and releases; the others stay at zero.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal override float magnitude => Mathf.Abs(ReadValue());
    }

    public class ButtonControl : AxisControl
    {
        int pressFrame = -1;

        public bool isPressed => IsPressed();

        // A press made between frames counts for the next frame.
        public bool wasPressedThisFrame => pressFrame == Time.frameCount;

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
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal override float magnitude => ReadValue().magnitude;
    }

    public class StickControl : Vector2Control
    {
    }
}
