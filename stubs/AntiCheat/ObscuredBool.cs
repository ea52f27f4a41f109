// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredBool: a plain bool (nothing is hidden).
using System;
using CodeStage.AntiCheat.Common;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// ToString gives the type name here, not True or False as the library's does.
    /// </summary>
    [Serializable]
    public struct ObscuredBool : IObscuredType
    {
        [SerializeField] bool value;

        ObscuredBool(bool value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);

        public static implicit operator bool(ObscuredBool value) => value.value;
    }
}
