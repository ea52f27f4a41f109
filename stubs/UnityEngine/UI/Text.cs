// Stand-in for UnityEngine.UI.Text (legacy text): keeps its string and colour; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
