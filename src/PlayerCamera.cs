/*
 * Drives a Cinemachine camera from the settings screen. The field of view follows the settings
 * slider after the first frame and again whenever settings close. Each frame, the input controller
 * at index 1 is switched off while any UI is shown or control is locked; otherwise its gain
 * follows sensitivity and vertical inversion.
 */
using System.Collections;
using UnityEngine;
using Unity.Cinemachine;

public class PlayerCamera : MonoBehaviour
{
    [SerializeField] CinemachineCamera cinemachineCam;
    [SerializeField] CinemachineInputAxisController axisController;

    private void OnEnable()
    {
        SingletonMonoBehaviour<SettingManager>.Instance.OnSettingClosed += HandleSettingClosed;
    }
    private void OnDisable()
    {
        if (SingletonMonoBehaviour<SettingManager>.Instance == null) return;
        SingletonMonoBehaviour<SettingManager>.Instance.OnSettingClosed -= HandleSettingClosed;
    }

    private IEnumerator Start()
    {
        yield return null;
        this.HandleSettingClosed();
    }

    private void Update()
    {
        if (GeneralGameManager.IsShowAnyUi() || GeneralGameManager.IsLockControl)
        {
            axisController.Controllers[1].Enabled = false;
            return;
        }

        if (!axisController.Controllers[1].Enabled)
        {
            axisController.Controllers[1].Enabled = true;
        }
        // For example, sensitivity 2 with invert on gives a gain of -2.
        axisController.Controllers[1].Input.Gain = SingletonMonoBehaviour<SettingManager>.Instance.SensitivityValue * (SingletonMonoBehaviour<SettingManager>.Instance.invertVerticalToggle.isOn ? -1f : 1f);
    }

    #region 設定画面と連動

    private void HandleSettingClosed()
    {
        cinemachineCam.Lens.FieldOfView = SingletonMonoBehaviour<SettingManager>.Instance.fovSlider.value;
    }

    #endregion
}
