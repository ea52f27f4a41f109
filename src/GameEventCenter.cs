/*
 * Global event hub: each static event has a Trigger method that raises it, and the
 * null-conditional call makes a trigger with no subscribers do nothing. Because the events are
 * static, each handler stays referenced until it is removed, so objects that subscribe should
 * unsubscribe when destroyed, as BgmManager does in OnDestroy.
 */
using System;
using UnityEngine;

public static class GameEventCenter
{
    public static event Action OnMarketPurchaseStarted;

    public static void TriggerMarketPurchaseStarted()
    {
        OnMarketPurchaseStarted?.Invoke();
    }

    public static event Action<StoreItemData> OnPurchasedStoreItem;

    public static void TriggerPurchasedStoreItem(StoreItemData storeItemData)
    {
        OnPurchasedStoreItem?.Invoke(storeItemData);
    }

    public static event Action<GrabbableItem> OnItemGrabbed;

    public static void TriggerItemGrabbed(GrabbableItem grabbedItem)
    {
        OnItemGrabbed?.Invoke(grabbedItem);
    }

    public static event Action<string> OnInteracted;

    public static void TriggerInteracted(string interactedId)
    {
        OnInteracted?.Invoke(interactedId);
    }

    public static event Action OnSkipTutorialStarted;

    public static void TriggerSkipTutorialStarted()
    {
        OnSkipTutorialStarted?.Invoke();
    }

    public static event Action OnSkipTutorialPerformed;

    public static void TriggerSkipTutorialPerformed()
    {
        OnSkipTutorialPerformed?.Invoke();
    }

    public static event Action OnSkipTutorialCanceled;

    public static void TriggerSkipTutorialCanceled()
    {
        OnSkipTutorialCanceled?.Invoke();
    }

    public static event Action OnDayEnd;

    public static void TriggerDayEnd()
    {
        OnDayEnd?.Invoke();
    }

    public static event Action OnPause;
    
    public static void TriggerPause()
    {
        OnPause?.Invoke();
    }

    public static event Action OnCancel;

    public static void TriggerCancel()
    {
        OnCancel?.Invoke();
    }

    public static event Action OnDayTimeEnd;

    public static void TriggerDayTimeEnd()
    {
        // Raised by DayTimeManager when the day's time runs out; BgmManager responds by switching
        // to the closing music.
        OnDayTimeEnd?.Invoke();
    }
}
