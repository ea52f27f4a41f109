// Stand-in for UnityEngine.UI.Text (legacy text): a Graphic the game only names; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
    }
}
