/*
 * Keeps one kitchen-monitor entry per register lane, driven by lane events. A pending order clones
 * the hidden template, acceptance recolors the entry, and either processing or the end of
 * confirmation destroys it. Handlers subscribe to every lane in Start and unsubscribe in
 * OnDestroy, but only if the order manager still exists.
 */
using System.Collections.Generic;
using UnityEngine;
public class KitchenMonitorUi : MonoBehaviour
{
    [Header("UI Settings")]
    [SerializeField] private GameObject kitchenMonitorLaneUiOriginObj;
    private void Start()
    {
        foreach (var lane in SingletonMonoBehaviour<CustomerOrderManager>.Instance.GetAllLanes())
        {
            lane.OnOrderPending += HandleOrderPending;
            lane.OnOrderAccepted += HandleOrderAccepted;
            lane.OnOrderProcessed += HandleOrderProcessed;
            lane.OnConfirmationFinished += HandleConfirmationFinished;
        }
    }
    private void OnDestroy()
    {
        if (SingletonMonoBehaviour<CustomerOrderManager>.Instance != null)
        {
            foreach (var lane in SingletonMonoBehaviour<CustomerOrderManager>.Instance.GetAllLanes())
            {
                lane.OnOrderPending -= HandleOrderPending;
                lane.OnOrderAccepted -= HandleOrderAccepted;
                lane.OnOrderProcessed -= HandleOrderProcessed;
                lane.OnConfirmationFinished -= HandleConfirmationFinished;
            }
        }
    }
    /// <summary>
    /// Maps each lane to its live entry. A second pending event for a lane already shown is
    /// ignored, as are events for lanes with no entry.
    /// </summary>
    Dictionary<RegisterLane, KitchenMonitorLaneUi> activeLaneUis = new Dictionary<RegisterLane, KitchenMonitorLaneUi>();
    private void HandleOrderPending(RegisterLane pendingLane, OrderSheet orderSheet)
    {
        if (activeLaneUis.ContainsKey(pendingLane)) { return; }
        GameObject UiObj = Instantiate(kitchenMonitorLaneUiOriginObj, kitchenMonitorLaneUiOriginObj.transform.parent);
        // Moved to first among its siblings, so the newest pending entry comes before older ones.
        UiObj.transform.SetAsFirstSibling();
        UiObj.SetActive(true);
        var UiComp = UiObj.GetComponent<KitchenMonitorLaneUi>();
        UiComp.Initialize(pendingLane);
        UiComp.SetPendingState(orderSheet);
        activeLaneUis.Add(pendingLane, UiComp);
    }
    private void HandleOrderAccepted(RegisterLane acceptedLane)
    {
        if (activeLaneUis.ContainsKey(acceptedLane))
        {
            activeLaneUis[acceptedLane].SetAcceptedState();
        }
    }
    private void HandleOrderProcessed(RegisterLane processedLane, OrderSheet orderSheet, bool success)
    {
        if (activeLaneUis.ContainsKey(processedLane))
        {
            Destroy(activeLaneUis[processedLane].gameObject);
            activeLaneUis.Remove(processedLane);
        }
    }
    /// <summary>
    /// Ending confirmation removes the entry exactly as a processed order does.
    /// </summary>
    private void HandleConfirmationFinished(RegisterLane finishedLane)
    {
        if (activeLaneUis.ContainsKey(finishedLane))
        {
            Destroy(activeLaneUis[finishedLane].gameObject);
            activeLaneUis.Remove(finishedLane);
        }
    }
}
