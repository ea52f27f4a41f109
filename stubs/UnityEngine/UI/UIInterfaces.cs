// Stand-in for the UnityEngine.UI canvas and layout interfaces: markers, as nothing is laid out or
// drawn here.
namespace UnityEngine.UI
{
    public interface ICanvasElement
    {
    }

    public interface IClippable
    {
    }

    public interface IMaskable
    {
    }

    public interface IMaterialModifier
    {
    }

    public interface ILayoutElement
    {
    }

    public interface ILayoutController
    {
    }

    public interface ILayoutGroup : ILayoutController
    {
    }
}
