// Stand-in for CodeStage.AntiCheat.Storage.ObscuredPrefs: values kept as invariant strings in
// PlayerPrefs under the same key (nothing is hidden).
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.Storage
{
    public static class ObscuredPrefs
    {
        public static void Set<T>(string key, T value)
        {
            PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        // The default when the key is missing, was not written here, or does not parse as T.
        public static T Get<T>(string key, T defaultValue)
        {
            var text = PlayerPrefs.GetString(key, null);
            if (text == null) return defaultValue;
            try
            {
                var type = typeof(T);
                if (type.IsEnum) return (T)Enum.Parse(type, text);
                return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return defaultValue;
            }
        }
    }
}
