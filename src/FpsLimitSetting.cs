/*
 * Keeps the frame-rate limit row of the settings screen in step with the settings every frame. The
 * row is hidden while vsync is on, and its label turns the slider's step into a rate.
 */
using UnityEngine;
using TMPro;

public class FpsLimitSetting : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI currentValueText = default;

    [SerializeField]
    GameObject anchorObj = default;

    void Update()
    {
        // SetActive is called only when the row is out of line with the toggle: active while vsync
        // is on, or hidden while it is off.
        if ( anchorObj.activeSelf == SingletonMonoBehaviour<SettingManager>.Instance.vsyncToggle.isOn )
        {
            anchorObj.SetActive( !SingletonMonoBehaviour<SettingManager>.Instance.vsyncToggle.isOn );
        }
        currentValueText.text = GetFpsLimitText( (int)SingletonMonoBehaviour<SettingManager>.Instance.fpsLimitSlider.value );
    }

    private string GetFpsLimitText( int sliderNum )
    {
        switch( sliderNum )
        {
            case 0: return "30 FPS";
            case 1: return "60 FPS";
            case 2: return "120 FPS";
            case 3: return "144 FPS";
            case 4: return "240 FPS";
            // Step 5 and every out-of-range step both show the localized unlimited text.
            case 5: default: return SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("setting.fps_unlimited");
            
        }
    }
}
