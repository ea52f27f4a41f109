// Stand-in for UnityEngine.MaterialPropertyBlock: keeps the values set on it by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public MaterialPropertyBlock()
        {
        }

        public void Clear()
        {
            colors.Clear();
            floats.Clear();
        }

        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : default;

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        /// <summary>
        /// Not in Unity's API; the stub Renderer copies blocks through it, and only colours and
        /// floats are kept.
        /// </summary>
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            if (ReferenceEquals(other, this)) return;
            Clear();
            foreach (var kv in other.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in other.floats) floats[kv.Key] = kv.Value;
        }
    }
}
