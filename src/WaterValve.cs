/*
 * Toggles a faucet: each interaction flips the water stream, shows or hides its object, plays the
 * open or close sound and swaps the prompt. While the water runs, it counts water-use time every
 * frame, keeps the looping sound playing and fills a ToolKama held by the linked ToolHolder.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class WaterValve : InteractableBase
{
    [Header("Status")]
    [SerializeField] bool isWaterStreamOn = false;

    [Header("Settings")]
    [SerializeField] ToolData kamaToolData;

    [SerializeField] ToolHolder toolHolder;
    [SerializeField] GameObject waterStreamObj;

    [SerializeField] AudioClip openValveSound;
    [SerializeField] AudioClip closeValveSound;

    [SerializeField] AudioSource audioSource;

    private ItemStatus itemStatus;

    private const float ADD_WATER_MLP = 0.5f;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    private void Update()
    {
        if (isWaterStreamOn)
        {
            SingletonMonoBehaviour<ActiveGameManager>.Instance.AddWaterUseTime();
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }

            // Only a held tool whose ToolData is the same asset as kamaToolData is filled, at 0.5
            // per second: two seconds of flow add 1.0.
            if (toolHolder.holdingToolItem?.ToolData == kamaToolData)
            {
                toolHolder.holdingToolItem!.GetComponent<ToolKama>().AddWater(ADD_WATER_MLP * Time.deltaTime);
            }
        }
        else
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
        }
    }

    #region インタラクト

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (!isWaterStreamOn)
        {
            isWaterStreamOn = true;
            waterStreamObj.SetActive(true);

            audioSource.PlayOneShot(openValveSound);
        }
        else
        {
            isWaterStreamOn = false;
            waterStreamObj.SetActive(false);

            audioSource.PlayOneShot(closeValveSound);
        }

        // The prompt names the opposite action, so an open valve offers closing.
        itemStatus.InteractKey = isWaterStreamOn ? "guide.close_faucet" : "guide.open_faucet";
    }

    #endregion
}
