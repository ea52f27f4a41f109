/*
 * Ingredient that is moved into the metal tray the player holds. An empty MetalTray is replaced by
 * a tray-with-ingredient prefab set to UnitAmount, which is then force-grabbed. A
 * MetalTrayWithIngredients for the same TrayReadyItemData gains UnitAmount if the total stays
 * within its MaxAmount. Stackable sources stay in place and report each transfer through
 * OnIntoMetalTray so their container can lower its count; other sources are destroyed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class IngredientPiece : InteractableBase
{
    [Header("Status")]
    [SerializeField] private ObscuredBool isReady = true;

    [Header("Settings")]
    [Tooltip("Stack可能なItemの場合はTrue Destroy判定用")]
    public ObscuredBool isStackable = false;

    /// <summary>
    /// Amount is the number of units in a pack; unitAmount is what one transfer moves.
    /// </summary>
    [SerializeField] private ObscuredInt amount = 1;
    [SerializeField] private ObscuredInt unitAmount = 1;
    [SerializeField] private string notReadyMsgKey;

    [SerializeField] private TrayReadyItemData trayReadyItemData;

    private ItemStatus itemStatus;

    public event System.Action<int> OnIntoMetalTray;

    public GameObject TrayWithItemPf => trayReadyItemData.itemWithTrayPf;
    public TrayReadyItemData ItemData => trayReadyItemData;
    public ObscuredInt Amount { get => amount; set => amount = value; }
    public ObscuredInt UnitAmount { get => unitAmount; set => unitAmount = value; }
    /// <summary>
    /// For a stackable source this is the container's remaining count times UnitAmount, for example
    /// 4 × 5 = 20; otherwise it is Amount × UnitAmount.
    /// </summary>
    public ObscuredInt TotalRemainingAmount
    {
       get
        {
            if (isStackable)
            {
                var stackable = GetComponent<IStackableItem>(); // StorageにあるItemが対象
                return stackable.CurrentAmount * UnitAmount;
            }
            else
            {
                return Amount * UnitAmount; // Packでの容量計算
            }
        }
    }
    public ObscuredBool IsReady { get => isReady; set => isReady = value; }
    public string NotReadyMsgKey { get => notReadyMsgKey; set => notReadyMsgKey = value; }


    protected void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);

        // Cleared first so an earlier "put in" prompt does not stay when nothing, or some other
        // item, is held.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (playerGrabbedItem == null)
            return;

        // The prompt is shown for either tray kind whatever the readiness or capacity; those
        // checks happen in Interact.
        if (playerGrabbedItem.TryGetComponent<MetalTray>(out var metalTray) ||
            playerGrabbedItem.TryGetComponent<MetalTrayWithIngredients>(out var withIngredientsMetalTray))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
        }
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);

        if (playerGrabbedItem == null)
            return;


        if (playerGrabbedItem.TryGetComponent<MetalTray>(out var metalTray))
        {
            if (isReady == false)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(notReadyMsgKey));
                return;
            }

            // The new tray is spawned at the held tray's pose, the held tray is destroyed, and the
            // new one is grabbed without applying the grab angle.
            var ingredientsTray = Instantiate(trayReadyItemData.itemWithTrayPf, metalTray.transform.position, metalTray.transform.rotation);
            playerGrabbedItem.Destroy();
            ingredientsTray.GetComponent<MetalTrayWithIngredients>().SetAmount(UnitAmount);
            ingredientsTray.GetComponent<GrabbableItem>()?.ForceGrabbing(false);

            // Stack可能なItemの場合は、順次トレイに移すためにDestroyしない
            if (isStackable)
            {
                // Stackable sources raise the event so a listener such as UmeboshiJar lowers its
                // own count.
                TriggerIntoMetalTray(UnitAmount);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(ingredientsTray.GetComponent<MetalTrayWithIngredients>().PutInSound);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>()?.grabSound);
                Destroy(gameObject);
            }
        }

        if (playerGrabbedItem.TryGetComponent<MetalTrayWithIngredients>(out var sameIngredientsTray))
        {
            // Only a tray holding this same ingredient data may receive it.
            if (sameIngredientsTray.ThisTrayItemData != trayReadyItemData)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.mismatch_ingredient"));
                return;
            }

            if (isReady == false)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(notReadyMsgKey));
                return;
            }

            // For example, with 8 in the tray, a unit of 3 and a max of 10, 11 > 10 and the
            // transfer is refused; a transfer that reaches the max exactly is allowed.
            if ((sameIngredientsTray.CurrentAmount + UnitAmount) > sameIngredientsTray.MaxAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                return;
            }

            sameIngredientsTray.AddAmount(UnitAmount);
            // Release of the held tray is blocked for 0.06 s after the ingredient is added.
            playerGrabbedItem.DisableRelease(0.06f);

            // Stack可能なItemの場合は、順次トレイに移すためにDestroyしない
            if (isStackable)
            {
                TriggerIntoMetalTray(UnitAmount);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(sameIngredientsTray.GetComponent<MetalTrayWithIngredients>().PutInSound);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>()?.grabSound);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Public, so other code can raise the same transfer event.
    /// </summary>
    public void TriggerIntoMetalTray(int amount)
    {
        OnIntoMetalTray?.Invoke(amount);
    }
}
