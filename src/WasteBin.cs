/*
 * Lets the player throw away or empty the held item at a bin. OnPointed inspects the held item's
 * components and stores which prompt to show and whether the action needs a hold, in the bin's
 * ItemStatus and the inherited hasHoldInteract flag. Interact and InteractHold then act only on
 * that stored state. A tap destroys empty delivery boxes and tools whose data allows plain
 * wasting. A hold resets filled containers or destroys other tools that allow wasting, and both
 * actions refresh the prompt afterwards.
 */
using UnityEngine;

public class WasteBin : InteractableBase
{
    [SerializeField] AudioClip wasteSound;

    /// <summary>
    /// The bin's own ItemStatus. Its InteractKeyIfItemGrabbed doubles as the flag that a waste
    /// action is available, with empty meaning none.
    /// </summary>
    private ItemStatus itemStatus;

    private const string TRASH_KEY = "guide.trash";
    private const string TRASH_KEY_HOLD = "guide.trash_hold";

    private void Start()
    {
        itemStatus = this.GetComponent<ItemStatus>();
    }

    /// <summary>
    /// Checks run in a fixed order and each match returns, so an item with one of the specific
    /// components never reaches the ToolItemBase rule at the end; an item matching nothing keeps
    /// the empty key.
    /// </summary>
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // 捨てられないバグを防止するために、基本的にすべてのオブジェクトに対して前もっていったん外す
        itemStatus.InteractKeyIfItemGrabbed = "";

        // With empty hands nothing can be wasted, so the key stays cleared.
        if (grabbedItem == null) // 何も持っていない場合
        {
            hasHoldInteract = false;
            return;
        }

        // Oil cans get no prompt here, but Interact still answers them with a message.
        if (grabbedItem.TryGetComponent(out FryingOilCan fryingOilCan))
        {
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;

            hasHoldInteract = false;
            return;
        }

        if (grabbedItem.TryGetComponent(out UsedOilCan usedOilCan))
        {
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;

            hasHoldInteract = false;
            return;
        }

