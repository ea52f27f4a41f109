/*
 * Fry area backed by a FryerController. It forwards oil dirtiness from frying items to the fryer
 * and refuses to start cooking while the oil is fully dirty, showing a message instead.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FryArea : CookingAreaBase
{
    [SerializeField]
    private FryerController fryerController;

    public FryerController FryerController => fryerController;

    protected override ICookingController Controller => fryerController;

    public override void AddOilDirtyness(float value)
    {
        fryerController.AddOilDirty(value);
    }

    public override void AddItem(CookableItem item)
    {
        if (item == null || itemsInAreaList.Contains(item))
        {
            return;
        }

        itemsInAreaList.Add(item);

        if (Controller.IsActive)
        {
            // With fully dirty oil the item is still added to the list but is not started. It can
            // be removed later as usual.
            if (fryerController.OilDirtyness >= 1.0f)
            {
                DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.oil_too_dirty"), true);
                return;
            }

            item.StartCooking();
        }
    }

    protected override void HandlePowerStateChanged(bool isActive)
    {
        // Turning on with fully dirty oil shows the message and starts nothing. Turning off always
        // passes through, so listed items still stop.
        if (isActive && fryerController.OilDirtyness >= 1.0f)
        {
            DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.oil_too_dirty"), true);
            return;
        }

        base.HandlePowerStateChanged(isActive);
    }
}
