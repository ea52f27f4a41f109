/*
 * For whatever item the player points at the box with, this decides whether disposing of it is a
 * tap or a hold. It writes the matching prompt key into the ItemStatus on the same object. A
 * frying oil can, or a used oil can that is not full, needs a hold and is destroyed in
 * InteractHold. A full used oil can takes a tap and is destroyed in Interact. After a disposal,
 * OnPointed(null) clears the key and the hold flag.
 */
using UnityEngine;

public class IndustrialWasteBox : InteractableBase
{
    private ItemStatus itemStatus;
    private const string TRASH_KEY = "guide.trash";
    private const string TRASH_KEY_HOLD = "guide.trash_hold";

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // The key is cleared first, so an item of neither can type leaves it empty, and both
        // Interact and InteractHold return early on an empty key.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (grabbedItem == null)
        {
            // With nothing held there is no hold gauge to show.
            hasHoldInteract = false;
            return;
        }

        // 揚げ油ポリタンクならInteractKeyを変更
        if (grabbedItem.TryGetComponent<FryingOilCan>(out var fryingOilCan))
        {
            itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
            hasHoldInteract = true;
            return;
        }

        // 廃油ポリタンクならInteractKeyを変更
        if (grabbedItem.TryGetComponent<UsedOilCan>(out var usedOilCan))
        {
            // A used oil can that is not full gets the hold key and a hold gauge. A full one gets
            // the tap key and no gauge.
            if (!usedOilCan.isFull)
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY_HOLD;
                hasHoldInteract = true;
                return;
            }
            else
            {
                itemStatus.InteractKeyIfItemGrabbed = TRASH_KEY;
                hasHoldInteract = false;
                return;
            }
        }
    }


    /// <summary>
    /// インタラクト可能な場合は、そのアイテムを取得しイベントを呼び出します
    /// </summary>
    /// <param name="grabbedItem"></param>
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        // The checks run in order: an empty key, no item, or a hold-type item each end the tap
        // here, which leaves only a full used oil can to dispose of.
        if (string.IsNullOrEmpty(itemStatus.InteractKeyIfItemGrabbed))
            return;

        if (grabbedItem == null)
            return;

        if (hasHoldInteract)
            return;

        // 廃油ポリタンクならインタラクト
        if (grabbedItem.TryGetComponent<UsedOilCan>(out var can))
        {
            if (can.isFull)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(
                     grabbedItem.GetComponent<GrabbableItem>().releaseSound
                    );
                grabbedItem.Destroy();
                // Calling OnPointed with null resets the key and hasHoldInteract now that the held
                // item is gone.
                OnPointed(null);
            }
        }
    }

    public override void InteractHold(GrabbableItem grabbedItem)
    {
        base.InteractHold(grabbedItem);

        if (string.IsNullOrEmpty(itemStatus.InteractKeyIfItemGrabbed))
            return;

        if (grabbedItem == null)
            return;

        // The hold only acts when OnPointed chose a hold for the current item.
        if (!hasHoldInteract)
            return;

        // 揚げ油ポリタンクならインタラクト
        if (grabbedItem.TryGetComponent<FryingOilCan>(out var fryingCan))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(
                 grabbedItem.GetComponent<GrabbableItem>().releaseSound
                );
            grabbedItem.Destroy();
            OnPointed(null);
            return;
        }

        // 廃油ポリタンクならインタラクト
        if (grabbedItem.TryGetComponent<UsedOilCan>(out var can))
        {
            // A full used oil can does nothing here, because only a tap in Interact disposes of
            // it.
            if (!can.isFull)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(
                     grabbedItem.GetComponent<GrabbableItem>().releaseSound
                    );
                grabbedItem.Destroy();
                OnPointed(null);
            }
        }
    }
}
