/*
 * Models a rice-ball pack that takes one finished rice ball, closes with a labelled lid, and can
 * be merged into a pack stack or put into a paper bag. Interact branches on the held item's
 * component: a plain or grilled rice ball fills the pack through SetOrderMenuItem, another empty
 * pack or a pack stack turns this pack into stack count, and a paper bag takes this pack if it is
 * filled and closed. Whether the pack is filled is read from which rice-ball model is active. The
 * lid state lives in isClose and is mirrored, inverted, to SavableObject's IsOpen through the two
 * save callbacks.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;

public class OnigiriPack : InteractableBase
{
    /// <summary>
    /// isClose is true while the lid is shut. ToggleLid, ClosePack, OpenPack and ApplyState change
    /// it, and PaperBag accepts a filled pack only while it is true.
    /// </summary>
    [Header("Status")]
    public ObscuredBool isClose;

    /// <summary>
    /// Set by SetOrderMenuItem and null on an empty pack, which CheckSteamAchievement tests before
    /// using it.
    /// </summary>
    [SerializeField] OrderMenuItem orderMenuItem;

    [Header("Settings")]
    [SerializeField] GameObject nameLabelCanvas;
    [SerializeField] TextMeshProUGUI nameLabelText;

    [SerializeField] GameObject packOpenObj;
    [SerializeField] GameObject packCloseObj;
    [SerializeField] MeshRenderer packNameRenderer;

    [SerializeField] GameObject openColliderObj;
    [SerializeField] GameObject closeColliderObj;

    [SerializeField] GameObject normalOnigiriObj;
    [SerializeField] GameObject gomashioOnigiriObj;
    [SerializeField] GameObject yakiOnigiriObj;

    [SerializeField] GameObject ebitenObj;

    /// <summary>
    /// Each guide is disabled once the pack is filled, in both rice-ball branches of Interact.
    /// </summary>
    [SerializeField] ToolReleaseFixedPos[] disableReleasePosGuidesIfInOnigiri;

    [Header("YakiOnigiriSettings")]
    [SerializeField] ToolData yakiOnigiriToolData;

    [Header("Tenmusu Settings")]
    [SerializeField] OrderMenuItem tenmusuOrderMenuItem;

    [Header("Audio Setting")]
    [SerializeField] AudioClip setOnigiriSound;
    [SerializeField] AudioClip openSound;
    [SerializeField] AudioClip closeSound;

    /// <summary>
    /// Created in Start and reused by ClosePack to tint the label renderer, so closing a filled
    /// pack relies on Start having run.
    /// </summary>
    MaterialPropertyBlock matPropBlock;

    SavableObject savableObject;
    ItemStatus itemStatus;
    GrabbableItem grabbableItem;

    /// <summary>
    /// Filled state is read from the scene rather than stored: the pack counts as filled when any
    /// of the three rice-ball models is active, and only SetOrderMenuItem turns them on. The shrimp
    /// model does not count.
    /// </summary>
    public ObscuredBool IsInOnigiri
    {
        get
        {
            if (normalOnigiriObj.activeSelf ||
                gomashioOnigiriObj.activeSelf ||
                yakiOnigiriObj.activeSelf)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Fetched in Awake because OnEnable subscribes to its events, and Unity runs Awake before
    /// OnEnable and both before Start.
    /// </summary>
    private void Awake()
    {
        savableObject = GetComponent<SavableObject>();
    }

    private void OnEnable()
    {
        savableObject.OnApplyState += ApplyState;
        savableObject.OnGetState += SetStateToSavable;
    }

    private void OnDisable()
    {
        // The check skips unsubscribing when the component was not found.
        if (savableObject != null)
        {
            savableObject.OnApplyState -= ApplyState;
            savableObject.OnGetState -= SetStateToSavable;
        }
    }

    /// <summary>
    /// Every pack starts in the empty, open look: label hidden, open model and collider on, all
    /// rice-ball models off, and the close prompt offered.
    /// </summary>
    void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
        grabbableItem = GetComponent<GrabbableItem>();

        isClose = false;
        nameLabelCanvas.SetActive(false);
        nameLabelText.text = "";

        packOpenObj.SetActive(true);
        packCloseObj.SetActive(false);
        packNameRenderer.enabled = false;

        openColliderObj.SetActive(true);
        closeColliderObj.SetActive(false);

        itemStatus.SubInteractKey = "tool.onigiri_pack_close";

        normalOnigiriObj.SetActive(false);
        gomashioOnigiriObj.SetActive(false);
        yakiOnigiriObj.SetActive(false);

        matPropBlock = new MaterialPropertyBlock();
    }
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null)
        {
            return;
        }

        if (grabbedItem.TryGetComponent(out BaseOnigiri onigiri))
        {
            // The guards run in order: a filled pack ignores the rice ball silently, while a
            // closed pack and an unfinished rice ball each show a message.
            if (IsInOnigiri) { return; }

            if (isClose)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.onigiri_pack_is_close"), true);
                return;
            }

            if (onigiri.isComplete == false)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.onigiri_not_complete"), true);
                return;
            }

            // Grabbing of this pack is paused for 0.06 only when the pack is not already held.
            if (grabbableItem.isGrabbed == false)
            {
                grabbableItem.DisableGrabbing(0.06f);
            }

            // The menu item is copied before the rice ball is destroyed, and from then on the pack
            // carries it for the bag and the lane.
            SetOrderMenuItem(onigiri.orderMenuItem);
            grabbedItem.Destroy();

            // From here on the pack is flagged not to be saved.
            savableObject.IsDontSave = true;

            foreach (var guide in disableReleasePosGuidesIfInOnigiri)
            {
                guide.isDisable = true;
            }

            GameEventCenter.TriggerInteracted("onigiri_into_pack");

        }
        else if (grabbedItem.TryGetComponent(out YakiOnigiriBase yakiOnigiri))
        {
            if (IsInOnigiri) { return; }

            if (isClose)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.onigiri_pack_is_close"), true);
                return;
            }

            // A grilled rice ball is judged by its cook rate instead of isComplete, and the text
            // key for the refusal comes from the grillable item.
            var grillableItem = yakiOnigiri.GetComponent<GrillableItem>();

            if (grillableItem.IsGoodCookRate == false)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(grillableItem.BadCookMsgKey), true);
                return;
            }

            grabbableItem.DisableGrabbing(0.06f);

            SetOrderMenuItem(yakiOnigiri.orderMenuItem);
            grabbedItem.Destroy();

            savableObject.IsDontSave = true;

            foreach (var guide in disableReleasePosGuidesIfInOnigiri)
            {
                guide.isDisable = true;
            }
        }
        else if (grabbedItem.TryGetComponent(out OnigiriPack pack))
        {
            // Stacking needs both packs to be empty. Example: two empty packs become one
            // PackageStack of amount 2 at this pack's position and rotation, and both pack objects
            // are destroyed.
            if (IsInOnigiri || pack.IsInOnigiri)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_stack_pack_is_used"), true);
                return;
            }

            // The held pack is released where it is before it is destroyed.
            grabbedItem.ForceRelease(grabbedItem.transform.position, grabbedItem.transform.rotation);
            grabbedItem.Destroy();

            var packageStack = Instantiate(
                SingletonMonoBehaviour<ResourceManager>.Instance.packageStackPf,
                transform.position, transform.rotation).GetComponent<PackageStack>();

            packageStack.SetAmount(2);

            Destroy(gameObject);
        }
        else if (grabbedItem.TryGetComponent(out PackageStack packageStack))
        {
            if (IsInOnigiri) { return; }

            // A full stack refuses the pack. Otherwise the stack grows by one and this pack object
            // is removed, so for example 3 of a max of 5 becomes 4.
            if (packageStack.CurrentAmount >= packageStack.MaxAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"), true);
                return;
            }

            grabbableItem.PlayGrabSound();
            packageStack.AddAmount(1);

            // Release of the held stack is paused for 0.06.
            grabbedItem.DisableRelease(0.06f);
            Destroy(gameObject);
        }
        else if (grabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            // Only a filled, closed pack goes into the bag; in any other state nothing happens and
            // no message shows. The pack itself, not the held bag, is handed to PutItemInBag.
            if (IsInOnigiri && isClose == true)
            {
                if (paperBag.IsItemFull)
                {
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
                }
                else
                {
                    paperBag.PutItemInBag(grabbableItem);
                    grabbedItem.DisableRelease(0.06f);
                }
            }
        }
    }
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // The prompt is cleared first so a guide left from a previously held item does not linger;
        // each branch below may set it again.
        itemStatus.InteractKeyIfItemGrabbed = "";

        //ここから掴んでいるアイテム時のガイド表示処理

        if (grabbedItem == null) { return; }

        if (grabbedItem.TryGetComponent(out OnigiriPack pack))
        {
            // Place on top is offered only when neither pack is filled, matching the stacking rule
            // in Interact.
            if (pack.IsInOnigiri || IsInOnigiri) { return; }

            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
        }

        else if (grabbedItem.TryGetComponent(out PackageStack packageStack))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_on_top";
        }
        else if (grabbedItem.TryGetComponent(out BaseOnigiri onigiri))
        {
            if (IsInOnigiri) { return; }

            if (isClose == false)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
        }
        else if (grabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            // This matches the bag branch of Interact: the put-in guide shows only for a filled,
            // closed pack.
            if (isClose && IsInOnigiri == true)
            {
                itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            }
        }
    }
    public void SetOrderMenuItem(OrderMenuItem item)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(setOnigiriSound);

        orderMenuItem = item;
        // The item is also stored on OrderMenuItemHolder, which PaperBag reads to list the bag's
        // contents for the lane.
        GetComponent<OrderMenuItemHolder>().menuItem = item;

        // Each model is switched on or off from the item's type, and only an active model makes
        // IsInOnigiri true.
        normalOnigiriObj.SetActive(orderMenuItem.IsNormalOnigiriModel());
        gomashioOnigiriObj.SetActive(orderMenuItem.onigiriType == OnigiriType.Gomashio);
        yakiOnigiriObj.SetActive(orderMenuItem.onigiriType == OnigiriType.YakiOnigiri);

        // The shrimp topping shows only when the item is the same reference as the tenmusu menu
        // item.
        ebitenObj.SetActive(tenmusuOrderMenuItem == item);

        itemStatus.DetailKey = $"tool.onigiri_pack.detail";
        // Param1 fills the detail text with the item's localized name.
        itemStatus.Param1 = SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText(orderMenuItem.itemNameKey);
    }
    public void ClosePack(bool playSound = true)
    {
        isClose = true;
        nameLabelCanvas.SetActive(true);

        packOpenObj.SetActive(false);
        packCloseObj.SetActive(true);
        packNameRenderer.enabled = true;

        openColliderObj.SetActive(false);
        closeColliderObj.SetActive(true);

        // A filled pack loses its open prompt. This matches ToggleLid refusing to open it, so a
        // filled pack stays closed once it has been closed.
        if (IsInOnigiri)
        {
            itemStatus.SubInteractKey = "";
        }
        else
        {
            itemStatus.SubInteractKey = "tool.onigiri_pack_open";
        }

        if (IsInOnigiri)
        {
            nameLabelText.text = orderMenuItem.packLabelName;

            if (orderMenuItem != null)
            {
                // The label colour is set on this renderer alone through the property block under
                // _BaseColor, leaving the shared material untouched.
                matPropBlock.SetColor("_BaseColor", orderMenuItem.labelColor);
                packNameRenderer.SetPropertyBlock(matPropBlock);
            }
        }
        else
        {
            nameLabelText.text = "";
        }

        if (playSound == true)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(closeSound);
        }

        // Each time a filled pack that has a menu item is closed, it tries to unlock that item's
        // achievement.
        CheckSteamAchievement();
    }
    public void OpenPack(bool playSound = true)
    {
        isClose = false;
        // The label canvas is hidden on an open pack, as on a new one.
        nameLabelCanvas.SetActive(false);

        packOpenObj.SetActive(true);
        packCloseObj.SetActive(false);
        packNameRenderer.enabled = false;

        openColliderObj.SetActive(true);
        closeColliderObj.SetActive(false);
        itemStatus.SubInteractKey = "tool.onigiri_pack_close";

        if (playSound == true)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(openSound);
        }
    }
    public void ToggleLid()
    {
        if (isClose)
        {
            // A closed, filled pack cannot be reopened. An empty closed pack opens, and an open
            // pack of either kind closes.
            if (IsInOnigiri)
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
    private void ApplyState()
    {
        // The save holds IsOpen, the inverse of isClose, and the restore runs without sounds.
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
    private void SetStateToSavable()
    {
        // This runs when the save system asks for state, and writes the lid state as IsOpen.
        savableObject.IsOpen = !isClose;
    }
    private void CheckSteamAchievement()
    {
        if (orderMenuItem == null) { return; }

        if (IsInOnigiri == false) { return; }

        // An item with an empty key unlocks nothing.
        if (orderMenuItem.steamAchievementKey == string.Empty)
        {
            return;
        }

        SingletonMonoBehaviour<SteamPlatform>.Instance.UnlockAchievement(orderMenuItem.steamAchievementKey);
    }
}
