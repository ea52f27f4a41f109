// Stand-in for UnityEngine.InputSystem.InputActionAsset: no authoring; FindAction makes the action
// of that name on first ask, so "Map/Name" and "Name" are the same action.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection
    {
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        [NonSerialized] readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>(StringComparer.OrdinalIgnoreCase);

        // Keyed by the part after the last '/'; never null.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            string key = actionNameOrId.Substring(actionNameOrId.LastIndexOf('/') + 1);
            if (!actions.TryGetValue(key, out var action))
            {
                action = new InputAction(key);
                actions[key] = action;
            }
            return action;
        }
    }
}
