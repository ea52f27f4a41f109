// Stand-in for UnityEngine.InputSystem.InputControl and InputControl<TValue>: a control holding a
// value the host sets; it remembers the value it had at the end of the previous frame.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal virtual float magnitude => 0f;

        // Actuated at least to the press point (0.5 when none is given).
        public bool IsPressed(float buttonPressPoint = 0f) => magnitude >= (buttonPressPoint > 0f ? buttonPressPoint : 0.5f);
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        TValue value;
        TValue previous;
        int changeFrame = -1;

        public TValue ReadValue() => value;

        public TValue ReadValueFromPreviousFrame() => Time.frameCount <= changeFrame ? previous : value;

        // previous keeps the value from before the first change that counts for a frame.
        internal void Set(TValue v)
        {
            int frame = InputState.Frame;
            if (frame != changeFrame)
            {
                previous = value;
                changeFrame = frame;
            }
            value = v;
        }
    }
}
