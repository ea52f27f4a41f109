/*
 * Models one rice ball the player builds by adding a single filling or seasoning and then wrapping
 * it in nori. Held items are matched by their ToolData reference. OnPointed shows the guide key
 * for the held item, and Interact applies it. Once the first filling or sesame salt is added,
 * orderMenuItem is set and IsCookInProgress becomes true, which blocks a second addition. SetNori
 * sets isComplete, after which only a pack can take the rice ball. Soy sauce on a plain ball
 * replaces it with a yaki onigiri prefab, and releasing a plain ball onto a cooking area shows a
 * hint to add soy sauce.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BaseOnigiri : InteractableBase
{
    /// <summary>
    /// True once a filling or seasoning has chosen a menu item but nori has not yet completed the
    /// ball. For example, after ume is added, orderMenuItem is set and isComplete is false, so this
    /// is true. After SetNori it is false again because isComplete is true.
    /// </summary>
    public bool IsCookInProgress => !isComplete && orderMenuItem != null;

    /// <summary>
    /// Selects which of the four base models SetOnigiriObj shows. Fillings are separate objects
    /// layered on top, not model types.
    /// </summary>
    private enum OnigiriModelType
    {
        Normal,
        NormalWithNori,
        SesamiSalt,
        SesamiSaltWithNori,
    }

    /// <summary>
    /// isComplete uses the anti-cheat obscured bool, but it is read and assigned like a plain bool
    /// throughout the class.
    /// </summary>
    [Header("Status")]
    public ObscuredBool isComplete;      // 出来上がっているか

    /// <summary>
    /// Null until sesame salt, a filling or nori is applied. It is read by IsCookInProgress as the
    /// marker that a recipe has been chosen, and it supplies the display name key at the end of
    /// Interact.
    /// </summary>
    public OrderMenuItem orderMenuItem;

    /// <summary>
    /// Exactly one of these four models is meant to be active at a time. Start shows the plain
    /// model, SetOnigiriObj picks one, and SetNori swaps plain or sesame to its nori variant.
    /// </summary>
    [Header("Settings")]
    [SerializeField] private GameObject normalOnigiri;              // 普通のおにぎり
    [SerializeField] private GameObject normalOnigiriWithNori;      // 海苔が巻いてある普通のおにぎり
    [SerializeField] private GameObject sesamiSaltOnigiri;          // ゴマが乗っているおにぎり
    [SerializeField] private GameObject sesamiSaltOnigiriWithNori;  // 海苔が巻いてあるゴマが乗っているおにぎり

    /// <summary>
    /// Nori can come as a single sheet, a stack or a bag, and each source is consumed differently
    /// in Interact.
    /// </summary>
    [SerializeField] private ToolData noriSheetToolData;
    [SerializeField] private ToolData noriStackToolData;
    [SerializeField] private ToolData noriBagToolData;

    [SerializeField] private ToolData sesamiSaltBottleToolData;

    /// <summary>
    /// Loose ingredient pieces are consumed by destroying the held item.
    /// </summary>
    [SerializeField] private ToolData umePieceToolData;
    [SerializeField] private ToolData syakePieceToolData;
    [SerializeField] private ToolData mentaikoPieceToolData;
    [SerializeField] private ToolData ebitenToolData;
    [SerializeField] private ToolData konbuPieceToolData;

    [SerializeField] private ToolData soySaucePotToolData;

    /// <summary>
    /// Tray versions are consumed by taking one unit from their IStackableItem instead of
    /// destroying the tray.
    /// </summary>
    [SerializeField] private ToolData umeWithTrayToolData;
    [SerializeField] private ToolData syakeWithTrayToolData;
    [SerializeField] private ToolData mentaikoWithTrayToolData;
    [SerializeField] private ToolData konbuWithTrayToolData;

    [Header("Prefab")]
    [SerializeField] private GameObject yakiOnigiriPf;

    /// <summary>
    /// These objects show the added filling on top of the base model. Each Interact branch
    /// activates one of them, and SetNori hides them again when wrapping.
    /// </summary>
    [Header("Guzai")]
    [SerializeField] private GameObject umeObj;
    [SerializeField] private GameObject syakeObj;
    [SerializeField] private GameObject mentaikoObj;
    [SerializeField] private GameObject ebitenObj;
    [SerializeField] private GameObject konbuObj;

    [Header("Audio")]
    [SerializeField] private AudioClip soysauceSound;

    /// <summary>
    /// grabbableItem is this rice ball's own grab component and is distinct from the grabbedItem
    /// parameter, which is whatever the player currently holds.
    /// </summary>
    private GrabbableItem grabbableItem;
    private ItemStatus itemStatus;

    /// <summary>
    /// Components are cached here because Awake runs before OnEnable, so grabbableItem already
    /// exists when the release handler is subscribed.
    /// </summary>
    private void Awake()
    {
        grabbableItem = GetComponent<GrabbableItem>();
        itemStatus = GetComponent<ItemStatus>();
    }

    /// <summary>
    /// The release handler is subscribed while enabled so that dropping this rice ball triggers
    /// HandleReleased.
    /// </summary>
    private void OnEnable()
    {
        if (grabbableItem != null)
        {
            grabbableItem.OnReleased += HandleReleased;
        }
    }

    private void OnDisable()
    {
        if (grabbableItem != null)
        {
            grabbableItem.OnReleased -= HandleReleased;
        }
    }

    /// <summary>
    /// Sets the starting look: the plain model with every filling object hidden, including the
    /// tempura.
    /// </summary>
    private void Start()
    {

        normalOnigiri.SetActive(true);
        normalOnigiriWithNori.SetActive(false);
        sesamiSaltOnigiri.SetActive(false);
        sesamiSaltOnigiriWithNori.SetActive(false);

        umeObj.SetActive(false);
        syakeObj.SetActive(false);
        mentaikoObj.SetActive(false);
        ebitenObj.SetActive(false);
        konbuObj.SetActive(false);
    }

    /// <summary>
    /// Picks the hint key for the held item. Ingredients, sesame salt and soy sauce are offered
    /// only while no recipe is chosen, but nori is offered whenever the ball is incomplete. The
    /// logic mirrors the conditions in Interact.
    /// </summary>
    public override void OnPointed(GrabbableItem grabbedItem = null)
    {
        base.OnPointed(grabbedItem);
        // The key is cleared first so that a stale hint from a previously held item never remains
        // when nothing below matches.
        itemStatus.InteractKeyIfItemGrabbed = "";

        if (grabbedItem == null)
        {
            return;
        }

        // A finished rice ball only reacts to a pack, so every other held item gets no hint.
        if (isComplete)
        {
            if (grabbedItem.TryGetComponent<OnigiriPack>(out var onigiriPack))
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
        }
        else
        {
            if (grabbedItem.TryGetComponent<ToolItemBase>(out var item))
            {
                if (item.ToolData == sesamiSaltBottleToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == umePieceToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == syakePieceToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == mentaikoPieceToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == ebitenToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == konbuPieceToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == umeWithTrayToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == syakeWithTrayToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == mentaikoWithTrayToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == konbuWithTrayToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_ingredient";
                }
                else if (item.ToolData == noriSheetToolData)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.wrap";
                }
                else if (item.ToolData == noriStackToolData)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.wrap";
                }
                else if (item.ToolData == noriBagToolData)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.wrap";
                }
                else if (item.ToolData == soySaucePotToolData && !IsCookInProgress)
                {
                    itemStatus.InteractKeyIfItemGrabbed = "guide.add_soysauce";
                }
            }
        }
    }

    /// <summary>
    /// Applies the held item to this rice ball. Pack handling comes first, then everything else is
    /// applied only to an incomplete ball. The end of the method copies the chosen menu item's name
    /// key into the item status.
    /// </summary>
    public override void Interact(GrabbableItem grabbedItem = null)
    {
        base.Interact(grabbedItem);
        if (grabbedItem == null) return;

        // おにぎりパック
        if (grabbedItem.TryGetComponent<OnigiriPack>(out var onigiriPack))
        {
            // The pack checks run before the completion check, so holding a pack over an
            // unfinished ball shows the not-complete message rather than doing nothing.
            if (onigiriPack.IsInOnigiri)
            {
                return;
            }

            if (onigiriPack.isClose)
            {
                DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.pack_is_close"));
                return;
            }


            if (!isComplete)
            {
                DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.onigiri_not_complete"));
                return;
            }
            // Release of the pack is disabled for 0.06 so that it stays in hand while it takes the
            // rice ball.
            onigiriPack.GetComponent<GrabbableItem>().DisableRelease(0.06f);
            // Control is handed to the pack with this rice ball's own grab component, so the pack
            // performs the insertion.
            onigiriPack.Interact(grabbableItem);
            return;
        }



        // ここから下は未完成のおにぎりに対する処理
        if (isComplete) return;


        // Well-cooked salmon and mentaiko fillets are refused with a message pointing to the
        // ingredient tray, so they are never placed directly. Salmon that is not well cooked falls
        // through to the tool checks.
        if (grabbedItem.TryGetComponent<SyakeKirimi>(out var syakeKirimi) && syakeKirimi.cookableItem != null && syakeKirimi.cookableItem.IsGoodCookRate)
        {
            DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.into_ingredient_tray"));
            return;
        }

        if (grabbedItem.TryGetComponent<MentaikoFillet>(out var mentaikoFillet))
        {
            DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.into_ingredient_tray"));
            return;
        }

        if (grabbedItem.TryGetComponent<ToolItemBase>(out var toolItemBase))
        {
            if (toolItemBase.ToolData == sesamiSaltBottleToolData && !IsCookInProgress)
            {
                var sesamiSaltBottle = toolItemBase.GetComponent<ToolSesamiSalt>();

                if (sesamiSaltBottle.IsEmpty)
                {
                    DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.no_amount"));
                    return;
                }

                // Sesame salt changes the base model instead of adding a filling object. It also
                // sets orderMenuItem, so no filling can be added afterwards.
                SetOnigiriObj(OnigiriModelType.SesamiSalt);
                sesamiSaltBottle.Use();
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Gomashio);
            }
            else if (toolItemBase.ToolData == soySaucePotToolData && !IsCookInProgress)
            {
                var soySaucePot = toolItemBase.GetComponent<SoySaucePot>();

                if (soySaucePot.IsEmpty)
                {
                    DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.no_amount"));
                    return;
                }

                // Soy sauce is only accepted while orderMenuItem is null, so only a plain ball
                // becomes a yaki onigiri. SwapToYakiOnigiri destroys this object.
                grabbedItem.DisableRelease(0.06f);
                soySaucePot.AddAmount(-1);
                SwapToYakiOnigiri();
            }
            else if (toolItemBase.ToolData == umePieceToolData && !IsCookInProgress)
            {
                umeObj.SetActive(true);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Ume);
                // The piece is force-released at its current pose before it is destroyed, so the
                // hand is freed first.
                grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
                grabbedItem.Destroy();
                // Grabbing of this rice ball is blocked for 0.06 right after an ingredient is
                // applied.
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == syakePieceToolData && !IsCookInProgress)
            {
                syakeObj.SetActive(true);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Syake);
                grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
                grabbedItem.Destroy();
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == mentaikoPieceToolData && !IsCookInProgress)
            {
                mentaikoObj.SetActive(true);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Mentaiko);
                grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
                grabbedItem.Destroy();
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == ebitenToolData && !IsCookInProgress)
            {
                // Tempura must be cooked to a good rate. Otherwise its own bad-cook message key is
                // shown and nothing is added.
                var cookableItem = toolItemBase.GetComponent<CookableItem>();
                if (cookableItem == null || !cookableItem.IsGoodCookRate)
                {
                    DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText(cookableItem.BadCookMsgKey));
                    return;
                }

                ebitenObj.SetActive(true);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Tenmusu);
                grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
                grabbedItem.Destroy();
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == konbuPieceToolData && !IsCookInProgress)
            {
                konbuObj.SetActive(true);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Konbu);
                grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
                grabbedItem.Destroy();
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == umeWithTrayToolData && !IsCookInProgress)
            {
                umeObj.SetActive(true);
                // Tray branches play this rice ball's grab sound as feedback and remove one unit
                // from the tray, leaving the tray in hand.
                SoundManager.Instance.PlayOneShot(grabbableItem.grabSound);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Ume);
                grabbedItem.GetComponent<IStackableItem>().AddAmount(-1);
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == syakeWithTrayToolData && !IsCookInProgress)
            {
                syakeObj.SetActive(true);
                SoundManager.Instance.PlayOneShot(grabbableItem.grabSound);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Syake);
                grabbedItem.GetComponent<IStackableItem>().AddAmount(-1);
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == mentaikoWithTrayToolData && !IsCookInProgress)
            {
                mentaikoObj.SetActive(true);
                SoundManager.Instance.PlayOneShot(grabbableItem.grabSound);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Mentaiko);
                grabbedItem.GetComponent<IStackableItem>().AddAmount(-1);
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == konbuWithTrayToolData && !IsCookInProgress)
            {
                konbuObj.SetActive(true);
                SoundManager.Instance.PlayOneShot(grabbableItem.grabSound);
                orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Konbu);
                grabbedItem.GetComponent<IStackableItem>().AddAmount(-1);
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == noriSheetToolData)
            {
                // Each nori source wraps through SetNori. A sheet is destroyed, while a stack or
                // bag loses one unit.
                SetNori();
                grabbedItem.Destroy();
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == noriStackToolData)
            {
                SetNori();
                grabbedItem.GetComponent<NoriStack>().AddAmount(-1);
                grabbableItem.DisableGrabbing(0.06f);
            }
            else if (toolItemBase.ToolData == noriBagToolData)
            {
                SetNori();
                toolItemBase.GetComponent<NoriBag>().AddAmount(-1);
                grabbableItem.DisableGrabbing(0.06f);
            }
        }

        // Because this check runs after every branch, an unmatched tool leaves the name key as it
        // already was.
        if (orderMenuItem != null)
        {
            itemStatus.NameKey = orderMenuItem.itemNameKey;
        }
    }

    /// <summary>
    /// おにぎりを焼きおにぎりに切り替える
    /// </summary>
    public void SwapToYakiOnigiri()
    {
        // Replaces this rice ball with a yaki onigiri at the same position and rotation. If the
        // player was holding the old ball, they end up holding the new one.
        SoundManager.Instance.PlayOneShot(soysauceSound);
        var yakiOnigiri = Instantiate(yakiOnigiriPf, transform.position, transform.rotation);
        // The grabbed state is read before ForceRelease, which clears the hold, so it must be
        // captured first.
        var isGrabbed = grabbableItem.isGrabbed;

        // The old ball is released at the new object's pose, and then the new object is grabbed in
        // its place.
        grabbableItem.ForceRelease(yakiOnigiri.transform.position, yakiOnigiri.transform.rotation);
        if (isGrabbed)
        {
            yakiOnigiri.GetComponent<GrabbableItem>().ForceGrabbing(false);
        }
        grabbableItem.Destroy();
    }




    /// <summary>
    /// おにぎりの見た目を変える
    /// </summary>
    private void SetOnigiriObj(OnigiriModelType type)
    {
        // Activates exactly the model matching type and deactivates the other three.
        normalOnigiri.SetActive(type == OnigiriModelType.Normal);
        normalOnigiriWithNori.SetActive(type == OnigiriModelType.NormalWithNori);
        sesamiSaltOnigiri.SetActive(type == OnigiriModelType.SesamiSalt);
        sesamiSaltOnigiriWithNori.SetActive(type == OnigiriModelType.SesamiSaltWithNori);
    }


    /// <summary>
    /// Hides the ume, syake, mentaiko and konbu objects, calling SetActive only on those currently
    /// active.
    /// </summary>
    private void InactivateIngredients()
    {
        if (umeObj.activeSelf)
        {
            umeObj.SetActive(false);
        }
        if (syakeObj.activeSelf)
        {
            syakeObj.SetActive(false);
        }
        if (mentaikoObj.activeSelf)
        {
            mentaikoObj.SetActive(false);
        }
        if (konbuObj.activeSelf)
        {
            konbuObj.SetActive(false);
        }
    }

    /// <summary>
    /// Completes the rice ball. A plain or sesame model is swapped to its nori version, and if
    /// neither is active the models stay unchanged. A ball with nothing added becomes the Plain
    /// menu item. Filling objects are then hidden and isComplete is set, which makes Interact
    /// accept only packs from then on.
    /// </summary>
    public void SetNori()
    {
        if (normalOnigiri.activeSelf)
        {
            normalOnigiri.SetActive(false);
            normalOnigiriWithNori.SetActive(true);
        }
        else if (sesamiSaltOnigiri.activeSelf)
        {
            sesamiSaltOnigiri.SetActive(false);
            sesamiSaltOnigiriWithNori.SetActive(true);
        }

        if (orderMenuItem == null)
        {
            orderMenuItem = CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.Plain);
        }

        InactivateIngredients();
        isComplete = true;

        SoundManager.Instance.PlayOneShot(ResourceManager.Instance.GetNoriSound());
        // Raises the "wrap_nori" interaction event for listeners elsewhere.
        GameEventCenter.TriggerInteracted("wrap_nori");
    }

    /// <summary>
    /// Gives a soy sauce hint when a plain ball is dropped onto a cooking area, but only once the
    /// shop level has reached the yaki onigiri unlock level.
    /// </summary>
    private void HandleReleased()
    {
        if (isComplete) return;
        if (IsCookInProgress) return;
        if (SaveDataBridge.ShopLv < CustomerOrderManager.Instance.GetOrderMenuItemByOnigiriType(OnigiriType.YakiOnigiri).unlockShopLevel) return;

        // The ray starts 0.01 above the pivot and reaches 0.02 down. With the pivot at y 1.00, it
        // covers y 1.01 to 0.99, so only a surface right at the ball's base counts.
        if (Physics.Raycast(new Ray(transform.position + Vector3.up * 0.01f, Vector3.down), out var hit, 0.02f))
        {
            if (hit.collider.TryGetComponent<CookingAreaBase>(out var cookingArea))
            {
                DialogManager.Instance.ShowCenterMsg(ResourceManager.Instance.localizeData.GetLocalizedText("msg.apply_soy_sauce"));
                return;
            }
        }
    }

}
