/*
 * Models a shipping box that starts closed with one item inside, opens on sub-interaction, and
 * hands that item to the player on interaction. Two flags, isOpen and isEmpty, drive all
 * behaviour: UpdateVisuals switches the open and closed meshes and the inner item from them, then
 * UpdateItemStatus rewrites the prompt text and grab mode to match. State persists through a
 * SavableObject on the same GameObject: ApplyState reads Amount and IsOpen when saved state is
 * applied, and SetStateToSavable writes them back when state is requested.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DeliveryBox : InteractableBase
{
    [Header("Settings")]
    [SerializeField] private StoreItemData storeItemData;
    [SerializeField] private GameObject innerItemObj;
    [SerializeField] private GameObject openBoxObj;
    [SerializeField] private GameObject closeBoxObj;
    [SerializeField] private bool destroyWhenOpenBox;
    [Header("Audio")]
    [SerializeField] private AudioClip openSound;
    [SerializeField] private AudioClip closeSound;
    /// <summary>
    /// Fetched in Awake from this GameObject; OnEnable subscribes to its events right away, so the
    /// component must be present here.
    /// </summary>
    private SavableObject savableObject;
    private ItemStatus itemStatus;
    private GrabbableItem grabbableItem;
    
    public bool isOpen;
    public bool isEmpty;

    private void Awake()
    {
        savableObject = GetComponent<SavableObject>();
        itemStatus = GetComponent<ItemStatus>();
        grabbableItem = GetComponent<GrabbableItem>();
    }

    private void OnEnable()
    {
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
    
    private void Start()
    {
        // A box authored without an inner item starts empty; Start also forces the box closed, and
        // ApplyState replaces both flags with saved values whenever it runs.
        isEmpty = innerItemObj == null;
        isOpen = false;
        UpdateVisuals();
    }
    
    public override void Interact(GrabbableItem grabbedItem)
    {
        base.Interact(grabbedItem);
        
        // Taking the item out needs an open box that still holds its item and a player with empty
        // hands.
        if (!isOpen || isEmpty || grabbedItem != null)
            return;
        
        // The inner item is put into the player's hand; the reference is dropped so later
        // UpdateVisuals calls no longer toggle that object.
        innerItemObj.GetComponent<GrabbableItem>().ForceGrabbing(true);
        isEmpty = true;
        innerItemObj = null;
        UpdateVisuals();
    }
    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem);
        
        if (isOpen) return;

        
        isOpen = true;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(openSound);
        // With destroyWhenOpenBox, the inner item is activated and unparented so it stays in the
        // scene, then the box itself is destroyed; returning skips UpdateVisuals on the destroyed
        // box.
        if (destroyWhenOpenBox)
        {
            if (!innerItemObj.activeSelf) innerItemObj.SetActive(true);
            innerItemObj.transform.SetParent(null);
            Destroy(gameObject);
            return;
        }
        
        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        openBoxObj.SetActive(isOpen);
        closeBoxObj.SetActive(!isOpen);

        if (innerItemObj != null)
            innerItemObj.SetActive(isOpen && !isEmpty);
          
        UpdateItemStatus();
    }
    
    private void UpdateItemStatus()
    {
        // Starts from the defaults used for an empty box: no label, no prompts, and ordinary
        // grabbing only.
        itemStatus.Param1 = string.Empty;
        itemStatus.InteractKey = string.Empty;
        itemStatus.SubInteractKey = string.Empty;
        grabbableItem.enableGrabAll = false;
        grabbableItem.enableGrab = true;

        // Open and full: the label shows the item name, e.g. name "Tea" with QuantityText "6"
        // gives "Tea(6)", the take-out prompt appears, and grabbing switches to enableGrabAll.
        if (isOpen)
        {
            if (!isEmpty)
            {
                if (!string.IsNullOrEmpty(storeItemData.QuantityText)) 
                {
                    itemStatus.Param1 = storeItemData.Name + "(" + storeItemData.QuantityText + ")";
                }
                else
                {
                    itemStatus.Param1 = storeItemData.Name;
                }
                itemStatus.InteractKey = "tool.shipping_box.take_out";
                grabbableItem.enableGrabAll = true;
                grabbableItem.enableGrab = false;
            }
        }
        else
        {
            // Closed and full shows the same label with the open prompt; a closed or open empty
            // box keeps the defaults.
            if (!isEmpty)
            {
                if (!string.IsNullOrEmpty(storeItemData.QuantityText)) 
                {
                    itemStatus.Param1 = storeItemData.Name + "(" + storeItemData.QuantityText + ")";
                }
                else
                {
                    itemStatus.Param1 = storeItemData.Name;
                }
                itemStatus.SubInteractKey = "tool.shipping_box.open";
            }
        }
    }
    
    private void ApplyState()
    {
        // Any saved Amount of zero or less means the item was taken, so the inner object still in
        // the scene is destroyed to keep it from reappearing.
        isEmpty = savableObject.Amount <= 0;
        if (isEmpty && innerItemObj != null)
        {
            Destroy(innerItemObj);
            innerItemObj = null;
        }
        isOpen = savableObject.IsOpen;
        UpdateVisuals();
    }

    private void SetStateToSavable()
    {
        // Only 0 or 1 is saved, since the box holds a single item.
        savableObject.Amount = isEmpty ? 0 : 1;
        savableObject.IsOpen = isOpen;
    }
}
