/*
 * Submit spot that accepts one paper bag with contents for its register lane while that lane has
 * an order in progress. Interact places the bag at the fixed release point, makes it ungrabbable
 * and locked, and sends its menu items to the lane. DestroyBag removes the bag. RecoveryBag makes
 * it grabbable and unlocked again, and Update then frees the spot once the player picks it up.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PaperBagSubmitPos : InteractableBase
{
    /// <summary>
    /// submittedPaperBag is non-null while a bag occupies the spot, and further bags are refused
    /// until it is cleared.
    /// </summary>
    [Header("Status")]
    public GameObject submittedPaperBag;

    [Header("Settings")]
    [SerializeField] RegisterLane targetLane;

    GrabbableItem bagGrabbableItem;
    ToolReleaseFixedPos toolReleaseFixedPos;
    ItemStatus itemStatus;

    private void Start()
    {
        itemStatus = GetComponent<ItemStatus>();
        toolReleaseFixedPos = GetComponent<ToolReleaseFixedPos>();
    }

    void Update()
    {
      // After RecoveryBag the spot stays occupied until the bag is actually grabbed. This check
      // and DestroyBag are the only places that free the spot.
      if(submittedPaperBag != null)
        {
            if(bagGrabbableItem.isGrabbed == true)
            {
                submittedPaperBag = null;
                bagGrabbableItem = null;
            }
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null)
        {
            return;
        }

        // The checks run in order: lane status, then a free spot, then a bag with contents. An
        // empty bag is ignored without a message.
        if (targetLane.CurrentStatus != LaneStatus.OrderInProgress)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.order_not_in_progress"), true);
            return;
        }

        if (submittedPaperBag != null)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.item_already_placed"), true);
            return;
        }

        if (grabbedItem.TryGetComponent(out PaperBag paperBag))
        {
            if (paperBag.IsItemInside == false) { return; }

            submittedPaperBag = paperBag.gameObject;

            bagGrabbableItem = paperBag.GetComponent<GrabbableItem>();

            bagGrabbableItem.ForceRelease(toolReleaseFixedPos.releasePosTf.position, toolReleaseFixedPos.releasePosTf.rotation);
            // Grabbing, the hover status and taking items out are all switched off, so the
            // submitted bag stays where it was placed.
            bagGrabbableItem.enableGrab = false;
            bagGrabbableItem.GetComponent<ItemStatus>().isEnable = false;
            bagGrabbableItem.GetComponent<PaperBag>().isLocked = true;

            // The lane receives only the items that carry a menu item, as built by
            // GetOrderMenuItemsInBag.
            targetLane.ProcessSubmittedItems(paperBag.GetOrderMenuItemsInBag());
        }
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);

        // The place prompt shows only while the lane has an order in progress and the hand holds a
        // bag with contents.
        if (grabbedItem == null || targetLane.CurrentStatus != LaneStatus.OrderInProgress)
        {
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
            return;
        }

        if (grabbedItem.TryGetComponent(out PaperBag paperBag) && paperBag.IsItemInside)
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.place_item";
        }
        else
        {
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        }
    }

    public void DestroyBag()
    {
        if (submittedPaperBag != null)
        {
            Destroy(submittedPaperBag);
            submittedPaperBag = null;
        }
    }

    public void RecoveryBag()
    {
        if (submittedPaperBag != null)
        {

            submittedPaperBag.GetComponent<GrabbableItem>().enableGrab = true;
            // Grabbing is turned back on but paused for 0.06.
            submittedPaperBag.GetComponent<GrabbableItem>().DisableGrabbing(0.06f);
            submittedPaperBag.GetComponent<ItemStatus>().isEnable = true;

            submittedPaperBag.GetComponent<PaperBag>().isLocked = false;
        }

    }
}
