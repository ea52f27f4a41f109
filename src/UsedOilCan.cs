/*
 * Keeps a used-oil can's full or empty flag. It shows that flag as localized status text when
 * pointed at and swaps the can's grab and release sounds to match. The flag is stored in the
 * savable component's IsOpen slot, and applying a save goes through SetIsFull so sounds and text
 * refresh as well.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class UsedOilCan : InteractableBase
{
    [Header("Status")]
    public ObscuredBool isFull = false;

    [Header("Settings")]
    [SerializeField] private AudioClip emptyGrabSound;

    [SerializeField] private AudioClip emptyReleaseSound;
    [SerializeField] private AudioClip fullGrabSound;
    [SerializeField] private AudioClip fullReleaseSound;

    private ItemStatus itemStatus;

    private SavableObject savableObject;
    private GrabbableItem grabbableItem;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        savableObject = GetComponent<SavableObject>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    /// <summary>
    /// The save hooks are attached only while enabled, so a disabled can neither writes nor
    /// receives its flag through them.
    /// </summary>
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

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        itemStatus.Param1 = isFull
            ? SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("tool.status.full")
            : SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("tool.status.empty");
    }

    public void SetIsFull(ObscuredBool value)
    {
        isFull = value;
        // Sounds follow the state here, for a change in play and a load through ApplyState alike.
        grabbableItem.grabSound = isFull ? fullGrabSound : emptyGrabSound;
        grabbableItem.releaseSound = isFull ? fullReleaseSound : emptyReleaseSound;
        // Calling OnPointed with no held item refreshes the status text right away, so it matches
        // the new flag.
        OnPointed(null);
    }

    private void SetStateToSavable()
    {
        // IsOpen is reused to hold the full flag, and ApplyState reads it back the same way.
        savableObject.IsOpen = isFull;
    }

    private void ApplyState()
    {
        SetIsFull(savableObject.IsOpen);
    }
}
