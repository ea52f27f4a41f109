/*
 * Holds the items resting on an area and relays the controller's power state to them. A newly
 * added item starts cooking only if the controller is already active, and every listed item starts
 * or stops when the power changes. Subclasses supply the controller and may handle oil dirtiness.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CookingAreaBase : MonoBehaviour
{
    [Header("Cooking Area Settings")]
    [SerializeField]
    private CookableItem.CookingType cookingType = CookableItem.CookingType.Grill;
    [SerializeField]
    protected List<CookableItem> itemsInAreaList = new List<CookableItem>();

    protected abstract ICookingController Controller { get; }

    public CookableItem.CookingType CookingType => cookingType;

    protected virtual void OnEnable()
    {
        // The controller is read when the area is enabled. If it is null, power changes never
        // reach the items.
        if (Controller != null)
        {
            Controller.OnPowerStateChanged += HandlePowerStateChanged;
        }
    }

    protected virtual void OnDisable()
    {
        if (Controller != null)
        {
            Controller.OnPowerStateChanged -= HandlePowerStateChanged;
        }
    }

    protected virtual void HandlePowerStateChanged(bool isActive)
    {
        foreach (var item in itemsInAreaList)
        {
            if (isActive)
            {
                item.StartCooking();
            }
            else
            {
                item.StopCooking();
            }
        }
    }

    public virtual void AddItem(CookableItem item)
    {
        // Null and duplicate items are ignored, so each item is listed once.
        if (item == null || itemsInAreaList.Contains(item))
        {
            return;
        }

        itemsInAreaList.Add(item);

        if (Controller.IsActive)
        {
            item.StartCooking();
        }
    }

    public void RemoveItem(CookableItem item)
    {
        if (item == null || !itemsInAreaList.Contains(item))
        {
            return;
        }

        itemsInAreaList.Remove(item);
        // Removal always stops cooking, even if the area was already off.
        item.StopCooking();
    }

    /// <summary>
    /// Does nothing by default. Only the fry area overrides this to pass dirtiness on.
    /// </summary>
    public virtual void AddOilDirtyness(float amount) { }
}
