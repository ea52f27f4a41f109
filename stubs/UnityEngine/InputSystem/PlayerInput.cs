// Stand-in for UnityEngine.InputSystem.PlayerInput: holds the action asset (made on first use if
// none was set); the control scheme is keyboard and mouse, the devices it pairs; the actions are
// always live.
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        InputActionAsset m_Actions;

        public InputActionAsset actions
        {
            get
            {
                if (m_Actions == null) m_Actions = ScriptableObject.CreateInstance<InputActionAsset>();
                return m_Actions;
            }
            set => m_Actions = value;
        }

        public string currentControlScheme => "Keyboard&Mouse";

        public ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(new InputDevice[] { Keyboard.current, Mouse.current });
    }
}
