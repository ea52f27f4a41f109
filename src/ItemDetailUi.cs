/*
 * Each frame casts a 2.5-unit ray from the main camera along its forward axis, filtered by a layer
 * mask. When the hit collider's parent carries an enabled ItemStatus, that item becomes the
 * selection and its name, detail and keep-cool icon are shown; any other outcome closes the panel.
 * Picking a new item rebuilds the sibling KeyGuideUi's hints according to whether the player is
 * holding something. Opening and closing raise events for listeners. The player's grabber is
 * cached once the game manager and player object exist.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 照準内にあるアイテムの情報表示管理用
/// </summary>
public class ItemDetailUi : MonoBehaviour
{
    [Header("Status")]
    public bool isShow;									// Uiを表示中であるかどうか
    [SerializeField] private ItemStatus selectedItemStatus;// 現在選択中のアイテム詳細
    [Header("References")]
    [SerializeField] private GameObject itemStatusUi;	// 表示用Ui
    [SerializeField] private Image keepCoolImage;		// 保冷有効を示すImage
    [SerializeField] private TMPro.TextMeshProUGUI itemStatusText;// 表示用Uiのテキスト
    [SerializeField] private LayerMask layerMask;		// 照準判定に参照するレイヤーマスク
    private KeyGuideUi keyGuideUi;
    private PlayerGrabber playerGrabber;
    public ItemStatus SelectedItemStatus => selectedItemStatus;
    public event Action<ItemDetailUi> OnItemStatusUiOpened;
    public event Action<ItemDetailUi> OnItemStatusUiClosed;
    /// <summary>
    /// Runs as a coroutine so it can wait for the player before caching the grabber. Until then the
    /// grabber is null, and the two guide methods fetch it themselves.
    /// </summary>
    private IEnumerator Start()
    {
        isShow = false;
        itemStatusUi.SetActive(false);
        keepCoolImage.enabled = false;
        keyGuideUi = GetComponent<KeyGuideUi>();
        yield return new WaitUntil(() => SingletonMonoBehaviour<ActiveGameManager>.Instance != null &&
            SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject != null);
        playerGrabber = SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>();
    }
    private void Update()
    {
        Transform cameraTransform = Camera.main.transform;
        //カメラから照射する光線を作成
        Ray ray = new(cameraTransform.position, cameraTransform.forward);
        if (Physics.Raycast(ray, out RaycastHit hit, 2.5f, layerMask))
        {
            // A collider without a parent has nowhere to carry an ItemStatus, so the selection is
            // dropped and the panel closed.
            if (hit.collider.transform.parent == null)
            {
                selectedItemStatus = null;
                CloseItemStatusUi();
                return;
            }
            // ItemStatus is read from the collider's parent, so an item's colliders must sit on
            // child objects of the item.
            ItemStatus itemStatus = hit.collider.transform.parent.GetComponent<ItemStatus>();
            if (itemStatus != null && itemStatus.isEnable)
            {
                SetSelectedItemStatus(itemStatus);
            }
            else
            {
                CloseItemStatusUi();
            }
        }
        else
        {
            CloseItemStatusUi();
        }
    }
    public void SetSelectedItemStatus(ItemStatus itemStatus)
    {
        if (playerGrabber == null)
        {
            playerGrabber = SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>();
        }
        // The key guide is rebuilt only when the selection changes; for the same item it stays
        // unchanged until UpdateSelectedItemStatus is called.
        if (selectedItemStatus == null || selectedItemStatus != itemStatus)
        {
            //キーガイドを更新
            UpdateKeyGuide(itemStatus);
        }
        keepCoolImage.enabled = itemStatus.IsKeepCool;
        // Same item as before: only the text is refreshed, so the open event is not raised again
        // every frame.
        if (selectedItemStatus == itemStatus)
        {
            itemStatusText.SetTextAndFont(selectedItemStatus.Name + Environment.NewLine + selectedItemStatus.Detail);
            return;
        }
        if (isShow && selectedItemStatus == itemStatus)
        {
            return;
        }
        // Switching straight from one item to another also reaches here, so OnItemStatusUiOpened
        // fires again without a close in between.
        isShow = true;
        selectedItemStatus = itemStatus;
        itemStatusText.SetTextAndFont(selectedItemStatus.Name + Environment.NewLine + selectedItemStatus.Detail);
        itemStatusUi.SetActive(true);
        OnItemStatusUiOpened?.Invoke(this);
    }
    public void UpdateKeyGuide(ItemStatus itemStatus)
    {
        if (playerGrabber == null)
        {
            playerGrabber = SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>();
        }
        // While the player holds something, the interact hint uses the grabbed-item variants of
        // the flags and text.
        if (!playerGrabber.IsItemGrabbed)
        {
            keyGuideUi.SetActiveInteractGuide(itemStatus.IsInteractable);
            if (itemStatus.IsInteractable)
            { keyGuideUi.SetInteractGuideText(itemStatus.InteractText); }
        }
        else
        {
            keyGuideUi.SetActiveInteractGuide(itemStatus.IsInteractableIfItemGrabbed);
            if (itemStatus.IsInteractableIfItemGrabbed)
            { keyGuideUi.SetInteractGuideText(itemStatus.InteractTextIfItemGrabbed); }
        }
        keyGuideUi.SetActiveSubInteractGuide(itemStatus.IsSubInteractable);
        if (itemStatus.IsSubInteractable)
        { keyGuideUi.SetSubInteractGuideText(itemStatus.SubInteractText); }
        keyGuideUi.SetActiveCancelInteractGuide(itemStatus.IsCancelInteractable);
        if (itemStatus.IsCancelInteractable)
        { keyGuideUi.SetCancelInteractGuideText(itemStatus.CancelInteractText); }
        // All grab hints are hidden while an item is held, whatever the item's grab flags say.
        if (playerGrabber.IsItemGrabbed)
        {
            keyGuideUi.SetActiveGrabGuide(false);
            keyGuideUi.SetActiveGrabAllGuide(false);
            keyGuideUi.SetActiveGrabSubInteractGuide(false);
        }
        else
        {
            keyGuideUi.SetActiveGrabGuide(itemStatus.IsGrabbable);
            keyGuideUi.SetActiveGrabAllGuide(itemStatus.IsGrabbableAll);
            keyGuideUi.SetActiveGrabSubInteractGuide(itemStatus.IsGrabbableSubInteract);
        }
    }
    public void CloseItemStatusUi()
    {
        // Returning when already hidden means the per-frame miss path raises OnItemStatusUiClosed
        // only once.
        if (!isShow) { return; }
        isShow = false;
        selectedItemStatus = null;
        keyGuideUi.CloseAll();
        itemStatusUi.SetActive(false);
        OnItemStatusUiClosed?.Invoke(this);
    }
    public void UnsetSelectedItem()
    {
        if (selectedItemStatus == null) { return; }
        selectedItemStatus = null;
        CloseItemStatusUi();
        // Also closes the key guide here, because CloseItemStatusUi skips that step when the panel
        // is already hidden.
        keyGuideUi.CloseAll();
    }
    public void UpdateSelectedItemStatus()
    {
        // Lets callers refresh the hints after the grab state changes, since SetSelectedItemStatus
        // skips the refresh for an unchanged item.
        if (selectedItemStatus == null) { return; }
        UpdateKeyGuide(selectedItemStatus);
    }
}
