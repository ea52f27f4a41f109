// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: a plain int (nothing is hidden).
using System;
using CodeStage.AntiCheat.Common;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IObscuredType, IComparable<ObscuredInt>
    {
        [SerializeField] int value;

        ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);

        public static implicit operator int(ObscuredInt value) => value.value;

        public static implicit operator ObscuredFloat(ObscuredInt value) => value.value;

        public static ObscuredInt operator ++(ObscuredInt input) => input.value + 1;

        public static ObscuredInt operator --(ObscuredInt input) => input.value - 1;

        public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);

        public override string ToString() => value.ToString();

        public string ToString(string format) => value.ToString(format);
    }
}
