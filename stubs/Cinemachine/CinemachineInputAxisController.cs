// Stand-in for Unity.Cinemachine.IInputAxisReader, InputAxisControllerBase<T> and
// CinemachineInputAxisController: each frame the enabled controllers read their input action and
// pan/tilt the camera's transform.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Unity.Cinemachine
{
    public interface IInputAxisReader
    {
    }

    public class InputAxisControllerBase<T> : MonoBehaviour where T : IInputAxisReader, new()
    {
        [Serializable]
        public class Controller
        {
            public bool Enabled = true;
            public T Input = new T();
        }

        public List<Controller> Controllers = new List<Controller>();
    }

    public class CinemachineInputAxisController : InputAxisControllerBase<CinemachineInputAxisController.Reader>
    {
        [Serializable]
        public class Reader : IInputAxisReader
        {
            // Set by the host; a Vector2 action (the look action).
            [NonSerialized] public InputAction InputAction;
            public float Gain = 1f;
        }

        const float TiltLimit = 80f;

        // Controllers[0] pans (reads x), Controllers[1] tilts (reads y), as on a PanTilt camera.
        public CinemachineInputAxisController()
        {
            Controllers.Add(new Controller());
            Controllers.Add(new Controller());
        }

        // Degrees per frame: value times Gain. Pan turns about the parent's (world) up, tilt about
        // the local right; positive tilt looks down (Euler x), clamped to +-80.
        private void Update()
        {
            float pan = Read(0, false);
            float tilt = Read(1, true);
            if (pan == 0f && tilt == 0f) return;

            Vector3 euler = transform.localEulerAngles;
            float x = euler.x > 180f ? euler.x - 360f : euler.x;
            x = Mathf.Clamp(x + tilt, -TiltLimit, TiltLimit);
            transform.localRotation = Quaternion.Euler(x, euler.y + pan, 0f);
        }

        float Read(int index, bool vertical)
        {
            if (index >= Controllers.Count) return 0f;
            Controller c = Controllers[index];
            if (c == null || !c.Enabled || c.Input == null || c.Input.InputAction == null) return 0f;
            Vector2 v = c.Input.InputAction.ReadValue<Vector2>();
            return (vertical ? v.y : v.x) * c.Input.Gain;
        }
    }
}
