// Stand-in for UnityEngine.SkinnedMeshRenderer: a Renderer that keeps its blend shape weights.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        List<float> m_BlendShapeWeights = new List<float>();

        public void SetBlendShapeWeight(int index, float value)
        {
            while (m_BlendShapeWeights.Count <= index) m_BlendShapeWeights.Add(0f);
            m_BlendShapeWeights[index] = value;
        }
    }
}
