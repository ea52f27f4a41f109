/*
 * Copies the music manager's volume into the slider on enable, and writes the slider value back
 * whenever OnValueChanged is invoked.
 */
using UnityEngine;
using UnityEngine.UI;
public class BgmVolumeSlider : MonoBehaviour
{
    [SerializeField] private Slider volumeSlider;
    private void OnEnable()
    {
        volumeSlider.value = SingletonMonoBehaviour<BgmManager>.Instance.GetVolume();
    }
    public void OnValueChanged()
    {
        SingletonMonoBehaviour<BgmManager>.Instance.SetVolume(volumeSlider.value);
    }
}
