/*
 * An empty ingredient pack that turns back into a stacked pack when the matching raw ingredient is
 * put in. ingredientToolData names the accepted ingredient and itemStackPf is the stack prefab to
 * spawn; piece classes read both to create the stack from their side too. Cooked items are refused
 * with a message, and their prompt stays blank.
 */
using UnityEngine;

public class IngredientPackEmpty : InteractableBase
{
    [SerializeField] private ToolData ingredientToolData;
    public ToolData IngredientToolData
    {
        get { return ingredientToolData; }
    }
    
    [SerializeField] private GameObject itemStackPf;
    public GameObject ItemStackPf
    {
        get { return itemStackPf; }
    }
    
    private ItemStatus itemStatus;
    
    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);
        
        // Cleared first so a prompt from an earlier held item does not linger.
        itemStatus.InteractKeyIfItemGrabbed = "";
        
        if (playerGrabbedItem == null)
            return;
        
        // Checked before the ToolData match, so a cooked item of the accepted type never gets the
        // put-in prompt.
        if (playerGrabbedItem.TryGetComponent(out CookableItem cookableItem) && cookableItem.IsCooked)
        {
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
        {
            if (toolItemBase.ToolData == ingredientToolData)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
        }
    }
    
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);
        
        if (playerGrabbedItem == null)
            return;
        
        // Same ordering as OnPointed: a cooked item is refused even when its ToolData matches.
        if (playerGrabbedItem.TryGetComponent(out CookableItem cookableItem) && cookableItem.IsCooked)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
            (
                SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_return_cooked_item"),
                true
            );
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
        {
            if (toolItemBase.ToolData == ingredientToolData)
            {
                // The held ingredient is released and destroyed, a stack with one unit spawns at
                // this pack's pose and cannot be grabbed for 0.06, and the empty pack is
                // destroyed.
                playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
                playerGrabbedItem.Destroy();
                
                GameObject itemStack = Instantiate(itemStackPf, transform.position, transform.rotation);
                itemStack.GetComponent<IStackableItem>().SetAmount(1);
                itemStack.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
                
                Destroy(gameObject);
            }
        }
    }
}
