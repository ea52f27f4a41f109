/*
 * Runs a fuel-burning grill that can be lit, fed with charcoal from a held tool, and saved. While
 * lit, Update drains fuel per second and puts the fire out at zero. It also writes fuel and on/off
 * text into ItemStatus every frame. Pointing and interacting choose between adding charcoal and
 * igniting, depending on whether the configured fuel tool is held. UpdateVisuals drives emission
 * through a property block, and the savable component's get/apply events carry fuel and fire state
 * across saves.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class GrillController : InteractableBase, ICookingController
{
#region Private Variables

    [SerializeField] private ObscuredBool isFireActive = false;

    [Header("Status")]
    [SerializeField] private ObscuredFloat currentFuelAmount;

    /// <summary>
    /// Fuel is kept within zero and this cap. A full 1000 at a consumption rate of 1 lasts 1000
    /// seconds.
    /// </summary>
    [SerializeField] private ObscuredFloat maxFuelAmount = 1000f;

    [SerializeField] private ObscuredFloat fualAmountToAddOnce = 100f;
    [SerializeField] private ObscuredFloat fuelConsumptionRate = 1f;
    [Header("Fuel Settings")]
    [SerializeField] private ToolData fuelToolData;
    [SerializeField] private AudioClip igniteFireSound;
    [SerializeField] private AudioClip[] addCharcoalSounds;

    [Header("Visuals")]
    [SerializeField] private MeshRenderer emissionMeshRenderer;
    private static readonly int EmissionColorShaderID = Shader.PropertyToID("_EmissionColor");
    private MaterialPropertyBlock matPropBlock;

    private ItemStatus itemStatus;

    private SavableObject savableObject;
#endregion

#region Interface Members

    /// <summary>
    /// Raised only on a real change of state, because IgniteFire and ExtinguishFire both return
    /// early when the fire is already in the requested state.
    /// </summary>
    public event System.Action<bool> OnPowerStateChanged;
    public bool IsActive => isFireActive;

    public bool HasFuel => currentFuelAmount > 0;

    public float RemainingAmountToMax => maxFuelAmount - currentFuelAmount;
    /// <summary>
    /// This caps a single refill at the space left. With 950 of 1000 it gives min(100, 50) = 50.
    /// </summary>
    public float AmountToAddOnce => Mathf.Min(fualAmountToAddOnce, RemainingAmountToMax);
#endregion

#region Unity Lifecycle

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        savableObject = GetComponent<SavableObject>();

        // The block has to exist before UpdateVisuals runs, since that method fills it from the
        // renderer.
        matPropBlock = new MaterialPropertyBlock();
        if (emissionMeshRenderer == null)
            return;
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

    private void Start()
    {
        UpdateVisuals();
    }

    private void Update()
    {
        if (isFireActive && HasFuel)
        {
            currentFuelAmount -= fuelConsumptionRate * Time.deltaTime;

            // The last frame can overshoot below zero, so the value is clamped back to zero before
            // the fire goes out.
            if (currentFuelAmount <= 0)
            {
                currentFuelAmount = 0;
                ExtinguishFire();
            }
        }

        // "N0" rounds to a whole number with group separators, so 12.7 shows as 13.
        itemStatus.Param1 = currentFuelAmount.ToString("N0");
        itemStatus.Param2 = isFireActive ? "ON" : "OFF";
    }

#endregion

#region Public Methods

    public void IgniteFire()
    {
        if (isFireActive)
            return;

        if (!HasFuel)
        {
            var resManager = SingletonMonoBehaviour<ResourceManager>.Instance;
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
                resManager.localizeData.GetLocalizedText("msg.no_fuel"), true);
            return;
        }

        isFireActive = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(igniteFireSound);
        UpdateVisuals();
        OnPowerStateChanged?.Invoke(isFireActive);
    }

    public void ExtinguishFire()
    {
        if (!isFireActive)
            return;

        isFireActive = false;
        UpdateVisuals();
        OnPowerStateChanged?.Invoke(isFireActive);
    }

    public void AddFuel(ObscuredFloat amount)
    {
        // Clamping means a negative amount can never take fuel below zero. This method does not
        // refresh the emission renderer, and Interact calls UpdateVisuals itself afterward.
        currentFuelAmount = Mathf.Clamp(currentFuelAmount + amount, 0, maxFuelAmount);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(
            addCharcoalSounds[Random.Range(0, addCharcoalSounds.Length)]);
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        itemStatus.InteractKey = string.Empty;
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        // Holding the configured fuel tool always offers only the charcoal prompt, even while lit,
        // and the ignite prompt is skipped.
        if (grabbedItem != null && grabbedItem.TryGetComponent<ToolItemBase>(out var toolItem) &&
            toolItem.ToolData == fuelToolData)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.add_charcoal";
            return;
        }

        if (!isFireActive)
        {
            itemStatus.InteractKey = "guide.ignite_fire";
            itemStatus.InteractKeyIfItemGrabbed = "guide.ignite_fire";
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem != null && grabbedItem.TryGetComponent<ToolItemBase>(out var toolItem) &&
            toolItem.ToolData == fuelToolData)
        {
            // A full grill rejects charcoal before anything is taken from the box, so the box is
            // only drained when fuel can go in.
            if (currentFuelAmount >= maxFuelAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_add_more"),
                    true);
                return;
            }

            var charcoalBox = toolItem.GetComponent<CharcoalBox>();
            // The box supplies whichever is smaller, its stock or the room left. A box holding 30
            // with 50 of room gives 30.
            var amountToAdd = Mathf.Min(charcoalBox.amount, AmountToAddOnce);

            charcoalBox.AddAmount(-amountToAdd);
            AddFuel(amountToAdd);
            UpdateVisuals();
            return;
        }

        if (!isFireActive)
            IgniteFire();
    }

    private void UpdateVisuals()
    {
        if (emissionMeshRenderer == null)
            return;
        // Reading the current block first keeps any other per-renderer properties already set on
        // it.
        emissionMeshRenderer.GetPropertyBlock(matPropBlock);

        Color emissionColor = isFireActive ? Color.white : Color.black;
        matPropBlock.SetColor(EmissionColorShaderID, emissionColor);

        emissionMeshRenderer.SetPropertyBlock(matPropBlock);

        // The glowing mesh is hidden once fuel reaches zero, whether lit or not.
        emissionMeshRenderer.enabled = HasFuel;
    }

    private void ApplyState()
    {
        currentFuelAmount = savableObject.Amount;
        // A fire saved with under one unit of fuel loads as out.
        isFireActive = savableObject.IsOpen && HasFuel;
        UpdateVisuals();
    }

    private void SetStateToSavable()
    {
        // Flooring keeps just the whole units, so 12.7 saves as 12.
        savableObject.Amount = Mathf.FloorToInt(currentFuelAmount);
        savableObject.IsOpen = isFireActive;
    }

    [ContextMenu("AddFuelTest")]
    private void AddFuelTest()
    {
        AddFuel(10f);
    }
#endregion
}
