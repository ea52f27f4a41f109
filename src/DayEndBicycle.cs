/*
 * Ends the day when the player holds interaction on this object, but only after a series of checks
 * passes. The checks run in order: nothing is grabbed, the shop is closed, no delivery is
 * underway, and no delivered box is still at the drop-off points. Each failed check shows a
 * localized centered message and stops there; otherwise a "ride_bike" event is raised and the day
 * result screen opens.
 */
using UnityEngine;

public class DayEndBicycle : InteractableBase
{
    public override void InteractHold(GrabbableItem grabbedItem)
    {
        base.InteractHold(grabbedItem);

        if (grabbedItem != null)
        {
            // プレイヤーが品物を持った状態では、一日を終了することができません。(Itemを置いてください。)
            string msg = string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_end_day_when_grabbed"), grabbedItem.GetComponent<ItemStatus>().Name);
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(msg);
            return;
        }

        if (SingletonMonoBehaviour<ActiveGameManager>.Instance.isShopOpen)
        {
            // 一日を終了すために店を閉めてください。
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_end_day"));
            return;
        }

        if (SingletonMonoBehaviour<DeliveryManager>.Instance.isDeliveryActive)
        {
            // 配送途中には、一日を終了することができません。
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_end_day_delivery_active"));
            return;
        }

        // True while any box drop-off point still has a child, which means a spawned delivery box
        // has not been moved away from it yet.
        if (SingletonMonoBehaviour<DeliveryManager>.Instance.IsDeliveryStillOutside)
        {
            // キッチン前に置いた配送ボックスを店内に運搬してから一日を終了してください。
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cant_end_day_deliverybox_still_out"));
            return;
        }

        // Reached only when every check above has passed.
        GameEventCenter.TriggerInteracted("ride_bike");

        SingletonMonoBehaviour<DayCompleteUi>.Instance.ShowResult();
    }
}
