// Stand-in for UnityEngine.Renderer: keeps enabled, its material and the property block set on it;
// nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        // A blank material from the start, as scene renderers always have one.
        Material m_SharedMaterial = new Material { name = "Default-Material" };

        [NonSerialized] readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set => m_SharedMaterial = value;
        }

        // Fills the block with the values last set on this renderer.
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(this.properties);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) this.properties.Clear();
            else this.properties.CopyFrom(properties);
        }
    }
}
