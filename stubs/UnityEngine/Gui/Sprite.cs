// Stand-in for UnityEngine.Sprite: a blank art asset, known by its name.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite()
        {
        }
    }
}
