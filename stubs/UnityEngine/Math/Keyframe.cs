// Stand-in for UnityEngine.Keyframe: a time and a value on an AnimationCurve (no tangents: curves are linear).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
