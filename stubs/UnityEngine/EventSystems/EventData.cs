// Stand-in for the UnityEngine.EventSystems event data (BaseEventData, AxisEventData) and
// MoveDirection: what a navigation move carries.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None,
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir { get; set; } = MoveDirection.None;

        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
