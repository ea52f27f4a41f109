/*
 * Tray that holds fried items at fixed slots and can be stacked with another empty tray. PlaceItem
 * puts an item on the first slot with no placed item nearby and registers it with
 * GrabbableItemToChild. When the player holds an empty tray over this empty tray, both trays are
 * destroyed and a stack prefab with amount 2 takes their place. The prompt and the child collider
 * are reset each time the tray is pointed at.
 */
using UnityEngine;

public class FriedFoodTray : InteractableBase
{
    [SerializeField] private Transform[] placePositionTfs;
    [SerializeField] private GrabbableItemToChild grabbableItemToChild;
    [SerializeField] private Collider grabbableItemToChildCol;

    private ItemStatus itemStatus;

    /// <summary>
    /// A slot counts as occupied when a placed item lies within 0.08 units of it.
    /// </summary>
    private const float PLACE_ENABLE_DISTANCE = 0.08f;

    void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
    }

    public bool IsFullItem => GetPlaceEnableIndex() == -1;
    public bool IsEmpty => grabbableItemToChild.PlacedItemCount == 0;

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);

        // Reset first so a prompt or disabled collider from an earlier pointing does not linger.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        grabbableItemToChildCol.enabled = true;

        if (playerGrabbedItem == null)
            return;

        // Stacking is offered only onto an empty tray.
        if (IsEmpty == false)
            return;

        if (playerGrabbedItem.TryGetComponent<FriedFoodTray>(out var tray))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
            grabbableItemToChildCol.enabled = false; // 重ねるときにトレイを掴めないようにするため、Colliderを無効化
            return;
        }
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        base.Interact(playerGrabbedItem);

        if (playerGrabbedItem == null)
            return;

        if (playerGrabbedItem.TryGetComponent<FriedFoodTray>(out var tray))
        {
            if (IsEmpty == false)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.tray_not_empty"));
                // Release of the held tray is blocked for 0.06 s after this refusal.
                playerGrabbedItem.DisableRelease(0.06f);
                return;
            }

            if (tray.IsEmpty == false)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.tray_not_empty"));
                return;
            }

            //プレイヤーが持ってるものを削除
            playerGrabbedItem.Destroy();

            //重なったトレイを生成
            var newTray = Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.friedFoodTrayStackPf, this.transform.position, transform.rotation);
            var trayStack = newTray.GetComponent<FriedFoodTrayStack>();
            // The amount 2 counts this tray and the held one.
            trayStack.SetAmount(2);

            // Uses this tray's release sound, played before the tray is destroyed.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(GetComponent<GrabbableItem>().releaseSound);

            //この下のトレイを削除
            Destroy(this.gameObject);
            return;
        }
    }

    public void PlaceItem(GrabbableItem item)
    {
        if (item == null)
            return;

        // Precondition: a free slot exists (IsFullItem is false); otherwise this is -1, which is
        // outside placePositionTfs.
        int placeIndex = GetPlaceEnableIndex();


        item.transform.SetPositionAndRotation(placePositionTfs[placeIndex].position, placePositionTfs[placeIndex].rotation);

        // Released with no sound and no downward raycast, because the next line registers it with
        // this tray directly.
        item.Release(true, false);

        grabbableItemToChild.AddPlacedItem(item.gameObject);

        // KorokkeSingle専用。90度回転
        if (item.TryGetComponent<KorokkeSingle>(out var korokkeSingle))
        {
            // Turned about world up after it has been positioned on the slot.
            item.transform.Rotate(Vector3.up * 90f, Space.World);
        }

    }

    private int GetPlaceEnableIndex()
    {
        // Slots are checked in array order, so the lowest free index wins; for example, if slot 0
        // has an item 0.01 away and slot 1's nearest item is 0.2 away, 1 is returned.
        for (int i = 0; i < placePositionTfs.Length; i++)
        {
            var distance = grabbableItemToChild.GetNearestPlacedItemDistance(placePositionTfs[i].position);

            if (distance > PLACE_ENABLE_DISTANCE) //上に物がない場合はそこへ置く
                return i;
        }

        return -1;
    }
}
