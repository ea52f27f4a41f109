/*
 * Shows one register lane on the kitchen monitor: an id label, a status panel colored for pending
 * or accepted, item rows cloned from a hidden template, and a countdown refreshed every frame.
 * Initialize must run first; until then Update does nothing.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class KitchenMonitorLaneUi : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private TextMeshProUGUI laneIdText;
    [SerializeField] private Image statusBackImage;
    [SerializeField] private TextMeshProUGUI statusText;
    [SerializeField] private TextMeshProUGUI timeRemainText;
    [SerializeField] private GameObject orderItemOriginObj;
    [Header("Status Colors")]
    [SerializeField] private Color pendingConfirmColor;
    [SerializeField] private Color inProgressColor;
    private RegisterLane targetLane;
    public void Initialize(RegisterLane lane)
    {
        targetLane = lane;
        // Lane ids are zero-based, so laneId 0 is shown as register 1 through the localized format
        // string.
        laneIdText.SetTextAndFont(string.Format(
            SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("ui.register_no"),
            targetLane.laneId + 1));
        orderItemOriginObj.SetActive(false);
    }
    private void Update()
    {
        if (targetLane == null) { return; }
        switch (targetLane.CurrentStatus)
        {
            case LaneStatus.PendingConfirmation:
                float confirmationTimeRemain = targetLane.ConfirmationTimeRemain;
                // Values above 999 show --:-- and negative ones show 00:00. For example, 1200
                // shows --:--, -3 shows 00:00, and 42 goes through ToTime.
                if (confirmationTimeRemain > 999f) { timeRemainText.text = "--:--"; }
                else if (confirmationTimeRemain < 0f) { timeRemainText.text = "00:00"; }
                else { timeRemainText.text = confirmationTimeRemain.ToTime(); }
                break;
            case LaneStatus.OrderInProgress:
                OrderSheet order = targetLane.CurrentOrder;
                if (order != null)
                {
                    // Start plus limit minus now: started at 100 with a 60-second limit, at time
                    // 130 this gives 30.
                    float orderTimeRemain = order.orderStartTime + order.timeLimit - Time.time;
                    if (orderTimeRemain > 999f) { timeRemainText.text = "--:--"; }
                    else if (orderTimeRemain < 0f) { timeRemainText.text = "00:00"; }
                    else { timeRemainText.text = orderTimeRemain.ToTime(); }
                }
                break;
        }
    }
    public void SetAcceptedState()
    {
        statusBackImage.color = inProgressColor;
        statusText.SetLocalizedText("ui.register_in_progress");
    }
    public void SetPendingState(OrderSheet orderSheet)
    {
        // Earlier clones are destroyed first so a repeated call replaces the list. A null sheet
        // leaves no rows and keeps the previous status.
        foreach (GameObject go in orderItemUis)
        {
			Destroy(go);
		}
		orderItemUis.Clear();
        if (orderSheet == null) { return; }
        statusBackImage.color = pendingConfirmColor;
        statusText.SetLocalizedText("ui.register_order_confirm");
        foreach (var item in orderSheet.requestedOrderItems)
        {
            GameObject UiObj = Instantiate(orderItemOriginObj, orderItemOriginObj.transform.parent);
            UiObj.SetActive(true);
            UiObj.GetComponent<KitchenOrderItemUi>().SetData(item);
            orderItemUis.Add(UiObj);
        }
    }
    /// <summary>
    /// Clones made by SetPendingState, kept so the next call can destroy them.
    /// </summary>
    List<GameObject> orderItemUis = new List<GameObject>();
}
