/*
 * Base for items the player can pick up. It holds grab settings, turns its colliders and flags on
 * and off in Grab and Release, plays sounds, and raises OnGrabbed and OnReleased. ForceGrabbing,
 * ForceRelease and Destroy go through the player's PlayerGrabber when the item is held. After the
 * store's objects are restored, and by default on each Release, CheckItemToChild casts a ray
 * straight down and, if the hit collider has a GrabbableItemToChild, snaps the item to the hit
 * point and registers it there.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class GrabbableItem : InteractableBase
{
    [Header("Status")]
    public bool isGrabbed = false;
    /// <summary>
    /// Set for a timed window by DisableGrabbing; disableReleaseTime is set the same way by
    /// DisableRelease.
    /// </summary>
    public bool disableGrabTime = false;
    public bool disableReleaseTime = false;

    [Header("Settings")]
    [SerializeField] private UnityEvent onSubInteractAction;
    public bool enableGrab = true;
    public bool enableGrabAll = false;
    public bool holdToGrab = false;
    public bool subInteractToGrab = false;
    public GrabPosType grabPosType = GrabPosType.DefaultSizeItem;
    public MeshFilter[] meshFilters;
    public Vector3 grabPosOffset = Vector3.zero;

    public Vector3 angleOffset;
    public Vector3 grabAngleOffset = Vector3.zero;
    [SerializeField] private Collider[] cols;

    [Header("Sound")]
    public AudioClip grabSound;
    public AudioClip releaseSound;


    /// <summary>
    /// Counts only listeners assigned in the inspector; listeners added at runtime with AddListener
    /// are not persistent and do not count.
    /// </summary>
    public bool IsSubInteractActionExists => onSubInteractAction != null && onSubInteractAction.GetPersistentEventCount() > 0;

    public enum GrabPosType
    {
        DefaultSizeItem,    // Picking up通常時の位置(まな板上の生魚パック級)
        MiddleSizeItem,     // Middle-size item: Small item placed on the chopping board, etc.
        SmallSizeItem,      // Small items held with two fingers (Otoshibuta level)
        LargeSizeItem       // Grasping large items (Menu Board Level)
    }

    public event Action OnGrabbed;
    public event Action OnReleased;

    /// <summary>
    /// Runs CheckItemToChild twice: once a frame after the store objects are restored, and again
    /// 0.1 s and two frames later.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitUntil(() => SingletonMonoBehaviour<ActiveGameManager>.Instance.isStoreObjectStatesCompleted);

        yield return null; //残りのフレームが終わるのを待つ（ロット表示でのチェックを回避のため）

        CheckItemToChild();

        yield return new WaitForSeconds(0.1f);

        yield return null; //残りのフレームが終わるのを待つ（ロット表示でのチェックを回避のため）

        yield return null; //残りのフレームが終わるのを待つ（ロット表示でのチェックを回避のため）

        CheckItemToChild();
    }

    public void Grab()
    {
        // Colliders stay off while the item is held.
        SetCols(false);
        isGrabbed = true;
        PlayGrabSound();
        OnGrabbed?.Invoke();
    }

    public void SetCols(bool enabled)
    {
        foreach (var col in cols)
        {
            col.enabled = enabled;
        }
    }

    public void ForceGrabbing(bool applyAngle = true)
    {
        SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().Grab(this, applyAngle);
        OnGrabbed?.Invoke();
    }

    public void ForceRelease(Vector3 pos, Quaternion rot)
    {
        // Does nothing unless the item is held.
        if (isGrabbed == false)
            return;

        SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().Release(pos, rot);
        OnReleased?.Invoke();
    }

    public void Release(bool playSound = true, bool checkToChild = true)
    {
        SetCols(true);
        isGrabbed = false;

        if (playSound)
            PlayReleaseSound();

        //ひとつ下にアイテムがないか確認
        if (checkToChild)
            CheckItemToChild();

        OnReleased?.Invoke();
    }


    public Mesh GetActiveMesh()
    {
        // Returns the shared mesh of the first filter whose own GameObject is active; activeSelf
        // ignores the parents' state.
        foreach (var mesh in meshFilters)
        {
            if (mesh.gameObject.activeSelf)
                return mesh.sharedMesh;
        }

        return null; // アクティブなメッシュが見つからない場合はnullを返す
    }

    public void PlayGrabSound()
    {
        if (grabSound != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(grabSound);
        }
    }

    public void PlayReleaseSound()
    {
        if (releaseSound != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(releaseSound);
        }
    }

    public override void SubInteract(GrabbableItem grabbedItem)
    {
        base.SubInteract(grabbedItem); // 親クラスの SubInteract 実行
        onSubInteractAction?.Invoke();  // OnClick 実行
    }

    public void DisableGrabbing(float duration = 0.1f)
    {
        // Overlapping calls each start their own routine, and the first one to finish clears the
        // flag.
        StartCoroutine(DisableGrabbingRoutine(duration));
    }

    private IEnumerator DisableGrabbingRoutine(float duration)
    {
        disableGrabTime = true;
        yield return new WaitForSeconds(duration);
        disableGrabTime = false;
    }

    public void DisableRelease(float duration = 0.1f)
    {
        StartCoroutine(DisableReleaseRoutine(duration));
    }

    private IEnumerator DisableReleaseRoutine(float duration)
    {
        disableReleaseTime = true;
        yield return new WaitForSeconds(duration);
        disableReleaseTime = false;
    }

    public void Destroy()
    {
        // A held item is passed to PlayerGrabber.DestroyGrabbedItem instead of being destroyed
        // here.
        if (isGrabbed)
        {
            SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerGrabber>().DestroyGrabbedItem();
            return;
        }

        Destroy(gameObject);
    }

    public void CheckItemToChild()
    {
        // The ray starts 0.003 above the pivot along the item's up axis and reaches 0.1, so only a
        // surface up to about 0.097 below the pivot is found.
        if (Physics.Raycast(transform.position + transform.up * 0.003f, -transform.up, out var hit, 0.1f))
        {
            if (hit.collider.TryGetComponent<GrabbableItemToChild>(out var itemToChild))
            {
                transform.position = hit.point;
                itemToChild.AddPlacedItem(gameObject);
            }
        }
    }
}
