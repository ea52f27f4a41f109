/*
 * Mirrors one RegisterLane on a display and lets the player accept or reject its pending order by
 * interacting. Lane events drive the display. A pending order fills the item slots, total and
 * confirmation colour, and acceptance switches to the in-progress colour with a sound. The end of
 * confirmation and a processed order both return to the empty view. Interact and CancelInteract
 * act only while the lane is PendingConfirmation, and only in that state do the key guide hints
 * read accept and reject.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/* レジの状態を表示する機能 */
public class RegisterUi : InteractableBase
{
    [SerializeField] TextMeshProUGUI laneIdText;
    [SerializeField] TextMeshProUGUI totalPriceText;
    [SerializeField] TextMeshProUGUI currentStatusText;
    [SerializeField] Image statusBackImage;
    [SerializeField] Color pendingConfirmColor;
    [SerializeField] Color inProgressColor;

    /// <summary>
    /// Must be assigned before OnEnable, which subscribes to its events.
    /// </summary>
    [SerializeField] RegisterLane targetLane;

    [SerializeField] GameObject orderDisplayRoot;
    [SerializeField] GameObject noOrderDisplayRoot;

    [SerializeField] List<OrderItemUi> orderItemUis;

    [Header("Audio")]
    [SerializeField] AudioClip confirmedSound;
    [SerializeField] AudioClip rejectSound;
    [SerializeField] AudioSource audioSource;

    /// <summary>
    /// Fetched in Start from this object; UpdateKeyGuide and CancelInteract write guide keys into
    /// it.
    /// </summary>
    ItemStatus itemStatus;

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled display receives no lane
        // events.
        targetLane.OnOrderPending += HandleOrderPending;
        targetLane.OnOrderAccepted += HandleOrderAccepted;
        targetLane.OnConfirmationFinished += HandleConfirmationFinished;
        targetLane.OnOrderProcessed += HandleOrderProcessed;
    }
    
    void OnDisable()
    {
       targetLane.OnOrderPending -= HandleOrderPending;
       targetLane.OnOrderAccepted -= HandleOrderAccepted;
       targetLane.OnConfirmationFinished -= HandleConfirmationFinished;
       targetLane.OnOrderProcessed -= HandleOrderProcessed;
    }

    void Start()
    {
        orderDisplayRoot.SetActive(false);
        noOrderDisplayRoot.SetActive(true);

        itemStatus = GetComponent<ItemStatus>();
        // The lane number is shown one-based: laneId 0 appears as 1.
        laneIdText.SetTextAndFont(string.Format(ResourceManager.Instance.localizeData.GetLocalizedText("ui.register_no"), targetLane.laneId + 1)); // IDは1から始める

        ClearAllDisplays();
    }

    // 注文書が提示された時
    void HandleOrderPending(RegisterLane lane, OrderSheet orderSheet)
    {
        UpdateOrderItemsDisplay(orderSheet);
        currentStatusText.SetLocalizedText("ui.register_order_confirm");
        statusBackImage.color = pendingConfirmColor;
    }

    // 注文が受理された時
    void HandleOrderAccepted(RegisterLane lane)
    {
        currentStatusText.SetLocalizedText("ui.register_in_progress");
        statusBackImage.color = inProgressColor;

        // 受注音を鳴らす
        audioSource.PlayOneShot(confirmedSound);
    }

    // 確認時間が終了した時
    void HandleConfirmationFinished(RegisterLane lane)
    {
        ClearAllDisplays();
    }

    // 精算完了時
    void HandleOrderProcessed(RegisterLane lane, OrderSheet orderSheet, bool isSuccess)
    {
        ClearAllDisplays();
    }

    void UpdateOrderItemsDisplay(OrderSheet orderSheet)
    {
        orderDisplayRoot.SetActive(true);
        noOrderDisplayRoot.SetActive(false);

        for (int i = 0; i < orderItemUis.Count; i++)
        {
            // One slot per requested item, in order, and the rest hidden. With five slots and
            // three items, slots 0 to 2 are filled and 3 to 4 hidden; items beyond the slot count
            // are not shown.
            orderItemUis[i].gameObject.SetActive(i < orderSheet.requestedOrderItems.Count);
            // activeSelf reflects the SetActive just above, so only visible slots receive data.
            if (orderItemUis[i].gameObject.activeSelf)
            {
                orderItemUis[i].SetData(orderSheet.requestedOrderItems[i]);
            }
        }

        // N0 formats the total with group separators and no decimals, for example 12345 as 12,345
        // in an English culture.
        totalPriceText.SetTextAndFont(string.Format(ResourceManager.Instance.localizeData.GetLocalizedText("ui.register_total_price"), orderSheet.TotalPrice.ToString("N0")));
    }

    void ClearAllDisplays()
    {
        orderDisplayRoot.SetActive(false);
        noOrderDisplayRoot.SetActive(true);
    }

    #region キー操作
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        // Hints are refreshed each time the register is pointed at, since the lane state may have
        // changed since the last time.
        UpdateKeyGuide();
    }

    // キーガイドの表示更新
    void UpdateKeyGuide()
    {
        if (targetLane.CurrentStatus == LaneStatus.PendingConfirmation)
        {
            itemStatus.InteractKey = "guide.order_accept";
            itemStatus.InteractKeyIfItemGrabbed = "guide.order_accept";
            itemStatus.CancelInteractKey = "guide.order_reject";
        }
        else
        {
            // The guide text is cleared when not pending, so stale accept/reject hints never stay
            // on screen.
            itemStatus.InteractKey = string.Empty;
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
            itemStatus.CancelInteractKey = string.Empty;
        }

        // Either way the hints are pushed to the key guide at once.
        ReticleManager.Instance.itemDetailUi.UpdateKeyGuide(itemStatus);
    }

    // 受付操作
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        // 受付
        if (targetLane.CurrentStatus == LaneStatus.PendingConfirmation)
        {
            targetLane.AcceptOrder();
            // The lane is now OrderInProgress, so this clears the accept and reject hints.
            UpdateKeyGuide();
        }
    }
    
    // 拒否操作
    public override void CancelInteract()
    {
        base.CancelInteract();

        // 拒否
        if (targetLane.CurrentStatus == LaneStatus.PendingConfirmation) 
        {
            // The sound plays before RejectOrder, which frees the lane and, through
            // OnConfirmationFinished, clears the display.
            audioSource.PlayOneShot(rejectSound);
            
            targetLane.RejectOrder();

            // The hints are cleared directly here.
            itemStatus.InteractKey = "";
            itemStatus.InteractKeyIfItemGrabbed = "";
            itemStatus.CancelInteractKey = "";
            ReticleManager.Instance.itemDetailUi.UpdateKeyGuide(itemStatus);
        }
    }

    #endregion
}
