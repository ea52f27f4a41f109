/*
 * Acts as one hole of a rice ball mold, identified by moldIndex, and routes player input to the
 * shared OnigiriMold. Holding a small paddle with a rice ball, or a large paddle with rice, fills
 * holes. An empty hand either forces a grab of the parent's GrabbableItem or, with the secondary
 * input, removes the formed rice balls. Each filled hole disables its holeCollider, and the mold's
 * OnRemoveOnigiri event re-enables the collider whose index matches, so the subscription in
 * OnEnable stays paired with the removal in OnDisable.
 */
using UnityEngine;

public class OnigiriMoldToolTrigger : InteractableBase
{
    [Header("Settings")]
    [SerializeField] private ToolOnigiriMold toolOnigiriMold;
    [SerializeField] private OnigiriMold onigiriMold;
    [SerializeField] private int moldIndex;
    public Collider holeCollider;
    
    private GrabbableItem grabbableItem;
    private ItemStatus itemStatus;
    
    private void Awake()
    {
        itemStatus = GetComponent<ItemStatus>();
        // Expects the trigger to be a child of the object that carries the GrabbableItem.
        grabbableItem = transform.parent.GetComponent<GrabbableItem>();
    }

    private void OnEnable()
    {
        if (onigiriMold != null)
        {
            onigiriMold.OnRemoveOnigiri += HandleRemoveOnigiri;
        }
    }

    private void OnDisable()
    {
        if (onigiriMold != null)
        {
            onigiriMold.OnRemoveOnigiri -= HandleRemoveOnigiri;
        }
    }

    private void HandleRemoveOnigiri(int idx)
    {
        // The event fires once per removed index, so each trigger reacts only to its own hole.
        if (moldIndex != idx) return;
        holeCollider.enabled = true;
    }

    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        itemStatus.SubInteractKey = string.Empty;

        if (grabbedItem == null)
        {
            // With an empty hand, only the secondary removal prompt is offered, and only while
            // some hole is filled.
            if (onigiriMold.IsAnyOnigiriActive)
            {
                itemStatus.SubInteractKey = "guide.rice_mold_use";
                return;
            }

            itemStatus.SubInteractKey = string.Empty;
            return;
        }

        // A filled hole accepts nothing more, whatever is held.
        if (onigiriMold.IsOnigiriActive(moldIndex))
        {
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
            return;
        }
        
        if (grabbedItem.TryGetComponent<ToolRicePaddle>(out var ricePaddle))
        {
            if (ricePaddle.isRiceBallActive)
            {
                itemStatus.InteractKeyIfItemGrabbed = "tool.onigiri_mold.interact";
                return;
            }
            
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        }
        else if (grabbedItem.TryGetComponent<RicePaddleLarge>(out var ricePaddleLarge))
        {
            if (!ricePaddleLarge.IsEmpty)
            {
                itemStatus.InteractKeyIfItemGrabbed = "tool.onigiri_mold.interact";
                return;
            }
            
            itemStatus.InteractKeyIfItemGrabbed = string.Empty;
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);

        if (grabbedItem == null)
        {
            grabbableItem.ForceGrabbing();
            return;
        }

        if (grabbedItem.TryGetComponent<ToolRicePaddle>(out var ricePaddle))
        {
            if (onigiriMold.IsOnigiriActive(moldIndex)) return;

            if (ricePaddle.isRiceBallActive)
            {
                ricePaddle.ResetState();
                onigiriMold.ActivateOnigiri(moldIndex);
                holeCollider.enabled = false;
                OnPointed(grabbedItem);
            }
        }
        else if (grabbedItem.TryGetComponent<RicePaddleLarge>(out var ricePaddleLarge))
        {
            if (onigiriMold.IsOnigiriActive(moldIndex)) return;

            // The pointed hole is filled first, and then the loop below spends the remaining rice
            // on other empty holes.
            if (!ricePaddleLarge.IsEmpty)
            {
                ricePaddleLarge.AddRice(-1);
                onigiriMold.ActivateOnigiri(moldIndex, true);
                holeCollider.enabled = false;
                OnPointed(grabbedItem);
            }

            // Each pass takes one unit and fills the next free hole the mold reports, stopping
            // when the paddle is empty or the index is -1. For example, a paddle with 4 units,
            // with this hole and two others free, fills three holes and keeps 1 unit.
            while (!ricePaddleLarge.IsEmpty)
            {
                var inactiveOnigiriIdx = onigiriMold.GetInactiveOnigiriIndex();
                if (inactiveOnigiriIdx == -1) break;
                    
                ricePaddleLarge.AddRice(-1);
                onigiriMold.ActivateOnigiri(inactiveOnigiriIdx, false);
                // Relies on the onigiriMoldToolTriggers entry at each index belonging to the hole
                // with that index.
                onigiriMold.onigiriMoldToolTriggers[inactiveOnigiriIdx].holeCollider.enabled = false;
                OnPointed(grabbedItem);
            }
        }
    }

    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem);

        if (!onigiriMold.IsAnyOnigiriActive) return;
        // Removal needs an empty hand and at least one filled hole.
        if (grabbedItem != null) return;
        
        onigiriMold.RemoveOnigiri();
    }
}
