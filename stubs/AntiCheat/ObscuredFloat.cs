// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat: a plain float (nothing is hidden).
using System;
using CodeStage.AntiCheat.Common;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IObscuredType
    {
        [SerializeField] float value;

        ObscuredFloat(float value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);

        public static implicit operator float(ObscuredFloat value) => value.value;

        /// <summary>
        /// Unformatted ToString() yields the type name, unlike the real type.
        /// </summary>
        public string ToString(string format) => value.ToString(format);
    }
}
