/*
 * A case that stacks DrinkBottle items up to the maxAmount of its own ToolData. Interact with
 * empty hands spawns a bottle into the hand and removes one; holding a bottle of targetDrinkBottle
 * adds one; holding another case of the same ToolData merges as many bottles as fit; holding a
 * paper bag moves one newly spawned bottle into the bag. OnPointed mirrors these cases to choose
 * the put-in prompt, and wrong bottle types or full stacks produce localized center messages.
 */
using UnityEngine;

public class DrinkCaseWithBottle : StackableItemBase<DrinkBottle>
{
    [Header("Case Settings")]
    [SerializeField] private ToolData targetDrinkBottle;
    private ToolItemBase toolItemBase;
    /// <summary>
    /// Capacity comes from the ToolItemBase on this object, resolved on first read and cached in
    /// toolItemBase.
    /// </summary>
    public override int MaxAmount
    {
        get
        {
            if (toolItemBase == null)
                toolItemBase = GetComponent<ToolItemBase>();
            return toolItemBase.ToolData.maxAmount;
        }
    }
    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        // Does not call base.OnPointed, so only InteractKeyIfItemGrabbed is updated here.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        
        if (playerGrabbedItem == null)
            return;
        
        if (playerGrabbedItem.TryGetComponent(out ToolItemBase grabbedToolItemBase))
        {
            if (grabbedToolItemBase.ToolData == targetDrinkBottle)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
            if (grabbedToolItemBase.ToolData == toolItemBase.ToolData)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
        }
        
        if (playerGrabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
        }
    }
    
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        // Empty hands take a bottle out: a new bottle is spawned at the case, forced into the
        // hand, and the count drops by one.
        if (playerGrabbedItem == null)
        {
            GameObject bottle = Instantiate(spawnItemPrefab, transform.position, transform.rotation);
            bottle.GetComponent<GrabbableItem>().ForceGrabbing(true);
            
            AddAmount(-1);
            if (spawnSound != null)
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(spawnSound);
            
            return;
        }
        
        // Held bottle: it is accepted only when its ToolData equals targetDrinkBottle and the case
        // is below MaxAmount; the bottle object is then destroyed and counted as one more.
        if (playerGrabbedItem.TryGetComponent(out DrinkBottle drinkBottle) && playerGrabbedItem.TryGetComponent(out ToolItemBase grabbedToolItemBase))
        {
            if (grabbedToolItemBase.ToolData == targetDrinkBottle)
            {
                if (CurrentAmount >= MaxAmount)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                    (
                        SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"),
                        true
                    );
                    return;
                }
                
                playerGrabbedItem.Destroy();
                
                AddAmount(1);
                if (putinSound != null)
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(putinSound);
            }
            else
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.wrong_bottle_type"),
                    true
                );
            }
            return;
        }
        
        // Held case of the same ToolData: bottles are moved from it into this one instead of
        // adding the case itself.
        if (playerGrabbedItem.TryGetComponent(out DrinkCaseWithBottle drinkCaseWithBottle) && playerGrabbedItem.TryGetComponent(out ToolItemBase grabbedToolItem))
        {
            if (grabbedToolItem.ToolData == toolItemBase.ToolData)
            {
                if (CurrentAmount >= MaxAmount)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                    (
                        SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"),
                        true
                    );
                    return;
                }
                
                // Moves only what fits: if the held case has 10 and RemainingForMax is 7, seven
                // move and three stay; the held case loses exactly what this one gains.
                int takeAmount = Mathf.Min(drinkCaseWithBottle.CurrentAmount, RemainingForMax);
                drinkCaseWithBottle.AddAmount(-takeAmount);
                AddAmount(takeAmount);
                if (putinSound != null)
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(putinSound);
            }
            else
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.wrong_bottle_type"),
                    true
                );
            }
            return;
        }
        
        // Held paper bag: the bag receives a freshly spawned bottle rather than this case, and
        // this case's count drops by one.
        if (playerGrabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            if (paperBag.IsItemFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
                (
                    SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"),
                    true
                );
                return;
            }
                
            GameObject bottle = Instantiate(spawnItemPrefab, transform.position, transform.rotation);
            paperBag.PutItemInBag(bottle.GetComponent<GrabbableItem>());
            AddAmount(-1);
            playerGrabbedItem.DisableRelease(0.06f);
        }
    }
}
