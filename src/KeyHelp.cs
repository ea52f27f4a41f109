/*
 * Shows the control-key help panel while the player holds an item and hides it on release, and
 * makes it invisible while the PC monitor or an item detail view is open. Start waits until the
 * end of the first frame before subscribing to the grabber, monitor and item-detail events, and
 * OnDestroy unsubscribes from each source that is still valid. Visibility uses two separate
 * levers: SetActive on the root for grab state, and CanvasGroup alpha for overlays, so an overlay
 * hides the panel without changing whether it is open.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class KeyHelp : SingletonMonoBehaviour<KeyHelp>
{
    [SerializeField] GameObject canvasRoot;
    [SerializeField] GameObject releaseOneObj;

    CanvasGroup canvasGroup;

    System.Collections.IEnumerator Start()
    {
        // The CanvasGroup is read from the root before the root is deactivated, and the panel
        // starts hidden.
        canvasGroup = canvasRoot.GetComponent<CanvasGroup>();
        canvasRoot.SetActive(false);
        yield return new WaitForEndOfFrame();

        // The player's PlayerGrabber is looked up again for each subscription, both here and in
        // OnDestroy.
        SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().OnItemGrabbed += OnItemGrabbed;
        SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().OnItemReleased += OnItemReleased;
        SingletonMonoBehaviour<PcMonitorUi>.Instance.OnShowPcMonitor += HandleShowPcMonitor;
        SingletonMonoBehaviour<PcMonitorUi>.Instance.OnLeavePcMonitor += HandleLeavePcMonitor;
        SingletonMonoBehaviour<ReticleManager>.Instance.itemDetailUi.OnItemStatusUiOpened += OnItemDetailUiOpened;
        SingletonMonoBehaviour<ReticleManager>.Instance.itemDetailUi.OnItemStatusUiClosed += OnItemDetailUiClosed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Each source is checked with IsValid before unsubscribing, so any manager that is no
        // longer valid is skipped.
        if (SingletonMonoBehaviour<ActiveGameManager>.IsValid())
        {
            SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().OnItemGrabbed -= OnItemGrabbed;
            SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().OnItemReleased -= OnItemReleased;
        }

        if (SingletonMonoBehaviour<PcMonitorUi>.IsValid())
        {
            SingletonMonoBehaviour<PcMonitorUi>.Instance.OnShowPcMonitor -= HandleShowPcMonitor;
            SingletonMonoBehaviour<PcMonitorUi>.Instance.OnLeavePcMonitor -= HandleLeavePcMonitor;
        }

        if (SingletonMonoBehaviour<ReticleManager>.IsValid())
        {
            SingletonMonoBehaviour<ReticleManager>.Instance.itemDetailUi.OnItemStatusUiOpened -= OnItemDetailUiOpened;
            SingletonMonoBehaviour<ReticleManager>.Instance.itemDetailUi.OnItemStatusUiClosed -= OnItemDetailUiClosed;
        }
    }

    public void Open()
    {
        // 操作キーヘルプUIが非表示の時
        if (canvasRoot.activeSelf == false)
        {
            // 操作キーヘルプUIを表示
            canvasRoot.SetActive(true);
        }
    }

    public void Close()
    {
        // 操作キーヘルプUIが表示中の時
        if (canvasRoot.activeSelf == true)
        {
            // 操作キーヘルプUIを非表示
            canvasRoot.SetActive(false);
        }
    }

    // アイテムを持ったら表示、離したら非表示
    private void OnItemGrabbed(PlayerGrabber grabber)
    {
        // The release-one hint shows only when the held item is stackable; it is set before Open
        // so the panel appears with the correct hint.
        releaseOneObj.SetActive(grabber.IsStackableItemGrabbed);
        Open();
    }

    private void OnItemReleased(PlayerGrabber grabber)
    {
        Close();
    }

    // モニター操作時に非表示へ
    private void HandleShowPcMonitor()
    {
        // Changing alpha instead of calling SetActive keeps the panel's open state, so leaving the
        // monitor restores it as it was.
        canvasGroup.alpha = 0;
    }

    public void HandleLeavePcMonitor()
    {
        canvasGroup.alpha = 1;
    }

    // アイテム設置位置検証中は(一部以外)非表示へ
    private void OnItemDetailUiOpened(ItemDetailUi itemDetailUi)
    {
        // Items flagged keepKeyHelp keep the help visible during placement checks; all other items
        // hide it.
        if (itemDetailUi.SelectedItemStatus.keepKeyHelp)
        {
            canvasGroup.alpha = 1;
        }
        else
        {
            canvasGroup.alpha = 0;
        }
    }

    private void OnItemDetailUiClosed(ItemDetailUi itemDetailUi)
    {
        // Closing the detail view always restores full alpha, whatever the item's flag was.
        canvasGroup.alpha = 1;
    }
}
