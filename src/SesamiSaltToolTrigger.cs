/*
 * Lets the player refill the ToolSesamiSalt container from a held SesamiSaltBag. OnPointed shows a
 * put-in prompt while the bag has contents, and Interact moves as much as fits from the bag into
 * the container.
 */
using UnityEngine;

public class SesamiSaltToolTrigger : InteractableBase
{
    [Header("Setting")]
    [SerializeField] private ToolSesamiSalt toolSesamiSalt;
    private ItemStatus itemStatus;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        itemStatus.InteractKeyIfItemGrabbed = "";
        
        if (grabbedItem == null) return;

        if (grabbedItem.TryGetComponent<SesamiSaltBag>(out var sesamiSaltBag))
        {
            if (sesamiSaltBag.CurrentAmount > 0)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
            
            return;
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        
        if (grabbedItem == null) return;

        if (grabbedItem.TryGetComponent<SesamiSaltBag>(out var sesamiSaltBag))
        {
            if (sesamiSaltBag.CurrentAmount > 0)
            {
                // A full container refuses with a message before any amount is computed.
                if (toolSesamiSalt.IsMaxAmount)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                    return;
                }
                
                // Moves the smaller of the container's free room and the bag's contents: with 30
                // free and 100 in the bag, 30 moves and the bag keeps 70.
                var amount = Mathf.Min(toolSesamiSalt.GetSesamiSaltAmountToMax(), sesamiSaltBag.CurrentAmount);
                toolSesamiSalt.AddSesamiSalt(amount);
                sesamiSaltBag.AddAmount(-amount);
            }

            return;
        }
    }
}
