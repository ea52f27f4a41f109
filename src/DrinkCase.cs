/*
 * An empty drink case that turns into a filled case when a matching bottle is put in.
 * bottleCaseDefItems maps each bottle ToolData to a filled-case prefab; OnPointed shows the put-in
 * prompt when the held tool's ToolData has an entry, and Interact replaces both the held bottle
 * and this case with one new prefab instance holding a single bottle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DrinkCase : InteractableBase
{
    [System.Serializable]
    public struct BottleCaseDefItem
    {
        public ToolData drinkBottleToolData;
        public GameObject drinkCasePrefab;
    }
    [SerializeField] private List<BottleCaseDefItem> bottleCaseDefItems;
    
    private ItemStatus itemStatus;
    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);
        
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        
        if (playerGrabbedItem == null)
            return;
        
        if (playerGrabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
        {
            // The prompt checks only the ToolData, while Interact also requires a DrinkBottle
            // component on the held item.
            if (bottleCaseDefItems.Any(item => item.drinkBottleToolData == toolItemBase.ToolData))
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
        
        if (playerGrabbedItem.TryGetComponent(out DrinkBottle drinkBottle))
        {
            if (playerGrabbedItem.TryGetComponent(out ToolItemBase toolItemBase))
            {
                // Casting to the nullable struct makes FirstOrDefault return null on no match,
                // rather than a default struct with null fields, so HasValue separates matched
                // from unmatched.
                BottleCaseDefItem? itemDef = bottleCaseDefItems.Cast<BottleCaseDefItem?>().FirstOrDefault(item => item.Value.drinkBottleToolData == toolItemBase.ToolData);
                if (itemDef.HasValue)
                {
                    // The held bottle is force-released at its current pose and destroyed; the
                    // filled case spawns at this case's pose with amount 1, cannot be grabbed for
                    // 0.06, and this empty case is destroyed.
                    playerGrabbedItem.ForceRelease(playerGrabbedItem.transform.position, playerGrabbedItem.transform.rotation);
                    playerGrabbedItem.Destroy();
                    
                    GameObject filledCase = Instantiate(itemDef.Value.drinkCasePrefab, transform.position, transform.rotation);
                    filledCase.GetComponent<DrinkCaseWithBottle>().SetAmount(1);
                    filledCase.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
                    
                    Destroy(gameObject);
                }
            }
        }
    }
}
