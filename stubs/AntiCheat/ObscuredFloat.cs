// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat: a plain float (nothing is hidden).
using System;
using CodeStage.AntiCheat.Common;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IObscuredType, IEquatable<ObscuredFloat>
    {
        [SerializeField] float value;

        ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);

        public static implicit operator float(ObscuredFloat value) => value.value;

        public bool Equals(ObscuredFloat other) => value.Equals(other.value);

        public override bool Equals(object obj) => obj is ObscuredFloat o && Equals(o);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString();

        public string ToString(string format) => value.ToString(format);
    }
}
