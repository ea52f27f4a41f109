/*
 * Keeps a list of items placed on this object and reparents them under its transform. When the
 * referenced GrabbableItem is grabbed, SetCols(false) is called on every placed item, and
 * releasing it calls SetCols(true). Each placed item also gets its own grab handler, so picking it
 * up takes it off the list. These handlers live in a dictionary so the same delegate can be
 * unsubscribed later. OnEnable and OnDisable pair up both kinds of subscription. The list itself
 * survives a disable, so its items are subscribed again on enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GrabbableItemの子オブジェクトのGrabbableItemを一定リストで管理し、<br/>
/// 親オブジェクトが持たれていた場合に、子オブジェクトのコライダーを切り替える
/// </summary>
public class GrabbableItemToChild : MonoBehaviour
{
    [Header("Reference")]
    [SerializeField] private GrabbableItem grabbableItem;

    [Header("Status")]
    [SerializeField] private List<GameObject> placedItem = new();

    /// <summary>
    /// Stores each child's lambda. A new lambda would be a different delegate, and -= with it would
    /// not remove the one that was added, so unsubscribing must use this stored instance.
    /// </summary>
    private readonly Dictionary<GrabbableItem, Action> childGrabbedHandlers = new();

    /// <summary>
    /// 子オブジェクトとして置かれているアイテムの数
    /// </summary>
    public int PlacedItemCount => placedItem.Count;

    private void OnEnable()
    {
        grabbableItem.OnGrabbed += DisableColliderToAllChilds;
        grabbableItem.OnReleased += EnableColliderToAllChilds;

        // Items still placed hear their grabs again, as OnDisable dropped their handlers.
        foreach (GameObject item in placedItem)
        {
            // Entries can be destroyed objects. Unity's overloaded == null catches those, so they
            // are skipped rather than subscribed.
            GrabbableItem gi = item != null ? item.GetComponent<GrabbableItem>() : null;

            // The ContainsKey guard keeps one child from ever holding two handlers from this
            // component.
            if (gi != null && !childGrabbedHandlers.ContainsKey(gi))
            {
                Action handler = () => OnChildGrabbed(gi);

                gi.OnGrabbed += handler;
                childGrabbedHandlers[gi] = handler;
            }
        }
    }

    private void OnDisable()
    {
        grabbableItem.OnGrabbed -= DisableColliderToAllChilds;
        grabbableItem.OnReleased -= EnableColliderToAllChilds;

        // Handlers on children are dropped here so a disabled tray no longer hears their grabs;
        // the dictionary is cleared to match, and OnEnable subscribes the placed items again.
        foreach (KeyValuePair<GrabbableItem, Action> gi in childGrabbedHandlers)
        {
            // Children destroyed since they were added are skipped, and their handlers are dropped
            // along with the cleared dictionary.
            if (gi.Key != null)

                gi.Key.OnGrabbed -= gi.Value;
        }

        childGrabbedHandlers.Clear();
    }

    /// <summary>
    /// 子オブジェクトの中でPositionに最も近いオブジェクトとの距離を取得する
    /// </summary>
    /// <returns>距離</returns>
    public float GetNearestPlacedItemDistance(Vector3 position)
    {
        // Destroyed entries are purged first, and the loop still skips any null.
        CheckListItemIsNull();

        // With no placed items nothing lowers this value and float.MaxValue is returned, so an
        // empty list reads as farther than any real distance.
        float minDistance = float.MaxValue;

        foreach (GameObject child in placedItem)
        {
            if (child == null)
                continue;

            // Example: with position (0,0,0) and items at (3,4,0) and (1,0,0), the distances are 5
            // and 1, and 1 is returned.
            float distance = Vector3.Distance(position, child.transform.position);

            if (distance < minDistance)
                minDistance = distance;
        }

        return minDistance;
    }

    /// <summary>
    /// 子オブジェクトにGeometryを追加する
    /// </summary>
    /// <param name="item"></param>
    public void AddPlacedItem(GameObject item)
    {
        if (item == null)
            return;

        // A duplicate is ignored, so an item is never listed twice and never gets a second
        // handler.
        if (placedItem.Contains(item))
            return;

        // 親オブジェクトは追加しない
        if (item == transform.parent?.gameObject)
            return;

        // The item is listed and moved under this transform. SetParent with its default keeps the
        // item's world position, so only its place in the hierarchy changes.
        placedItem.Add(item);
        item.transform.SetParent(this.transform);

        // An item without a GrabbableItem is still listed and parented but gets no grab handler
        // and no SetCols calls. It only counts toward PlacedItemCount and the nearest distance.
        GrabbableItem gi = item.GetComponent<GrabbableItem>();

        if (gi != null)
        {
            if (!childGrabbedHandlers.ContainsKey(gi))
            {
                Action handler = () => OnChildGrabbed(gi);
                
                gi.OnGrabbed += handler;
                childGrabbedHandlers[gi] = handler;
            }
        }
    }

    /// <summary>
    /// Userに持たれたchildをリストから排除
    /// </summary>
    /// <param name="item">GrabbableItem</param>
    /// <returns>実行したらTrue</returns>
    public bool RemovePlacedItem(GameObject item)
    {
        // Null returns false without changing anything. Otherwise the handler is unsubscribed, and
        // the result says whether the item was in the list.
        if (item == null)
            return false;

        GrabbableItem gi = item.GetComponent<GrabbableItem>();

        if (gi != null && childGrabbedHandlers.TryGetValue(gi, out Action handler))
        {
            gi.OnGrabbed -= handler;
            childGrabbedHandlers.Remove(gi);
        }

        return placedItem.Remove(item);
    }

    /// <summary>
    /// 子オブジェクトが持たれたらリストから削除
    /// </summary>
    private void OnChildGrabbed(GrabbableItem child)
    {
        // Guards against a null child, which has nothing to unsubscribe or remove.
        if (child == null)
            return;

        // ① まず登録解除
        if (childGrabbedHandlers.TryGetValue(child, out Action handler))
        {
            // This runs from the child's own OnGrabbed, and the handler removes itself, so later
            // grabs of that item no longer reach this component.
            child.OnGrabbed -= handler;
            childGrabbedHandlers.Remove(child);
        }

        // ② リストから削除
        placedItem.Remove(child.gameObject);
    }

    /// <summary>
    /// Geometryのコライダーを全て無効化
    /// </summary>
    private void DisableColliderToAllChilds()
    {
        // Destroyed entries are removed first, because calling GetComponent on a destroyed object
        // throws inside the ForEach.
        CheckListItemIsNull();

        placedItem.ForEach(item =>
        {
            GrabbableItem geometry = item.GetComponent<GrabbableItem>();

            if (geometry != null)
            {
                // Items without a GrabbableItem are left untouched.
                geometry.SetCols(false);
            }
        });
    }

    /// <summary>
    /// Geometryのコライダーを全て有効化
    /// </summary>
    private void EnableColliderToAllChilds()
    {
        CheckListItemIsNull();

        placedItem.ForEach(item =>
        {
            GrabbableItem geometry = item.GetComponent<GrabbableItem>();

            if (geometry != null)
            {
                geometry.SetCols(true);
            }
        });
    }

    /// <summary>
    /// Nullを排除
    /// </summary>
    private void CheckListItemIsNull()
    {
        // Unity's overloaded == makes destroyed objects compare equal to null, so this removes
        // them as well as empty slots.
        placedItem.RemoveAll(item => item == null);
    }
}
