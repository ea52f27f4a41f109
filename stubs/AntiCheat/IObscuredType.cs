// Stand-in for CodeStage.AntiCheat.Common.IObscuredType: the marker the obscured values implement.
namespace CodeStage.AntiCheat.Common
{
    public interface IObscuredType
    {
    }
}
