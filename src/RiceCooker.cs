/*
 * Cooks rice in the ToolKama held by toolHolder over a fixed 20 seconds of frame time while the
 * lid stays closed. Interact only starts or cancels cooking after checking lid, pot, cooked state,
 * raw rice and water, in that order, each failure showing its own message. Update advances the
 * timer, counts electric use every cooking frame, calls CookComplete at the limit, stops when the
 * lid opens, and writes a progress or warm status into ItemStatus.Param1. Start and finish sounds
 * come from a change detector on isCooking, so every way cooking stops, including cancel and lid
 * opening, plays the completion clips.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// Uses ToolHolder to hold a Kama.
// After cooking: calls CookComplete on the Kama.
// Opening the lid stops cooking.

public class RiceCooker : InteractableBase
{
    [Header("Settings")]
    [SerializeField] private RiceCookerLid lidInteractable;
    [SerializeField] private ToolHolder toolHolder;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioSource beepAudioSource;
    [SerializeField] private AudioClip cookStartSound;
    [SerializeField] private AudioClip cookCompleteSound;
    [SerializeField] private AudioClip cookStartBeepSound;
    [SerializeField] private AudioClip cookCompleteBeepSound;

    [Header("Status")]
    public ObscuredBool isCooking = false;
    [SerializeField] private ObscuredFloat cookTime = 0f;

    [Header("Led Settings")]
    [SerializeField] private MeshRenderer[] ledMeshRenderers;
    [SerializeField, ColorUsage(true, true)] private Color ledOnColor = new Color(0f, 2f, 4f);
    [SerializeField, ColorUsage(true, true)] private Color ledOffColor = Color.black;

    private bool preIsCooking;

    public bool IsHoldingKama => toolHolder?.holdingToolItem != null;
    private const float COOK_TIME = 20f;

    /// <summary>
    /// Progress as a 0 to 1 fraction: 5 seconds of cookTime gives 0.25, shown as 25 in the status
    /// text; values past 20 clamp to 1.
    /// </summary>
    public float CookRate => Mathf.Clamp01((float)cookTime / COOK_TIME);

    void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
        preIsCooking = isCooking;
    }

    void Update()
    {
        // Comparing with the previous frame's value catches changes made anywhere, by Interact,
        // completion or the lid, and plays the matching clip pair once per change.
        if (preIsCooking != (bool)isCooking)
        {
            preIsCooking = isCooking;
            if (isCooking)
            {
                audioSource.PlayOneShot(cookStartSound);
                beepAudioSource.PlayOneShot(cookStartBeepSound);
            }
            else
            {
                audioSource.PlayOneShot(cookCompleteSound);
                beepAudioSource.PlayOneShot(cookCompleteBeepSound);
            }
        }

        if (isCooking)
        {
            SingletonMonoBehaviour<ActiveGameManager>.Instance.AddElectricUseTime();
            cookTime += Time.deltaTime;
            if (cookTime >= COOK_TIME)
            {
                isCooking = false;
                cookTime = 0f;
                // Completion is checked before the lid; if both happen in the same frame the pot
                // is still completed.
                toolHolder.holdingToolItem.GetComponent<ToolKama>().CookComplete();
            }
            if (lidInteractable.isOpen)
            {
                isCooking = false;
                cookTime = 0f;
            }

            // Still runs in the frame cooking stopped, so that frame shows the cooking text with
            // CookRate 0 before the next frame switches to the warm or empty status.
            itemStatus.Param1 = string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("rice_cooker.status.cooking")
                , (CookRate * 100f).ToString("N0"));
        }
        else
        {
            // Warm status needs a closed lid and a cooked pot; with no pot the ?. yields null,
            // which is not equal to true.
            if (!lidInteractable.isOpen
                        && toolHolder.holdingToolItem?.GetComponent<ToolKama>().isCooked == true)
            {
                itemStatus.Param1 = SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("rice_cooker.status.warm");
            }
            else
            {
                itemStatus.Param1 = "";
            }
        }

        UpdateLedColor();
    }

    void UpdateLedColor()
    {
        for (int i = 0; i < ledMeshRenderers.Length; i++)
        {
            if (isCooking)
            {
                // sharedMaterial changes the material asset itself, so every renderer using it
                // switches color together.
                ledMeshRenderers[i].sharedMaterial.SetColor("_EmissionColor", ledOnColor);
            }
            else
            {
                // Mirrors the warm condition in Update, so the LED stays lit while a cooked pot
                // keeps warm under a closed lid.
                if (!lidInteractable.isOpen
                                && toolHolder.holdingToolItem?.GetComponent<ToolKama>().isCooked == true)
                {
                    ledMeshRenderers[i].sharedMaterial.SetColor("_EmissionColor", ledOnColor);
                }
                else
                {
                    ledMeshRenderers[i].sharedMaterial.SetColor("_EmissionColor", ledOffColor);
                }
            }
        }
    }

    private ItemStatus itemStatus;
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        itemStatus.InteractKey = string.Empty;
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        if (IsHoldingKama)
        {
            // An uncooked pot that isn't cooking offers start; a cooking pot offers cancel; a
            // cooked pot gets no hint.
            if (!toolHolder.holdingToolItem.GetComponent<ToolKama>().isCooked && !isCooking)
            {
                itemStatus.InteractKey = "guide.rice_cook";
                itemStatus.InteractKeyIfItemGrabbed = "guide.rice_cook";
                return;
            }
            if (isCooking)
            {
                itemStatus.InteractKey = "guide.cancel_rice_cook";
                itemStatus.InteractKeyIfItemGrabbed = "guide.cancel_rice_cook";
            }
        }
    }
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        if (lidInteractable.isOpen)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.kama_not_close"), true);
            return;
        }
        if (!IsHoldingKama)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.no_kama"), true);
            return;
        }
        ToolKama kama = toolHolder.holdingToolItem.GetComponent<ToolKama>();
        if (kama.isCooked)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.kama_keep_warm"), true);
            return;
        }
        if (kama.rawRiceAmount <= 0)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.kama_no_rice"), true);
            return;
        }
        if (!kama.IsFillWater)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.kama_no_water"), true);
            return;
        }

        // The same action cancels a running cook. cookTime is not reset here, so a restarted cook
        // continues from where the cancelled one stopped.
        isCooking = !isCooking;
        if (isCooking)
        {
            GameEventCenter.TriggerInteracted("start_rice_cook");
        }
        OnPointed(grabbedItem);
    }
}
