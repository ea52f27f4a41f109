// Stand-in for UnityEngine.SkinnedMeshRenderer: a Renderer that takes blend shape weights and
// ignores them.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }
}
