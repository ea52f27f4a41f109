/*
 * A single ebiten piece that can move into one of three held containers: a frozen stack, the empty
 * ingredient pack whose IngredientToolData matches this piece, or a fried-food tray. OnPointed
 * picks the prompt for the first matching container and Interact checks in the same order, so a
 * held item carrying several of these components is handled by the first match only.
 */
using UnityEngine;

public class EbitenSingle : InteractableBase
{
    private ItemStatus itemStatus;
    private ToolItemBase toolItemBase;
    private GrabbableItem grabbableItem;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        toolItemBase = GetComponent<ToolItemBase>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);
        
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        
        if (playerGrabbedItem == null)
            return;
        
        if (playerGrabbedItem.TryGetComponent(out EbitenFrozenStack ebitenFrozenStack))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out IngredientPackEmpty ingredientPackEmpty) && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out FriedFoodTray friedFoodTray))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_tray";
            return;
        }
    }
    
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);
        
        if (playerGrabbedItem == null)
            return;
        
        if (playerGrabbedItem.TryGetComponent(out EbitenFrozenStack ebitenFrozenStack))
        {
            // A full stack shows a message and leaves this piece untouched.
            if (ebitenFrozenStack.IsFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"),
                    true
                );
                return;
            }
            
            // The piece becomes one count in the held stack: the stack grows by one, the held
            // stack cannot be released for 0.06, the grab sound plays and this object is
            // destroyed.
            ebitenFrozenStack.AddAmount(1);
            playerGrabbedItem.DisableRelease(0.06f);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().grabSound);
            Destroy(gameObject);
            return;
        }
        
        // The held empty pack is released and destroyed, a stack prefab from the pack spawns at
        // this piece's pose with amount 1 and is force-grabbed, and this piece is destroyed.
        if (playerGrabbedItem.TryGetComponent(out IngredientPackEmpty ingredientPackEmpty) && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
        {
            playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
            playerGrabbedItem.Destroy();
            
            GameObject frozenStack = Instantiate(ingredientPackEmpty.ItemStackPf, transform.position, transform.rotation);
            frozenStack.GetComponent<IStackableItem>().SetAmount(1);
            frozenStack.GetComponent<GrabbableItem>().ForceGrabbing(false);
            
            Destroy(gameObject);
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out FriedFoodTray friedFoodTray))
        {
            // A full tray refuses with its own message instead of the generic full message.
            if (friedFoodTray.IsFullItem)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.tray_is_full"),
                    true
                );
                return;
            }
            
            // The tray takes this piece's own GrabbableItem; the held tray stays in the player's
            // hand.
            friedFoodTray.PlaceItem(grabbableItem);
        }
    }
}
