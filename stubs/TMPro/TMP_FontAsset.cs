// Stand-in for TMPro.TMP_Asset and TMP_FontAsset: blank named assets (plain UnityEngine.Object
// here, not ScriptableObject, so Resources.Load and blank references make them empty).
namespace TMPro
{
    public abstract class TMP_Asset : UnityEngine.Object
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public TMP_FontAsset()
        {
        }
    }
}
