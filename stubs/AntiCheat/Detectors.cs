// Stand-in for the CodeStage.AntiCheat.Detectors namespace: the game names it in a using but calls
// no detector, so it only holds this empty marker.
namespace CodeStage.AntiCheat.Detectors
{
    internal static class DetectorsNamespace
    {
    }
}
