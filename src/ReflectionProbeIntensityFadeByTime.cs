/*
 * Fades the attached reflection probe's intensity from startIntensity to endIntensity across a
 * window of DayTimeManager game time.
 */
using UnityEngine;

public class ReflectionProbeIntensityFadeByTime : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float fadeStartTimeSec = 17f*60+0f;
    [SerializeField] private float fadeEndTimeSec = 21f*60+0f;

    [SerializeField] private float startIntensity = 1f;

    [Header("Status")]
    [SerializeField] private float fadeRate;
    [SerializeField] private float endIntensity;

    private ReflectionProbe reflectionProbe;

    private void Start()
    {
        reflectionProbe = GetComponent<ReflectionProbe>();
    }

    private void Update()
    {
        // InverseLerp clamps to 0..1. With the defaults 1020 and 1260, a time of 1140 gives 0.5,
        // so with endIntensity 0 the intensity is 0.5. Before 1020 it stays at startIntensity.
        fadeRate = Mathf.InverseLerp(fadeStartTimeSec, fadeEndTimeSec, SingletonMonoBehaviour<DayTimeManager>.Instance.currentGameTime);

        reflectionProbe.intensity = Mathf.Lerp(startIntensity, endIntensity, fadeRate);
    }
}
