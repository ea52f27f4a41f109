/*
 * Copies the brightness setting into the post-exposure of this object's Volume on every frame.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;

public class ExposureApply : MonoBehaviour
{
    private Volume volume;
    private ColorAdjustments colorAdjust;

    private void Start()
    {
        volume = GetComponent<Volume>();
        // The profile needs a Color Adjustments override; without one, colorAdjust stays null.
        volume.profile.TryGet(out colorAdjust);
        
    }

    void Update()
    {
        if (SingletonMonoBehaviour<SettingManager>.Instance == null) return;

        colorAdjust.postExposure.value = SingletonMonoBehaviour<SettingManager>.Instance.BrightnessValue;
    }
}
