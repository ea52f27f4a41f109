// Stand-in for UnityEngine.Mesh: a blank mesh asset with bounds the host may set (empty by default).
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Bounds bounds { get; set; }

        public Mesh()
        {
        }
    }
}
