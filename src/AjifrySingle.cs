/*
 * Makes a single loose item respond to what the player is holding. OnPointed sets a localized
 * guide key for the interaction prompt, and Interact performs the matching action. Both methods
 * test the held item in the same order and stop at the first match: a frozen stack, then an empty
 * ingredient pack whose tool data equals this item's, then a fried-food tray. Joining a stack or a
 * pack destroys this object, while a tray receives its GrabbableItem.
 */
using UnityEngine;

public class AjifrySingle : InteractableBase
{
    private ItemStatus itemStatus;
    private ToolItemBase toolItemBase;
    private GrabbableItem grabbableItem;

    /// <summary>
    /// Caches sibling components, which OnPointed and Interact expect to find on the same
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        toolItemBase = GetComponent<ToolItemBase>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);

        // 재료를 들지 않은 시점에서는 초기화
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (playerGrabbedItem == null)
        {
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out AjifryFrozenStack _))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }

        // A pack gets the prompt only when its ingredient tool data equals this item's, so a pack
        // for another ingredient gets no prompt.
        if (playerGrabbedItem.TryGetComponent(out IngredientPackEmpty ingredientPackEmpty)
            && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out FriedFoodTray tray))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_tray";
            return;
        }
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);

        if (playerGrabbedItem == null)
        {
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out AjifryFrozenStack stack))
        {
            // A full stack shows a localized message and leaves this item in the world. Otherwise
            // the stack grows by one, the grab sound plays and this object is destroyed.
            if (stack.IsFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full")
                    , true);
                return;
            }

            stack.AddAmount(1);
            playerGrabbedItem.DisableRelease(0.06f);

            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().grabSound);

            Destroy(gameObject);
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out IngredientPackEmpty ingredientPackEmpty)
            && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
        {
            // The empty pack is released and destroyed first. A stack prefab is then spawned at
            // this item's position and rotation with amount 1 and forced into the hand, so the
            // player ends up holding a one-item stack in place of the pack.
            playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
            playerGrabbedItem.Destroy();

            GameObject frozenStack = Instantiate(ingredientPackEmpty.ItemStackPf, transform.position, transform.rotation);
            frozenStack.GetComponent<IStackableItem>().SetAmount(1);
            frozenStack.GetComponent<GrabbableItem>().ForceGrabbing();

            Destroy(gameObject);
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out FriedFoodTray tray))
        {
            // When the tray is full, a message is shown and nothing changes.
            if (tray.IsFullItem)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
                SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.tray_is_full")
                , true);

                return;
            }

            // This object is not destroyed here, because the tray takes over its GrabbableItem.
            tray.PlaceItem(grabbableItem);
            return;

        }
    }
}
