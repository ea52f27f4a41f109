/*
 * Shows a guide object while the player points here holding a tool whose ToolData equals
 * targetToolData, and hides it on interaction or when pointing ends.
 */
using UnityEngine;

public class GuideObjByToolData : InteractableBase
{
    [SerializeField] private ToolData targetToolData;
    [SerializeField] private GameObject guideObj;
    
    private void Awake()
    {
        // Hidden at start so it appears only after a matching OnPointed.
        guideObj.SetActive(false);
    }
    
    public override void OnPointed(GrabbableItem grabbedItem)
    {
        base.OnPointed(grabbedItem);
        
        // With empty hands or a held item lacking ToolItemBase, the guide's current visibility is
        // left as it is.
        if (grabbedItem == null)
            return;

        if (!grabbedItem.TryGetComponent(out ToolItemBase grabbedToolItemBase))
            return;

        if (grabbedToolItemBase.ToolData == targetToolData)
        {
            guideObj.SetActive(true);
        }
        else
        {
            guideObj.SetActive(false);
        }
    }

    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        if (guideObj.activeSelf)
        {
            guideObj.SetActive(false);
        }
    }

    public override void OnUnpointed(GrabbableItem grabbedItem)
    {
        base.OnUnpointed(grabbedItem);
        if (guideObj != null)
        {
            guideObj.SetActive(false);
        }
    }
}
