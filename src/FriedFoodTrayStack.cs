/*
 * A stack of fried-food trays capped at three. Both overrides intercept only a held tray that
 * still holds food, blocking it from joining the stack, and otherwise defer to the base stack
 * behaviour.
 */
using UnityEngine;

public class FriedFoodTrayStack : StackableItemBase<FriedFoodTray>
{
    public const int MAX_AMOUNT = 3;
    
    public override int MaxAmount => MAX_AMOUNT;
    
    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out FriedFoodTray tray) && !tray.IsEmpty)
        {
            // Shows the current count but blanks both prompts, so no action is offered for a
            // non-empty tray.
            itemStatus.Param1 = amount.ToString();
            itemStatus.InteractKey = string.Empty;
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
            return;
        }

        base.OnPointed(playerGrabbedItem);
    }
    
    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        if (playerGrabbedItem != null && playerGrabbedItem.TryGetComponent(out FriedFoodTray tray) && !tray.IsEmpty)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg
            (
                SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.tray_not_empty"),
                true
            );
            return;
        }
        base.Interact(playerGrabbedItem);
    }
}
