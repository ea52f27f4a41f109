/*
 * Switches a lamp's material and optional Light on or off from DayTimeManager's current game time.
 * Changes are applied only on frames where the on/off state flips.
 */
using UnityEngine;

public class LightChangeByTime : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private bool isLightOn;
    private bool preLightOn;

    [Header("Settings")]
    [SerializeField] private float lightOnTimeSec = 16f * 60f + 0f;

    [SerializeField] private MeshRenderer targetMeshRenderer;
    [SerializeField] private Material lightOffMat;
    [SerializeField] private Material lightOnMat;
    [SerializeField] private Light targetLight;

    private void Start()
    {
        // The lamp starts off, and preLightOn then matches. If game time is already past
        // lightOnTimeSec, the first Update sees the difference and switches the lamp on.
        LightOff();
        preLightOn = isLightOn;
    }

    private void Update()
    {
        if (!SingletonMonoBehaviour<DayTimeManager>.IsValid())
            return; // ← まだ無い時は照明状態を変えない

        // With the default threshold of 16*60 = 960, a game time of 959 keeps the lamp off, 960 or
        // more turns it on, and dropping back below 960 turns it off.
        isLightOn = SingletonMonoBehaviour<DayTimeManager>.Instance.currentGameTime >= lightOnTimeSec;

        if (isLightOn != preLightOn)
        {
            if (isLightOn)
                LightOn();
            else
                LightOff();

            // Recording the applied state means materials are assigned only on frames where the
            // state changes.
            preLightOn = isLightOn;
        }
    }

    private void LightOn()
    {
        isLightOn = true;

        targetMeshRenderer.sharedMaterial = lightOnMat;

        if (targetLight != null)
            targetLight.enabled = true;
    }

    private void LightOff()
    {
        isLightOn = false;

        targetMeshRenderer.sharedMaterial = lightOffMat;

        if (targetLight != null)
            targetLight.enabled = false;
    }
}
