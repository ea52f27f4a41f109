/*
 * Handles a single SyakeKirimi piece on the ground: pointing at it with a frozen stack or a
 * matching empty pack shows the put-in prompt, and Interact then adds it to the stack or turns the
 * pack into a new stack holding this one piece.
 */
using UnityEngine;

[RequireComponent(typeof(GrabbableItem))]
[RequireComponent(typeof(ItemStatus))]
public class SyakeKirimi : InteractableBase
{
    [HideInInspector]
    public CookableItem cookableItem;

    private ItemStatus itemStatus;
    private ToolItemBase toolItemBase;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        toolItemBase = GetComponent<ToolItemBase>();
        cookableItem = GetComponent<CookableItem>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);
        // The prompt is cleared first and set again only for a valid held item.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        // 手持ちなし
        if (playerGrabbedItem == null) return;

        // Any frozen stack gets the prompt, even a full one; Interact reports the full case.
        if (playerGrabbedItem.TryGetComponent<SyakeFrozenStack>(out var stack))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
        }
        else if (playerGrabbedItem.TryGetComponent<IngredientPackEmpty>(out var ingredientPack) &&
             ingredientPack.IngredientToolData == toolItemBase.ToolData)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
        }
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);

        // 手持ちなし
        if (playerGrabbedItem == null) return;

        // First case: the piece goes into the held frozen stack.
        if (playerGrabbedItem.TryGetComponent<SyakeFrozenStack>(out var stack))
        {
            // スタックがいっぱいならキャンセル
            if (stack.IsFull)
            {
                // A full stack leaves both the piece and the stack unchanged.
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                return;
            }

            // スタックに加算
            stack.AddAmount(1);
            // Calls DisableRelease(0.06f) on the held stack before this piece is destroyed.
            playerGrabbedItem.DisableRelease(0.06f);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot
                (GetComponent<GrabbableItem>().grabSound);

            // Removes the piece that was added.
            Destroy(this.gameObject);
        }
        else if(playerGrabbedItem.TryGetComponent<IngredientPackEmpty>(out var ingredientPack) &&
             ingredientPack.IngredientToolData == toolItemBase.ToolData)
        {
            // The empty pack is released at its own pose and then destroyed.
            playerGrabbedItem.ForceRelease
                (playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
            playerGrabbedItem.Destroy();

            // The new stack is created at this piece's pose.
            var ingredientObj = Instantiate
                (ingredientPack.ItemStackPf, transform.position, transform.rotation);

            var stackItem = ingredientObj.GetComponent<IStackableItem>();
            // Sets the count to 1, replacing the full count the stack set in Awake, because it
            // holds only this piece.
            stackItem.SetAmount(1);

            var grabItem = ingredientObj.GetComponent<GrabbableItem>();
            // Force-grabbed with false to put the new stack into the player's hand.
            grabItem.ForceGrabbing(false);

            // The piece is removed once the new stack exists.
            Destroy(this.gameObject);
        }
    }
}
