/*
 * Models a lidded side-dish pack that is filled with one kind of side dish, closed and then
 * bagged. Interact branches on what the player holds: a side dish is counted in and shown, an
 * empty pack merges with this one into a new stack, a stack absorbs this pack, and a paper bag
 * takes the pack once it is complete and closed. SubInteract toggles the lid through OpenPack and
 * ClosePack, which swap meshes, colliders and the secondary prompt. Closing a complete pack checks
 * for an achievement. The lid state is written to and restored from SavableObject through the
 * events wired in OnEnable.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SideMenuPack : InteractableBase
{
    /// <summary>
    /// Count of side dishes put in so far; IsComplete compares it with the stored item's
    /// needAmount.
    /// </summary>
    public ObscuredInt amount = 0;
    [Header("Status")]
    public ObscuredBool isClose;

    /// <summary>
    /// Null until the first side dish goes in; after that it fixes which kind of dish the pack
    /// accepts and makes IsInItem true.
    /// </summary>
    [SerializeField]
    private OrderMenuItem orderMenuItem;

    [Header("Settings")]
    [SerializeField]
    private GameObject packOpenObj;
    [SerializeField]
    private GameObject packCloseObj;
    [SerializeField]
    private GameObject openColliderObj;
    [SerializeField]
    private GameObject closeColliderObj;

    [Header("Ingredient Settings")]
    [SerializeField]
    private OrderMenuItem korokkeOrderMenuItem;
    [SerializeField]
    private GameObject korokkeObj;
    [SerializeField]
    private OrderMenuItem ajifryOrderMenuItem;
    [SerializeField]
    private GameObject ajifryObj;
    [SerializeField]
    private OrderMenuItem ebitenOrderMenuItem;
    /// <summary>
    /// Each side type has its own display object; Ebiten uses an array so one more piece can be
    /// shown per dish counted.
    /// </summary>
    [SerializeField]
    private GameObject[] ebitenObjects;
    [SerializeField]
    private Transform ebitenGuideTf;

    [Header("Audio Settings")]
    [SerializeField]
    private AudioClip openSound;
    [SerializeField]
    private AudioClip closeSound;

    private SavableObject savableObject;
    private ItemStatus itemStatus;
    private GrabbableItem grabbableItem;

    public ObscuredBool IsInItem
    {
        get { return orderMenuItem != null; }
    }
    /// <summary>
    ///    具材が全て入ったかどうか.
    /// </summary>
    public ObscuredBool IsComplete
    {
        // False while the pack is empty; otherwise true once amount reaches needAmount, e.g.
        // needAmount 3 gives true at amount 3 and false at amount 2.
        get
        {
            if (orderMenuItem == null)
            {
                return false;
            }
            return amount >= orderMenuItem.needAmount;
        }
    }

    public OrderMenuItem OrderMenuItem
    {
        get { return orderMenuItem; }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     初期化処理.
    /// </summary>
    private void Awake()
    {
        savableObject = GetComponent<SavableObject>();
        itemStatus = GetComponent<ItemStatus>();
        grabbableItem = GetComponent<GrabbableItem>();

        // All dish visuals start hidden; only the SideMenu branch of Interact turns them on.
        korokkeObj.SetActive(false);
        ajifryObj.SetActive(false);
        for (int i = 0; i < ebitenObjects.Length; i++)
        {
            ebitenObjects[i].SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Subscribed here so the handlers come off in OnDisable; Unity runs Awake before OnEnable,
        // so savableObject is already set.
        savableObject.OnApplyState += ApplyState;
        savableObject.OnGetState += SetStateToSavable;
    }

    private void OnDisable()
    {
        if (savableObject != null)
        {
            savableObject.OnApplyState -= ApplyState;
            savableObject.OnGetState -= SetStateToSavable;
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     サブインタラクト時の処理.
    /// </summary>
    /// <param name="grabbedItem">プレイヤが手に持ってるアイテム情報.</param>
    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem);
        ToggleLid();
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
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;

        if (grabbedItem == null)
        {
            return;
        }
        // パックを指差し状態で、手にパックを持ってる場合の表示
        if (grabbedItem.TryGetComponent<SideMenuPack>(out SideMenuPack sideMenuPack))
        {
            // A held pack that already contains a dish gets no stacking prompt, matching Interact,
            // which refuses to stack used packs.
            if (sideMenuPack.IsInItem)
            {
                return;
            }
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
            return;
        }

        // パックを指差し状態で、手にスタックパックを持っている場合の表示
        if (grabbedItem.TryGetComponent<SideMenuPackStack>(out SideMenuPackStack sideMenuPackStack))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
            return;
        }
        // パックを指差し状態で、手にサイドメニューを持ってる場合の表示
        if (grabbedItem.TryGetComponent<SideMenu>(out SideMenu sideMenu))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
        // パックを指差し状態で、手に紙袋を持ってる場合の表示
        if (grabbedItem.TryGetComponent<PaperBag>(out PaperBag paperBag))
        {
            // The bag prompt appears only for a complete, closed pack, the same condition Interact
            // checks before bagging.
            if (IsComplete && isClose) 
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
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
        // 一つめのオブジェクトがサイドメニューの場合.
        if (grabbedItem.TryGetComponent<SideMenu>(out SideMenu sideMenu))
        {
            // Order of checks: a full pack is ignored silently, then a closed lid, a different
            // kind of dish and a badly cooked dish each show a message and stop.
            if (IsComplete)
            {
                return;
            }
            if (isClose)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.pack_is_close"));
                return;
            }
            //パックのアイテム種類と違う場合.
            if (orderMenuItem != null && orderMenuItem != sideMenu.orderMenuItem)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.different_item_in_pack"));
                return;
            }

            //サイドメニューが不合格な場合.
            if (sideMenu.TryGetComponent<CookableItem>(out CookableItem cookableItem) && !cookableItem.IsGoodCookRate)
            {
                // Unlike SideMenu.Interact, the CookableItem is looked up with TryGetComponent, so
                // a side dish without one skips the cook-rate check.
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText((cookableItem.BadCookMsgKey)));
                return;
            }

            // Assigned on every insertion but only changes on the first, since the check above
            // rejects any other item once one is set; the holder component receives the same item.
            orderMenuItem = sideMenu.orderMenuItem;
            GetComponent<OrderMenuItemHolder>().menuItem = orderMenuItem;

            itemStatus.DetailKey = "tool.sidemenu_pack.detail";
            itemStatus.Param1 = SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(orderMenuItem.itemNameKey);

            // Incremented only after every check has passed, so amount counts accepted dishes
            // only.
            amount++;
            switch (orderMenuItem.sideType)
            {
                case SideType.Korokke:
                    korokkeObj.SetActive(true);
                    break;
                case SideType.Ajifry:
                    ajifryObj.SetActive(true);
                    break;
                case SideType.Ebiten:
                    for (int i = 0; i < ebitenObjects.Length; i++)
                    {
                        // Shows the first amount pieces, e.g. amount 2 with three objects shows
                        // pieces 0 and 1 and hides piece 2.
                        ebitenObjects[i].SetActive(i < amount);
                        // Piece 0 is active after every Ebiten insertion, so the guide moves by
                        // -0.04 on z each time: after three dishes it sits 0.12 back from its
                        // start.
                        if (i == 0 && ebitenObjects[i].activeSelf)
                        {
                            ebitenGuideTf.localPosition += new Vector3(0, 0, -0.04f);
                        }
                    }
                    break;
            }

            // The inserted side dish object is released at its current pose and destroyed; the
            // pack keeps only the count and the visuals.
            grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
            grabbedItem.Destroy();
            // Grabbing of the pack is disabled only when its isGrabbed flag is false, so a pack
            // filled while held keeps grabbing enabled.
            if (!grabbableItem.isGrabbed)
            {
                grabbableItem.DisableGrabbing();
            }
            return;
        }

        // 一つめのオブジェクトがサイドメニューパックの場合.
        if (grabbedItem.TryGetComponent<SideMenuPack>(out SideMenuPack sideMenuPack))
        {
            // Either pack holding a dish blocks stacking, so only two empty packs merge.
            if (IsInItem || sideMenuPack.IsInItem)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_sidepack_is_used"));
                return;
            }
            grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
            grabbedItem.Destroy();

            //スタックパックを生成する.
            GameObject stackObj = Instantiate(SingletonMonoBehaviour<ResourceManager>.Instance.sidemenuPackStackPf, transform.position, transform.rotation);
            stackObj.GetComponent<SideMenuPackStack>().SetAmount(2);

            Destroy(gameObject);
            return;
        }

        // スタックパックを手に持った場合.
        if (grabbedItem.TryGetComponent<SideMenuPackStack>(out SideMenuPackStack sideMenuPackStack))
        {
            // A used pack cannot join a stack and is ignored without a message.
            if (IsInItem)
            {
                return;
            }
            // Full check, e.g. CurrentAmount 5 with MaxAmount 5 shows the full message and keeps
            // this pack.
            if (sideMenuPackStack.CurrentAmount >= sideMenuPackStack.MaxAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"));
                return;
            }
            grabbableItem.PlayGrabSound();
            // This pack joins the held stack as one more count and is then destroyed; the held
            // stack's release is blocked.
            sideMenuPackStack.AddAmount(1);
            grabbedItem.DisableRelease();

            Destroy(gameObject);
            return;
        }

        //手に持ってるオブジェクトが紙袋の場合.
        if (grabbedItem.TryGetComponent<PaperBag>(out PaperBag paperBag))
        {
            // Only a complete and closed pack can be bagged; anything else returns without a
            // message.
            if (!IsComplete || !isClose)
            {
                return;
            }
            if (paperBag.IsItemFull)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"));
                return;
            }
            // The bag receives this pack's own GrabbableItem, and release of the bag in hand is
            // blocked.
            paperBag.PutItemInBag(grabbableItem);
            grabbedItem.DisableRelease();
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     パックを開く処理.
    /// </summary>
    /// <param name="playSound">音を鳴らすかどうか</param>
    private void OpenPack(bool playSound = true)
    {
        isClose = false;
        packOpenObj.SetActive(true);
        packCloseObj.SetActive(false);
        openColliderObj.SetActive(true);
        closeColliderObj.SetActive(false);
        itemStatus.SubInteractKey = "tool.onigiri_pack_close";

        if (playSound)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(openSound);
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     パックを閉じる処理.
    /// </summary>
    /// <param name="playSound">音を鳴らすかどうか</param>
    private void ClosePack(bool playSound = true)
    {
        isClose = true;
        packOpenObj.SetActive(false);
        packCloseObj.SetActive(true);
        openColliderObj.SetActive(false);
        closeColliderObj.SetActive(true);

        // A complete pack gets no secondary prompt, matching ToggleLid, which refuses to reopen a
        // complete pack, so once complete and closed it stays closed.
        if (IsComplete)
        {
            itemStatus.SubInteractKey = "";
        }
        else
        {
            itemStatus.SubInteractKey = "tool.onigiri_pack_open";
        }

        if (playSound)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(closeSound);
        }
        // Runs on every close, including the silent close from ApplyState when a saved pack is
        // restored closed.
        CheckSteamAchievement();
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     保存されている情報をもとに状態を復元する.
    /// </summary>
    private void ApplyState()
    {
        // Only the lid state is restored here; passing false keeps the restore silent.
        isClose = !savableObject.IsOpen;
        if (isClose)
        {
            ClosePack(false);
        }
        else
        {
            OpenPack(false);
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     蓋の開閉を切り替える.
    /// </summary>
    private void ToggleLid()
    {
        if (isClose)
        {
            //サイドメニューが入っている状態では空けれないようにする.
            if (IsComplete)
            {
                return;
            }
            OpenPack();
        }
        else
        {
            ClosePack();
        }
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     セーブ直前に情報を渡す.
    /// </summary>
    private void SetStateToSavable()
    {
        savableObject.IsOpen = !isClose;
    }

    // ----------------------------------------------------------

    /// <summary>
    ///     Steamの実績をチェックして解除する.
    /// </summary>
    private void CheckSteamAchievement()
    {
        if (!IsComplete)
        {
            return;
        }
        // Reached only when complete, so orderMenuItem is non-null here.
        SingletonMonoBehaviour<SteamPlatform>.Instance.UnlockAchievement(orderMenuItem.steamAchievementKey);
    }
}
