/*
 * Models a fryer with a power switch, an oil-filled state, a drain lever and oil dirtiness.
 * Interact either pours new oil from the configured can into an empty fryer or toggles the power.
 * SubInteract opens the drain lever into a used-oil can placed in the holder. Update eases the oil
 * surface and the lever toward their targets, toggles a collider at the empty and full levels, and
 * closes the lever once the surface has settled empty. Power changes raise OnPowerStateChanged for
 * fry areas, and dirtiness, kept within 0 to 1, is saved as an integer percentage.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class FryerController : InteractableBase, ICookingController
{
    [Header("Status")]
    [SerializeField]
    private ObscuredBool isPowerOn = false;
    /// <summary>
    /// oilFilled is the target state. The visible oil surface catches up to it gradually in
    /// UpdateOilSurface.
    /// </summary>
    [SerializeField]
    private ObscuredBool oilFilled = true;
    [SerializeField]
    private bool isDrainLeverOpen = false;
    [SerializeField]
    private ObscuredFloat oilDirtyness = 0.0f;

    [Header("Visuals")]
    [SerializeField]
    private Transform oilSurfaceTransform;
    [SerializeField]
    private Vector3 emptyOilSurfacePosition;
    [SerializeField]
    private Vector3 fullOilSurfacePosition;
    [SerializeField]
    private Color newOilColor;
    [SerializeField]
    private Color dirtyOilColor;
    [SerializeField]
    private MeshRenderer oilSurfaceMeshRenderer;
    [SerializeField]
    [ColorUsage(true, true)]
    private Color heaterOnColor;
    [SerializeField]
    private MeshRenderer heaterMeshRenderer;

    [Header("Oil Exchange")]
    [SerializeField]
    private ToolData fryingOilCanToolData;
    [SerializeField]
    private ToolData usedOilCanToolData;
    [SerializeField]
    private Transform drainLeverTransform;
    [SerializeField]
    private Vector3 leverOpenAngle;
    [SerializeField]
    private Vector3 leverClosedAngle;
    [SerializeField]
    private ToolHolder usedOilToolHolder;
    [SerializeField]
    private Collider enableColliderIfOilEmpty;

    [SerializeField]
    private AudioClip addOilSound;
    [SerializeField]
    private AudioClip removeOilSound;
    [SerializeField]
    private AudioClip drainLeverOpenSound;
    [SerializeField]
    private AudioClip drainLeverCloseSound;
    [SerializeField]
    private AudioClip heaterOnSound;
    [SerializeField]
    private AudioClip heaterOffSound;

    private MaterialPropertyBlock oilSurfaceMatPropBlock;
    private MaterialPropertyBlock heaterMatPropBlock;

    private ItemStatus itemStatus;
    private SavableObject savableObject;

    private static readonly int OilColorShaderID = Shader.PropertyToID("Color_36218622185947c6a5ae36366d8e21d8");
    private static readonly int EmissionColorShaderID = Shader.PropertyToID("_EmissionColor");

    /// <summary>
    /// Each frying item adds its deltaTime times this value on every frame. At 0.002, one item
    /// makes clean oil fully dirty after 500 seconds of frying, and two items take 250 seconds.
    /// </summary>
    private static readonly float OilDirtynessMlp = 0.002f;

    public event Action<bool> OnPowerStateChanged;
    public ObscuredFloat OilDirtyness => oilDirtyness;
    public bool IsActive => isPowerOn;
    private bool IsOilSurfaceFullPosition
    {
        get
        {
            // The 0.02 tolerance is needed because the Lerp in UpdateOilSurface only approaches
            // its target and never lands on it exactly.
            if (oilSurfaceTransform.localPosition.y >= fullOilSurfacePosition.y - 0.02f)
            {
                return true;
            }
            return false;
        }
    }
    private bool IsOilSurfaceEmptyPosition
    {
        get
        {
            if (oilSurfaceTransform.localPosition.y <= emptyOilSurfacePosition.y + 0.02f)
            {
                return true;
            }
            return false;
        }
    }

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        savableObject = GetComponent<SavableObject>();
        oilSurfaceMatPropBlock = new MaterialPropertyBlock();
        heaterMatPropBlock = new MaterialPropertyBlock();

        // Snaps the lever and the surface to their end states so nothing animates on load.
        drainLeverTransform.localRotation = Quaternion.Euler(leverClosedAngle);
        oilSurfaceTransform.localPosition = oilFilled ? fullOilSurfacePosition : emptyOilSurfacePosition;
        UpdateVisuals();
    }

    private void OnEnable()
    {
        if (savableObject != null)
        {
            savableObject.OnGetState += SetStateToSavable;
            savableObject.OnApplyState += ApplyState;
        }
    }

    private void OnDisable()
    {
        if (savableObject != null)
        {
            savableObject.OnGetState -= SetStateToSavable;
            savableObject.OnApplyState -= ApplyState;
        }
    }

    private void Update()
    {
        UpdateOilSurface();
        UpdateLeverAngle();

        if (isPowerOn)
        {
            // Electric use is counted on every frame while the power is on.
            ActiveGameManager.Instance.AddElectricUseTime();
        }
    }

    private void UpdateOilSurface()
    {
        if (oilSurfaceTransform != null)
        {
            Vector3 targetPosition = oilFilled ? fullOilSurfacePosition : emptyOilSurfacePosition;
            // The factor deltaTime × 1 closes about that fraction of the remaining gap each frame,
            // roughly 1.7% per frame at 60 fps, so the surface slows as it nears the target.
            oilSurfaceTransform.localPosition = Vector3.Lerp(oilSurfaceTransform.localPosition, targetPosition, Time.deltaTime * 1.0f);
        }

        if (oilSurfaceMeshRenderer != null)
        {
            oilSurfaceMeshRenderer.GetPropertyBlock(oilSurfaceMatPropBlock);
            // Dirtiness is the blend factor: 0 gives the new oil colour and 1 gives the dirty
            // colour.
            Color targetColor = Color.Lerp(newOilColor, dirtyOilColor, oilDirtyness);
            oilSurfaceMatPropBlock.SetColor(OilColorShaderID, targetColor);
            oilSurfaceMeshRenderer.SetPropertyBlock(oilSurfaceMatPropBlock);
        }

        // The collider is enabled while the fryer is empty and disabled while it is full. It
        // switches only when the surface comes within 0.02 of either end.
        if (enableColliderIfOilEmpty.enabled)
        {
            if (IsOilSurfaceFullPosition)
            {
                enableColliderIfOilEmpty.enabled = false;
            }
        }
        else
        {
            if (IsOilSurfaceEmptyPosition)
            {
                enableColliderIfOilEmpty.enabled = true;
            }
        }
    }

    private void UpdateLeverAngle()
    {
        if (drainLeverTransform != null)
        {
            Vector3 targetEulerAngles = isDrainLeverOpen ? leverOpenAngle : leverClosedAngle;
            drainLeverTransform.localRotation = Quaternion.Lerp(drainLeverTransform.localRotation, Quaternion.Euler(targetEulerAngles), Time.deltaTime * 10.0f);
        }

        // The lever closes itself once the surface has drained visibly, which also lets the used
        // can in the holder be grabbed again.
        if (isDrainLeverOpen && IsOilSurfaceEmptyPosition)
        {
            DrainLeverClose();
        }
    }

    private void UpdateVisuals()
    {
        if (heaterMeshRenderer != null)
        {
            heaterMeshRenderer.GetPropertyBlock(heaterMatPropBlock);
            heaterMatPropBlock.SetColor(EmissionColorShaderID, isPowerOn ? heaterOnColor : Color.black);
            heaterMeshRenderer.SetPropertyBlock(heaterMatPropBlock);
        }
    }

    private void UpdateOilDirtynessVisual()
    {
        if (oilSurfaceMeshRenderer != null)
        {
            oilSurfaceMeshRenderer.GetPropertyBlock(oilSurfaceMatPropBlock);
            Color targetColor = Color.Lerp(newOilColor, dirtyOilColor, oilDirtyness);
            oilSurfaceMatPropBlock.SetColor(OilColorShaderID, targetColor);
            oilSurfaceMeshRenderer.SetPropertyBlock(oilSurfaceMatPropBlock);
        }
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // Clears the keys first so that text from an earlier state does not remain.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        itemStatus.SubInteractKey = string.Empty;

        if (isPowerOn)
        {
            itemStatus.InteractKey = "guide.turn_off";
            itemStatus.InteractKeyIfItemGrabbed = "guide.turn_off";
        }
        else
        {
            itemStatus.InteractKey = "guide.turn_on";
            itemStatus.InteractKeyIfItemGrabbed = "guide.turn_on";
        }

        if (!isDrainLeverOpen)
        {
            itemStatus.SubInteractKey = "guide.drain_lever_open";
        }

        if (grabbedItem == null)
        {
            return;
        }

        // The add-oil hint appears only when the oil is empty, the surface has settled, and the
        // player is holding the configured frying-oil can.
        if (IsOilSurfaceEmptyPosition && !oilFilled && grabbedItem.TryGetComponent(out ToolItemBase toolItem) && toolItem.ToolData == fryingOilCanToolData)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.add_oil";
        }
    }

    public override void OnPointing(GrabbableItem playerGrabbedItem)
    {
        base.OnPointing(playerGrabbedItem);

        // Shows dirtiness as a whole percentage, for example 0.25 as 25%.
        itemStatus.Param1 = oilDirtyness.ToString("P0");
        itemStatus.Param2 = isPowerOn ? "ON" : "OFF";
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);

        // Only the configured oil can takes this path. Any other item, or an oil can used while
        // the surface is still draining, falls through to the power toggle.
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out ToolItemBase toolItem))
        {
            if (toolItem.ToolData == fryingOilCanToolData)
            {
                if (oilFilled)
                {
                    DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.oil_already_full"), true);
                    return;
                }

                if (IsOilSurfaceEmptyPosition)
                {
                    AddNewOil();
                    toolItem.GetComponent<FryingOilCan>()?.SwitchToUsedOilCan();
                    // Refreshes the hint keys so they show the new filled state.
                    OnPointed(playerGrabbedItem);
                    return;
                }
            }
        }

        if (isPowerOn)
        {
            TurnOff();
        }
        else
        {
            // The fryer cannot be turned on without oil, but it can always be turned off.
            if (!oilFilled)
            {
                DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.oil_empty"), true);
                return;
            }

            TurnOn();
        }

        OnPointed(playerGrabbedItem);
    }

    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem);

        // Draining needs a used-oil can of the configured type in the holder, and that can must
        // not already be full.
        if (!usedOilToolHolder.IsHoldingItem
            || usedOilToolHolder.holdingToolItem.ToolData != usedOilCanToolData)
        {
            DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.not_place_used_oil_can"), true);
            return;
        }

        if (usedOilToolHolder.holdingToolItem.GetComponent<UsedOilCan>().isFull)
        {
            DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.used_oil_can_full"), true);
            return;
        }

        // A drain already in progress is ignored without a message.
        if (isDrainLeverOpen)
        {
            return;
        }

        if (IsOilSurfaceEmptyPosition)
        {
            DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.oil_already_empty"), true);
            return;
        }

        DrainLeverOpen();
        OnPointed(grabbedItem);
    }

    private void DrainLeverOpen()
    {
        isDrainLeverOpen = true;
        // The oil is marked empty and its dirtiness reset at once, while the surface animates down
        // afterward. The fryer also powers off, the holder's can is locked until the lever closes,
        // and that can is marked full.
        oilFilled = false;
        oilDirtyness = 0.0f;
        TurnOff();
        usedOilToolHolder.DisableGrab();
        usedOilToolHolder.holdingToolItem?.GetComponent<UsedOilCan>()?.SetIsFull(true);
        SoundManager.Instance.PlayOneShot(drainLeverOpenSound);
        SoundManager.Instance.PlayOneShot(removeOilSound);
    }

    private void DrainLeverClose(bool playSound = true)
    {
        isDrainLeverOpen = false;
        usedOilToolHolder.EnableGrab();
        if (playSound)
        {
            SoundManager.Instance.PlayOneShot(drainLeverCloseSound);
        }
    }

    private void AddNewOil()
    {
        // Closes the lever silently in case it is still open.
        DrainLeverClose(false);
        oilFilled = true;
        oilDirtyness = 0.0f;
        SoundManager.Instance.PlayOneShot(addOilSound);
        UpdateOilDirtynessVisual();
    }

    public void AddOilDirty(ObscuredFloat value)
    {
        // Negative amounts are ignored, so frying only ever raises dirtiness. It is reset only by
        // draining or by adding new oil.
        if (value < 0.0f)
        {
            return;
        }

        oilDirtyness = Mathf.Clamp01(oilDirtyness + (value * OilDirtynessMlp));
        UpdateOilDirtynessVisual();
    }

    public void TurnOn()
    {
        if (isPowerOn)
        {
            return;
        }

        isPowerOn = true;
        SoundManager.Instance.PlayOneShot(heaterOnSound);
        UpdateVisuals();
        // The event fires after the state and visuals are updated, so handlers reading IsActive
        // see the new value.
        OnPowerStateChanged?.Invoke(true);
    }

    public void TurnOff()
    {
        if (!isPowerOn)
        {
            return;
        }

        isPowerOn = false;
        SoundManager.Instance.PlayOneShot(heaterOffSound);
        UpdateVisuals();
        OnPowerStateChanged?.Invoke(false);
    }

    private void ApplyState()
    {
        // Amount stores dirtiness as an integer percentage, so 37 becomes 0.37. IsOpen stores
        // oilFilled.
        oilDirtyness = savableObject.Amount * 0.01f;
        oilFilled = savableObject.IsOpen;
        UpdateOilDirtynessVisual();
    }

    private void SetStateToSavable()
    {
        // The cast truncates, so 0.379 is saved as 37 and up to one percent is lost on each save.
        savableObject.Amount = (int)(oilDirtyness * 100.0f);
        savableObject.IsOpen = oilFilled;
    }
}