        // An empty bottle gets the tap prompt, and one with contents gets the hold prompt.
        if (grabbedItem.TryGetComponent(out SoySauceBottle soy))
        {
            if (soy.IsEmpty)
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY;
                hasHoldInteract = false;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
            }
            return;
        }

        // A drink case always gets the tap prompt.
        if (grabbedItem.TryGetComponent(out DrinkCase drinkCase))
        {
            itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY;
            hasHoldInteract = false;
            return;
        }

        // Only an empty box gets a prompt; a filled one gets none.
        if (grabbedItem.TryGetComponent(out DeliveryBox deliveryBox))
        {
            if (deliveryBox.isEmpty == true)
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY;
                hasHoldInteract = false;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = string.Empty;
                hasHoldInteract = false;
            }
            return;
        }

        // ToolMasu, ToolKama, both paddles and OnigiriMold get the hold prompt only while they
        // hold something, and InteractHold then resets them. When they are empty they get no
        // prompt.
        if (grabbedItem.TryGetComponent(out ToolMasu masu))
        {
            if (!masu.HasRice)
            {
                itemStatus.InteractKeyIfItemGrabbed = "";
                hasHoldInteract = false;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
            }
            return;
        }

        if (grabbedItem.TryGetComponent(out ToolKama kama))
        {
            if (kama.IsAllEmpty == true)
            {
                itemStatus.InteractKeyIfItemGrabbed = "";
                hasHoldInteract = false;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
            }
            return;
        }

        if (grabbedItem.TryGetComponent(out ToolRicePaddle ricePaddle))
        {
            if (ricePaddle.isRiceBallActive == false)
            {
                itemStatus.InteractKeyIfItemGrabbed = "";
                hasHoldInteract = false;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
            }
            return;
        }

        if (grabbedItem.TryGetComponent(out RicePaddleLarge ricePaddleLarge))
        {
            if (ricePaddleLarge.IsEmpty == true)
            {
                itemStatus.InteractKeyIfItemGrabbed = "";
                hasHoldInteract = false;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
            }
            return;
        }

        if (grabbedItem.TryGetComponent(out OnigiriMold onigiriMold))
        {
            if (onigiriMold.IsAnyOnigiriActive == true)
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = "";
                hasHoldInteract = false;
            }
            return;
        }

        // A tray always gets the hold prompt, and InteractHold calls ReplaceItemOnAmountZero on
        // it.
        if (grabbedItem.TryGetComponent(out MetalTrayWithIngredients metalTrayWithIngredients))
        {
            itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
            hasHoldInteract = true;
            return;
        }

        // For generic tools, cantWaste blocks wasting; otherwise isHoldToWaste picks hold or tap.
        // For example, true gives TRASH_KEY_HOLD, so Interact returns early and InteractHold
        // destroys the tool.
        if (grabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
        {
            if (toolItemBase.ToolData.cantWaste)
            {
                itemStatus.InteractKeyIfItemGrabbed = "";
                hasHoldInteract = false;
                return;
            }

            hasHoldInteract = toolItemBase.ToolData.isHoldToWaste;
            itemStatus.InteractKeyIfItemGrabbed = hasHoldInteract ? TRASH_KEY_HOLD : TRASH_KEY;
            return;
        }
    }

    /// <summary>
    /// Handles a tap, relying on OnPointed having already run for the same held item.
    /// </summary>
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null)
        {
            return;
        }

        // 調理用オイル缶
        if (grabbedItem.TryGetComponent(out FryingOilCan fryingOilCan))
        {
            // The oil-can messages come before the empty-key check because OnPointed gives oil
            // cans an empty key, and they would otherwise get no response.
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.used_oil_can_waste_to_outside"), true);
            return;
        }

        if (grabbedItem.TryGetComponent(out UsedOilCan usedOilCan))
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.used_oil_can_waste_to_outside"), true);
            return;
        }

        if (string.IsNullOrEmpty(itemStatus.InteractKeyIfItemGrabbed))
        {
            return;
        }

        // Hold actions are left to InteractHold, so a tap does nothing for them.
        if (hasHoldInteract)
        {
            return;
        }

        // A delivery box is destroyed only when empty, and a tool only when its data allows
        // wasting; either check can set the flag.
        var shouldDestroy = false;

        if (grabbedItem.TryGetComponent(out DeliveryBox deliveryBox))
        {
            if (deliveryBox.isEmpty == true)
            {
                shouldDestroy = true;
            }
        }

        if (grabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
        {
            if (!toolItemBase.ToolData.cantWaste)
            {
                shouldDestroy = true;
            }
        }

        if (shouldDestroy)
        {
            grabbedItem.Destroy();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            // Nothing is held after destruction, so the prompt is recomputed as for empty hands.
            OnPointed(null);
        }
    }

    /// <summary>
    /// Handles a hold. The empty-key and hasHoldInteract checks reuse the state OnPointed stored,
    /// so items without a hold prompt are ignored.
    /// </summary>
    public override void InteractHold(GrabbableItem grabbedItem)
    {
        base.InteractHold(grabbedItem);

        if (string.IsNullOrEmpty(itemStatus.InteractKeyIfItemGrabbed))
        {
            return;
        }

        if (grabbedItem == null)
        {
            return;
        }

        if (!hasHoldInteract)
        {
            return;
        }

        if (grabbedItem.TryGetComponent(out ToolMasu masu))
        {
            masu.ResetState();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            // Recomputes the prompt for the now-emptied item, so a ToolMasu without rice gets no
            // prompt and a second hold does nothing.
            OnPointed(grabbedItem);
            return;
        }

        if (grabbedItem.TryGetComponent(out ToolKama kama))
        {
            kama.ResetState();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            OnPointed(grabbedItem);
            return;
        }

        if (grabbedItem.TryGetComponent(out ToolRicePaddle ricePaddle))
        {
            ricePaddle.ResetState();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            OnPointed(grabbedItem);
            return;
        }

        if (grabbedItem.TryGetComponent(out RicePaddleLarge ricePaddleLarge))
        {
            ricePaddleLarge.ResetState();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            OnPointed(grabbedItem);
            return;
        }

        if (grabbedItem.TryGetComponent(out OnigiriMold onigiriMold))
        {
            onigiriMold.ResetState();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            OnPointed(grabbedItem);
            return;
        }

        if (grabbedItem.TryGetComponent(out MetalTrayWithIngredients metalTrayWithIngredients))
        {
            metalTrayWithIngredients.ReplaceItemOnAmountZero();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            OnPointed(grabbedItem);
            return;
        }


        // Any other item with a hold prompt is destroyed only if it is a ToolItemBase whose data
        // lacks cantWaste; otherwise the hold does nothing.
        var shouldDestroy = false;

        if (grabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
        {
            if (!toolItemBase.ToolData.cantWaste)
            {
                shouldDestroy = true;
            }
        }

        if (shouldDestroy)
        {
            grabbedItem.Destroy();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(wasteSound);
            OnPointed(null);
        }
    }
}
