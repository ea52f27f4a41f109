/*
 * A single konbu piece that can go into a held KonbuBag or back into the empty pack whose
 * IngredientToolData matches its own ToolData. OnPointed sets the put-in prompt for these two
 * cases, checked in the same order Interact acts on them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class KonbuPiece : InteractableBase
{
    private ItemStatus itemStatus;
    private ToolItemBase toolItemBase;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        toolItemBase = GetComponent<ToolItemBase>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);
        
        // Cleared first so a prompt set for an earlier held item does not linger.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        
        if (playerGrabbedItem == null)
            return;

        if (playerGrabbedItem.TryGetComponent(out KonbuBag konbuBag))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out IngredientPackEmpty ingredientPackEmpty) && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
    }
    
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);
        
        if (playerGrabbedItem == null)
            return;
        
        if (playerGrabbedItem.TryGetComponent(out KonbuBag konbuBag))
        {
            // A full bag shows a message and leaves this piece untouched.
            if (konbuBag.IsFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"),
                    true
                );
                return;
            }
            
            // The piece becomes one count in the held bag: the bag grows by one, the held bag
            // cannot be released for 0.06, the grab sound plays and this object is destroyed.
            konbuBag.AddAmount(1);
            playerGrabbedItem.DisableRelease(0.06f);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().grabSound);
            Destroy(gameObject);
            return;
        }
        
        if (playerGrabbedItem.TryGetComponent(out IngredientPackEmpty ingredientPackEmpty) && ingredientPackEmpty.IngredientToolData == toolItemBase.ToolData)
        {
            // The held empty pack is released and destroyed, a stack prefab from the pack spawns
            // here with amount 1 and is force-grabbed, and this piece is destroyed.
            playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
            playerGrabbedItem.Destroy();
            
            GameObject itemStack = Instantiate(ingredientPackEmpty.ItemStackPf, transform.position, transform.rotation);
            itemStack.GetComponent<IStackableItem>().SetAmount(1);
            itemStack.GetComponent<GrabbableItem>().ForceGrabbing(false);
            
            Destroy(gameObject);
        }
    }
}
