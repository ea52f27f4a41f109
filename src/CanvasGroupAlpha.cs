using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a CanvasGroup's alpha over time.
/// </summary>
public class CanvasGroupAlpha : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;

    private Coroutine fadeRoutine;

    /// <summary>
    /// Fades from one alpha to another in the given seconds (unscaled time); 0 seconds sets it at
    /// once.
    /// </summary>
    public void SetAlpha(float from, float to, float seconds)
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }

        if (seconds <= 0f)
        {
            canvasGroup.alpha = to;
            return;
        }

        canvasGroup.alpha = from;
        fadeRoutine = StartCoroutine(FadeRoutine(from, to, seconds));
    }

    private IEnumerator FadeRoutine(float from, float to, float seconds)
    {
        float time = 0f;
        while (time < seconds)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            canvasGroup.alpha = Mathf.Lerp(from, to, time / seconds);
        }
        fadeRoutine = null;
    }
}
