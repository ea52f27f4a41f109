// Stand-in for UnityEngine.AnimationCurve: keys joined by straight lines, held flat before the first and after the last.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// This is a public field, so editing keys[i] changes the curve; Unity's keys property
        /// returns a copy instead.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
            // This sorts the caller's own array in place.
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve()
        {
            keys = new Keyframe[0];
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // 0 for a curve without keys.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe k0 = keys[i - 1], k1 = keys[i];
                if (time < k1.time)
                {
                    float span = k1.time - k0.time;
                    return span > 0f ? k0.value + (k1.value - k0.value) * (time - k0.time) / span : k1.value;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
