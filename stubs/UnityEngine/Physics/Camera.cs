// Stand-in for UnityEngine.Camera: Camera.main is the first enabled camera on an active object
// tagged MainCamera; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Enabled cameras on active objects, in the order they were enabled.
        static readonly List<Camera> cameras = new List<Camera>();

        static Camera()
        {
            Engine.ResetHooks += () => cameras.Clear();
        }

        public static Camera main => cameras.Find(cam => cam.CompareTag("MainCamera"));

        void OnEnable() => cameras.Add(this);

        void OnDisable() => cameras.Remove(this);
    }
}
