// Stand-in for UnityEngine.MeshFilter: holds a mesh.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }
    }
}
