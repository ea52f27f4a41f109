/*
 * Represents a paddle that carries at most one rice ball, kept as a flag plus a visible ball
 * object. ActivateRice sets both and plays a sound, and ResetState clears both.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ToolRicePaddle : ToolItemBase
{
    [Header("Status")]
    public ObscuredBool isRiceBallActive;
    
    [Header("Settings")]
    [SerializeField] private GameObject riceBallObj;
    [SerializeField] private AudioClip riceBallActivateSound;
    
    private void Start()
    {
        riceBallObj.SetActive(false);
    }

    public void ActivateRice()
    {
        isRiceBallActive = true;
        riceBallObj.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(riceBallActivateSound);
    }

    public void ResetState()
    {
        isRiceBallActive = false;
        riceBallObj.SetActive(false);
    }
}
