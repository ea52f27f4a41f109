/*
 * Lets a cooked side dish be dropped into a side-dish pack the player is holding. OnPointed offers
 * a put-in prompt only when the hand holds a SideMenuPack. Interact runs the same refusal checks
 * as the pack: complete, closed lid, different item, badly cooked. It then hands this object's own
 * GrabbableItem to the pack's Interact, which does the actual insertion.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SideMenu : InteractableBase
{
    /// <summary>
    /// Compared by reference with the pack's stored item, so a pack that already holds a dish only
    /// accepts side dishes with the same OrderMenuItem instance.
    /// </summary>
    public OrderMenuItem orderMenuItem;
    public ObscuredBool isReady = false;

    private ItemStatus itemStatus;
    private CookableItem cookableItem;
    private GrabbableItem grabbableItem;

    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        cookableItem = GetComponent<CookableItem>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     指差し時の処理.
    /// </summary>
    /// <param name="grabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        // 表示の基本設定を初期化.
        base.OnPointed(grabbedItem);
        // Cleared first so a prompt from an earlier pointing does not remain when the hand is
        // empty or holds something else.
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (grabbedItem == null)
        {
            return;
        }
        // サイドメニューを指差し状態で、手にサイドメニュパックを持っている場合の表示
        if (grabbedItem.TryGetComponent<SideMenuPack>(out SideMenuPack sideMenuPack))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     インタラクト時の処理.
    /// </summary>
    /// <param name="grabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null)
        {
            return;
        }
        //手に持ってるオブジェクトがサイドメニュパックの場合.
        if (grabbedItem.TryGetComponent<SideMenuPack>(out SideMenuPack sideMenuPack))
        {
            // A full pack is refused silently, before the closed-lid check, so a complete closed
            // pack shows no message.
            if (sideMenuPack.IsComplete)
            {
                return;
            }
            if (sideMenuPack.isClose)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.pack_is_close"));
                return;
            }
            //パックのアイテム種類と違う場合.
            if (sideMenuPack.OrderMenuItem != null && sideMenuPack.OrderMenuItem != orderMenuItem)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.different_item_in_pack"));
                return;
            }
            //サイドメニューが不合格な場合.
            if (!cookableItem.IsGoodCookRate)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText((cookableItem.BadCookMsgKey)));
                return;
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(grabbableItem.releaseSound);
            // After the held pack's release is blocked, passing this object's own grabbableItem
            // makes the pack's Interact take its SideMenu branch, which repeats these checks,
            // counts the dish and destroys this object.
            sideMenuPack.GetComponent<GrabbableItem>().DisableRelease();
            //サイドメニュパックにアイテムインタラクト処理.
            sideMenuPack.Interact(grabbableItem);
        }

    }
}
