// Stand-in for UnityEngine.Rendering.VolumeParameter<T> and FloatParameter: a value kept for a
// post-processing setting.
using System;

namespace UnityEngine.Rendering
{
    [Serializable]
    public class VolumeParameter<T>
    {
        protected T m_Value;

        public VolumeParameter(T value = default)
        {
            m_Value = value;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }

    [Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value) : base(value)
        {
        }
    }
}
