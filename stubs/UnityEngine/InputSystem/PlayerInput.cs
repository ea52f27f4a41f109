// Stand-in for UnityEngine.InputSystem.PlayerInput: holds the action asset (made on first use if
// none was set), the control scheme and the devices it pairs; the actions are always live.
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        InputActionAsset m_Actions;
        string m_ControlScheme = "Keyboard&Mouse";

        public InputActionAsset actions
        {
            get
            {
                if (m_Actions == null) m_Actions = ScriptableObject.CreateInstance<InputActionAsset>();
                return m_Actions;
            }
            set => m_Actions = value;
        }

        // Settable by the host ("Keyboard&Mouse" or "Gamepad").
        public string currentControlScheme
        {
            get => m_ControlScheme;
            set => m_ControlScheme = value;
        }

        // The gamepad under the "Gamepad" scheme when one is connected; else keyboard and mouse.
        public ReadOnlyArray<InputDevice> devices =>
            m_ControlScheme == "Gamepad" && Gamepad.current != null
                ? new ReadOnlyArray<InputDevice>(new InputDevice[] { Gamepad.current })
                : new ReadOnlyArray<InputDevice>(new InputDevice[] { Keyboard.current, Mouse.current });
    }
}
