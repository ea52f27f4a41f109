/*
 * Handles the player using a held item on the rice pot. When the pot is pointed at, OnPointed
 * picks a localized guide key for ItemStatus from the held item's type and the pot's state, and
 * Interact performs the matching transfer through the ToolKama reference. A measuring cup either
 * pours raw rice in or scoops a full cup back out, a rice bag pours raw rice in, and either paddle
 * takes cooked rice out. Refused actions show a centered localized message instead. Each
 * successful transfer ends by calling OnPointed again so the prompt matches the new amounts.
 */
using UnityEngine;

public class KamaControl : InteractableBase
{
    [Header("Settings")]
    [SerializeField] private ToolKama toolKama;
    
    /// <summary>
    /// Cap on the raw rice poured from a rice bag in one interaction.
    /// </summary>
    private const int RICE_AMOUNT_TO_ADD_ONCE = 1500;
    private ItemStatus itemStatus;

    /// <summary>
    /// Bag pour size is the smaller of the per-use cap and the pot's free room: with 800 free it is
    /// 800, and with 3000 free it is 1500.
    /// </summary>
    public int AmountToAddOnce => Mathf.Min(RICE_AMOUNT_TO_ADD_ONCE, toolKama.RemainingAmountToMax);
    
    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        // Cleared first, so any held item or state not matched below leaves no prompt shown.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (grabbedItem == null) return;

        if (grabbedItem.TryGetComponent<ToolMasu>(out var toolMasu))
        {
            if (toolMasu.riceAmount > 0)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
                return;
            }
            
            // An empty cup can scoop only when the pot holds at least one full cup of raw rice,
            // which mirrors the check in Interact.
            if (toolKama.rawRiceAmount >= toolMasu.MaxAmount)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.scoop";
                return;
            }
        }
        else if (grabbedItem.TryGetComponent<RiceBag>(out var riceBag))
        {
            if (riceBag.CurrentAmount > 0)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in_from_rice_bag";
                return;
            }
        }
        else if (grabbedItem.TryGetComponent<ToolRicePaddle>(out var ricePaddle))
        {
            // A small paddle that already carries a rice ball gets no prompt.
            if (toolKama.cookedRiceAmount > 0 && !ricePaddle.isRiceBallActive)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.scoop";
                return;
            }
        }
        else if (grabbedItem.TryGetComponent<RicePaddleLarge>(out var ricePaddleLarge))
        {
            if (toolKama.cookedRiceAmount > 0 && !ricePaddleLarge.IsFull)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.scoop";
                return;
            }
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        
        if (grabbedItem == null) return;

        if (grabbedItem.TryGetComponent<ToolMasu>(out var toolMasu))
        {
            if (toolMasu.riceAmount > 0)
            {
                if (toolKama.IsRawRiceMax)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                    return;
                }
                
                // Only what fits goes in; the rest stays in the cup.
                int poured = Mathf.Min(toolMasu.riceAmount, toolKama.RemainingAmountToMax);
                toolKama.AddRawRice(poured);
                toolMasu.riceAmount -= poured;
                // A cup emptied by the pour is reset. A partial pour, such as 300 into 200 of free
                // room, leaves 100 in the cup and skips the reset.
                if (!toolMasu.HasRice) toolMasu.ResetState();
                OnPointed(grabbedItem);
                return;
            }

            // Scooping needs a full cup's worth in the pot; otherwise nothing happens and no
            // message is shown.
            if (toolKama.rawRiceAmount < toolMasu.MaxAmount) return;

            // Raw rice cannot be scooped back out once there is water in the pot.
            if (!toolKama.IsWaterEmpty)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_back_in_water"));
                return;
            }
            
            // Given the check above, this is always MaxAmount: with 500 raw rice and a 180 cup,
            // the cup is filled and 180 leaves the pot.
            var amount =  Mathf.Min(toolKama.rawRiceAmount, toolMasu.MaxAmount);
            toolMasu.FillRice();
            toolKama.AddRawRice(-amount);
            OnPointed(grabbedItem);
            return;
        }

        if (grabbedItem.TryGetComponent<RiceBag>(out var riceBag))
        {
            if (riceBag.CurrentAmount <= 0)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.empty_rice_bag"));
                return;
            }

            if (riceBag.CurrentAmount > 0)
            {
                // A bag cannot add raw rice while cooked rice is still in the pot.
                if (toolKama.cookedRiceAmount > 0)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.already_rice_in_pot"));
                    return;
                }

                if (toolKama.IsRawRiceMax)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                    return;
                }
                
                // Limited by both the bag's remaining rice and AmountToAddOnce, so a bag with 600
                // left and 800 of free room pours 600.
                var amount = Mathf.Min(riceBag.CurrentAmount, AmountToAddOnce);
                toolKama.AddRawRice(amount);
                riceBag.AddAmount(-amount);
                OnPointed(grabbedItem);
            }
        }

        if (grabbedItem.TryGetComponent<ToolRicePaddle>(out var ricePaddle))
        {
            if (toolKama.cookedRiceAmount <= 0)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.kama_no_cooked_rice"));
                return;
            }

            if (ricePaddle.isRiceBallActive) return;
            
            // Each scoop with the small paddle removes exactly one COOKED_RICE_UNIT from the pot.
            ricePaddle.ActivateRice();
            toolKama.UseCookedRice(GameDefines.COOKED_RICE_UNIT);
            OnPointed(grabbedItem);
        }

        if (grabbedItem.TryGetComponent<RicePaddleLarge>(out var ricePaddleLarge))
        {
            if (toolKama.cookedRiceAmount <= 0)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.kama_no_cooked_rice"));
                return;
            }

            if (ricePaddleLarge.IsFull) return;
            
            // Counts whole units: cooked rice worth 3.5 units with room for 5 moves 3 units, and
            // the pot loses 3 units' worth. Any fraction below one unit stays in the pot.
            var amount = Mathf.Min(toolKama.cookedRiceAmount / GameDefines.COOKED_RICE_UNIT, ricePaddleLarge.RemainingAmountToMax);
            ricePaddleLarge.AddRice(amount);
            toolKama.UseCookedRice(amount * GameDefines.COOKED_RICE_UNIT);
            OnPointed(grabbedItem);
        }
    }
}
