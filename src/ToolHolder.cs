/*
 * Snaps one ToolItemBase whose ToolData matches targetToolData onto holdPosTf. After the saved
 * object states are restored, Start scans a 0.1 sphere at the hold point and claims the first
 * match, and other code can also hand items in through HoldItem. Each frame targetCol is enabled
 * only while the holder is empty, and the reference is dropped once the held tool is grabbed.
 */
using UnityEngine;

/// <summary>
/// 類いの置くやつのベース
/// </summary>
public class ToolHolder : MonoBehaviour
{
    /// <summary>
    /// 各種状態
    /// </summary>
    [Header("Status")]
    public ToolItemBase holdingToolItem;

    /// <summary>
    /// 各種設定
    /// </summary>
    [Header("Settings")]
    public ToolData targetToolData;
    /// <summary>
    /// Enabled only while nothing is held.
    /// </summary>
    [SerializeField] private Collider targetCol;
    /// <summary>
    /// Both the snap target and the centre of the startup scan.
    /// </summary>
    [SerializeField] private Transform holdPosTf;

    public Transform HoldPosTf => holdPosTf;

    /// <summary>
    /// 物を何か持ってるかを返す
    /// </summary>
    public bool IsHoldingItem => holdingToolItem != null;

    /// <summary>
    /// Coroutine that scans for a tool already in place at startup.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        // Waits for ActiveGameManager to report object states stored, then 0.1 seconds and two
        // more frames, before scanning.
        yield return new WaitUntil(() => SingletonMonoBehaviour<ActiveGameManager>.Instance.isStoreObjectStatesCompleted);

        yield return new WaitForSeconds(0.1f);
        yield return null;
        yield return null;

        // Runs only once, at startup.
        DetectAroundTargetToolItem();
    }

    /// <summary>
    /// targetCol follows whether the holder is empty.
    /// </summary>
    private void Update()
    {
        // 持ってなければColliderを有効化
        targetCol.enabled = holdingToolItem == null;

        // 見つからなければ処理を終了
        if (holdingToolItem == null)
        {
            // Nothing else to check while empty.
            return;
        }

        // Once the held tool is grabbed the holder lets go of it, which frees the slot and enables
        // the collider again on the next frame.
        if (holdingToolItem.IsGrabbed)
        {
            // Clears the reference so the slot is free.
            holdingToolItem = null;
            return;
        }
    }

    /// <summary>
    /// 周囲にターゲットアイテムがあるか探す
    /// </summary>
    private void DetectAroundTargetToolItem()
    {
        // 既に持っている時は何もしない
        if (holdingToolItem != null) return;

        // Radius 0.1 around the hold point, the same sphere that the gizmo draws.
        var detactedObjs
            = Physics.OverlapSphere(holdPosTf.position, 0.1f);

        // Checks each collider found by the scan.
        foreach (var detactedObj in detactedObjs)
        {
            // The ToolItemBase is looked up on the collider's parent, so colliders with no parent
            // are skipped.
            if (detactedObj.transform.parent == null) continue;
            // A ToolItemBase on the parent marks a candidate tool.
            if (detactedObj.transform.parent.TryGetComponent<ToolItemBase>(out var toolItem))
            {
                // ToolDataが一致しなければ無視
                if (toolItem.ToolData != targetToolData) continue;

                // 保持処理
                HoldItem(toolItem);
                // Only the first matching tool is taken.
                return;
            }
        }
    }

    /// <summary>
    /// Does nothing if an item is already held; otherwise parents the tool to holdPosTf and zeroes
    /// its local position and rotation.
    /// </summary>
    public void HoldItem(ToolItemBase toolItem)
    {
        // Keeps a tool that is already held.
        if (holdingToolItem != null) return;

        // 保持処理
        holdingToolItem = toolItem;
        // Parenting makes the tool follow the hold point.
        holdingToolItem.transform.SetParent(holdPosTf);
        // Snaps the tool onto the hold point.
        holdingToolItem.transform.localPosition = Vector3.zero;
        // Also aligns its rotation to the hold point.
        holdingToolItem.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Stops the held tool from being grabbed; does nothing when the holder is empty.
    /// </summary>
    public void DisableGrab()
    {
        // Nothing to change when empty.
        if (holdingToolItem == null) return;

        // Sets enableGrab on the held tool's GrabbableItem.
        holdingToolItem.GetComponent<GrabbableItem>().enableGrab = false;
    }

    /// <summary>
    /// Makes the held tool grabbable again; does nothing when the holder is empty.
    /// </summary>
    public void EnableGrab()
    {
        // Nothing to change when empty.
        if (holdingToolItem == null) return;

        // Sets enableGrab back to true.
        holdingToolItem.GetComponent<GrabbableItem>().enableGrab = true;
    }

    /// <summary>
    /// Draws the scan sphere in the editor.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        // Uses the same 0.1 radius as DetectAroundTargetToolItem.
        Gizmos.DrawWireSphere(holdPosTf.position, 0.1f);
    }
}
