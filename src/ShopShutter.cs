/*
 * Toggles whether the shop is open through ActiveGameManager, with a cooldown between toggles. The
 * ItemStatus prompt keys always name the action the next press will take.
 */
using UnityEngine;

public class ShopShutter : InteractableBase
{
    private float nextEnableTime;

    /// <summary>
    /// Seconds of game time before the shutter can be toggled again.
    /// </summary>
    private const float ENABLE_DELAY = 4f; // 開閉する間隔

    private ItemStatus itemStatus;

    void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
        // The prompt names the opposite of the current state, so an open shop shows the close key.
        itemStatus.InteractKey = SingletonMonoBehaviour<ActiveGameManager>.Instance.isShopOpen ? "tool.shutter_close" : "tool.shutter_open";
        itemStatus.InteractKeyIfItemGrabbed = SingletonMonoBehaviour<ActiveGameManager>.Instance.isShopOpen ? "tool.shutter_close" : "tool.shutter_open";
    }

    /// <summary>
    /// Example: a toggle at Time.time 10 sets nextEnableTime to 14, and presses before 14 do
    /// nothing.
    /// </summary>
    public bool IsEnable => Time.time >= nextEnableTime;
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        // 開閉の間隔中は出来ない
        if (!IsEnable)
            return;

        // The cooldown is set before toggling, so every press that goes through starts a fresh
        // wait.
        nextEnableTime = Time.time + ENABLE_DELAY;

        SingletonMonoBehaviour<ActiveGameManager>.Instance.ToggleShopOpen();

        // ItemStatusの操作
        itemStatus.InteractKey = SingletonMonoBehaviour<ActiveGameManager>.Instance.isShopOpen ? "tool.shutter_close" : "tool.shutter_open";
        // The keys are read after ToggleShopOpen, so they reflect the new state.
        itemStatus.InteractKeyIfItemGrabbed = SingletonMonoBehaviour<ActiveGameManager>.Instance.isShopOpen ? "tool.shutter_close" : "tool.shutter_open";


        // 開けたら
        if (SingletonMonoBehaviour<ActiveGameManager>.Instance.isShopOpen)
        {
            // Opening raises open_shutter and returns, so close_shutter fires only when the toggle
            // closed the shop.
            GameEventCenter.TriggerInteracted("open_shutter");
            return;
        }

        // 閉めたら
        GameEventCenter.TriggerInteracted("close_shutter");
    }
}
