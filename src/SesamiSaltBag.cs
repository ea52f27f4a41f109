/*
 * Keeps a stack amount capped by the tool data's maxAmount and squashes a bag transform vertically
 * to show it. With a held SesamiSaltBag it tops itself up from that bag; with a held
 * ToolSesamiSalt it hands salt over; with an empty hand it defers to the base class; any other
 * held item does nothing.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SesamiSaltBag : StackableItemBase<SesamiSaltBag>
{
    [Header("Sesami Salt Bag Settings")]
    [SerializeField] Transform scaleBagTf;
    [SerializeField] float minHeightScale = 0.5f;
    private ToolItemBase toolItemBase;

    public override int MaxAmount
    {
        get
        {
            if (toolItemBase == null)
            {
                toolItemBase = GetComponent<ToolItemBase>();
            }
            return toolItemBase.ToolData.maxAmount;
        }
    }

    protected override void UpdateStackVisuals()
    {
        if (scaleBagTf != null)
        {
            // AmountRate 0 gives minHeightScale, 0.5 by default, and a full bag gives 1; at half
            // full the height is 0.75.
            float heightScale = Mathf.Lerp(minHeightScale, 1.0f, AmountRate);
            scaleBagTf.localScale = new Vector3(1.0f, heightScale, 1.0f);
        }
    }

    public override void OnPointed(GrabbableItem playerGrabbedItem)
    {
        base.OnPointed(playerGrabbedItem);

        itemStatus.InteractKeyIfItemGrabbed = "";
        if (playerGrabbedItem == null) return;

        // The refill hint is shown even when this bag is full; Interact then refuses with a
        // message.
        if (playerGrabbedItem.TryGetComponent(out SesamiSaltBag _))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.refill";
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out ToolSesamiSalt _))
        {
            itemStatus.InteractKeyIfItemGrabbed = "guide.put_in";
            return;
        }
    }

    public override void Interact(GrabbableItem playerGrabbedItem)
    {
        // The base takes a held bag as one more unit and destroys it, so it only gets the empty
        // hand.
        if (playerGrabbedItem == null)
        {
            base.Interact(playerGrabbedItem);
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out SesamiSaltBag playerBag))
        {
            if (CurrentAmount >= MaxAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full_stack"), true);
                return;
            }
            // Takes only what fits: at 7 of 10 with the held bag at 5, 3 moves and the held bag
            // keeps 2.
            int transferAmount = Mathf.Min(MaxAmount - CurrentAmount, playerBag.CurrentAmount);
            AddAmount(transferAmount);
            playerBag.AddAmount(-transferAmount);
            return;
        }

        if (playerGrabbedItem.TryGetComponent(out ToolSesamiSalt playerLadle))
        {
            if (playerLadle.IsMaxAmount)
            {
                SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.is_full"), true);
                return;
            }
            // Gives the ToolSesamiSalt what it still has room for, limited by this bag's stock; an
            // empty bag transfers 0.
            int transferAmount = Mathf.Min(playerLadle.RemainingForMax, CurrentAmount);
            playerLadle.AddSesamiSalt(transferAmount);
            AddAmount(-transferAmount);
            return;
        }
    }
}
