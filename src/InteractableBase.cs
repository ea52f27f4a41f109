using UnityEngine;

/// <summary>
/// アイテムで物体にインタラクト可能かを判定する基底クラス
/// </summary>
public class InteractableBase : MonoBehaviour
{
    /// <summary>
    /// 長押しインタラクトを持つかどうか
    /// </summary>
    [Header("Settings")]
    [Tooltip("ReticleUIに長押しゲージを表示する判定用")]
    public bool hasHoldInteract;

    /// <summary>
    /// PlayerがGrabbable物体に照準を合わせた際に実行されます
    /// </summary>
    public virtual void OnPointing(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// PlayerがGrabbable物体に照準を合わせた際に実行されます<br/>
    /// OnPointingから、Nullでないかチェックをやめた際に実行されます
    /// </summary>
    public virtual void OnPointed(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// PlayerがGrabbable物体に照準を当ててから、Grabbableをもう持っていない（持った後にノータッチ）場合実行されます
    /// </summary>
    public virtual void OnUnpointed(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// Interactが押された状態でこれが実行されます
    /// </summary>
    public virtual void Interact(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// Interactが押された状態でこれが実行されます
    /// </summary>
    public virtual void Interact(ToolItemBase toolItem)
    {

    }

    /// <summary>
    /// 長押ししてるときに実行される
    /// </summary>
    public virtual void InteractHold(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// 長押しが解除された瞬間に実行される
    /// </summary>
    public virtual void InteractHoldRelease(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// サブインタラクト<br/>
    /// E&LMB
    /// </summary>
    /// <param name="grabbedItem"></param>
    public virtual void SubInteract(GrabbableItem grabbedItem)
    {

    }

    /// <summary>
    /// Default does nothing; override to abort an interaction in progress.
    /// </summary>
    public virtual void CancelInteract()
    {

    }
}
