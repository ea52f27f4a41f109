using UnityEngine;

/// <summary>
/// The full-screen fade, through the CanvasGroupAlpha on the fade canvas.
/// </summary>
public class ScreenFade : SingletonMonoBehaviour<ScreenFade>
{
    [SerializeField] private CanvasGroupAlpha canvasAlpha;

    /// <summary>
    /// Fades from one alpha to another in the given seconds; 0 seconds sets it at once.
    /// </summary>
    public void StartFade(float from, float to, float seconds)
    {
        canvasAlpha.SetAlpha(from, to, seconds);
    }
}
