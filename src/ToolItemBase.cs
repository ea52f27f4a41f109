/*
 * Base for tools that carry a ToolData asset: Awake caches GrabbableItem for IsGrabbed, and Start
 * copies ToolData.isKeepCool into ItemStatus when one exists.
 */
using UnityEngine;

/// <summary>
/// 道具のベース
/// </summary>
public class ToolItemBase : MonoBehaviour
{
    // エディタ設定
    [SerializeField] private ToolData toolData;

    /// <summary>
    /// 各種コンポーネント
    /// </summary>
    protected GrabbableItem grabbableItem;

    /// <summary>
    /// 掴まれているか
    /// </summary>
    public bool IsGrabbed => grabbableItem.isGrabbed;

    /// <summary>
    /// Other classes compare this reference to match tools and ingredients.
    /// </summary>
    public ToolData ToolData => toolData;

    /// <summary>
    /// Derived classes overriding Awake must call base so IsGrabbed has its component.
    /// </summary>
    protected virtual void Awake()
    {
        // IsGrabbed relies on this cached component.
        grabbableItem = GetComponent<GrabbableItem>();
    }

    /// <summary>
    /// Sets the item's keep-cool flag from its tool data.
    /// </summary>
    private void Start()
    {
        // Only items that have an ItemStatus get the flag.
        if(TryGetComponent(out ItemStatus itemStatus))
        {
            // Cast to bool before assignment.
            itemStatus.IsKeepCool = (bool)toolData.isKeepCool;
        }
    }
}
