/*
 * Lets the player pick up, carry, rotate and put down items found along the main camera's center
 * ray. Each LateUpdate does one of two things. With empty hands, it refreshes which GrabbableItem
 * is under the ray and grabs it on input. While holding, it routes to CheckToolReleasePoint for
 * tools or to CheckNormalReleasePoint for other items; these place a release guide and act on a
 * press. Grab fills grabbedItem, grabbedStackableItem and grabbedItemToolData, and Release,
 * DestroyGrabbedItem and the tool-holder drop clear all three together. A short grabber lock and a
 * 0.06 second window after each grab block input for brief spans.
 */
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerGrabber : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of Grab, after the item is parented and the item UI has been refreshed.
    /// </summary>
    public event Action<PlayerGrabber> OnItemGrabbed;
    /// <summary>
    /// Raised by Release, DestroyGrabbedItem and the tool-holder drop before the grabbed fields are
    /// cleared, so handlers can still read grabbedItem. ReleaseStackedSingleItem does not raise it.
    /// </summary>
    public event Action<PlayerGrabber> OnItemReleased;

    /// <summary>
    /// disableGrabber is true for the span of a DisableGrabberRoutine. While it is set, LateUpdate
    /// still updates the selection but ignores every grab input.
    /// </summary>
    [Header("Status")]
    [SerializeField] private bool disableGrabber = false;
    /// <summary>
    /// Updated only while nothing is held. After a grab it keeps the item that was picked up, so
    /// IsGrabbableItemSelected can stay true while holding.
    /// </summary>
    [SerializeField] private GrabbableItem selectedGrabbableItem = null;
    /// <summary>
    /// Non-null while an item is held. The Is... properties and both release checks key off it.
    /// </summary>
    public GrabbableItem grabbedItem = null;
    /// <summary>
    /// Set from the held item's IStackableItem component in Grab. It is null for items without one,
    /// which turns off the single-item drop.
    /// </summary>
    [SerializeField] private IStackableItem grabbedStackableItem = null;
    /// <summary>
    /// Yaw in degrees used for the placed item and the guide. Grab copies the item's current world
    /// yaw into it, and ItemRotate steps it by 45 and keeps it between 0 and 360.
    /// </summary>
    public float releaseAngle = 0;
    /// <summary>
    /// Time.time of the last Grab. The two properties below refuse tool use and release until 0.06
    /// seconds after it.
    /// </summary>
    [SerializeField] private float lastGrabTime = 0;
    public bool IsGrabbableItemSelected => selectedGrabbableItem != null;
    public bool IsItemGrabbed => grabbedItem != null;
    public bool IsStackableItemGrabbed => grabbedStackableItem != null;
    public bool IsEnableToolInteract
    {
        get
        {
            // Example: after a grab at 10.00, a tool press at 10.03 is refused and one at 10.06 is
            // allowed.
            if (Time.time < lastGrabTime + 0.06f)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Gates CheckNormalReleasePoint. It needs the 0.06 second grab window to have passed, an item
    /// in hand, and that item's disableReleaseTime flag off.
    /// </summary>
    public bool IsEnableRelease
    {
        get
        {
            if (Time.time < lastGrabTime + 0.06f)
            {
                return false;
            }

            if (grabbedItem == null)
            {
                return false;
            }

            if (grabbedItem.disableReleaseTime == true)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// There is one hand point per GrabPosType, and Grab parents the held item to one of them. Any
    /// type other than default, middle or large goes to the small point.
    /// </summary>
    [Header("Settings")]
    [SerializeField] private Transform grabPosTf = null;
    [SerializeField] private Transform largeItemGrabPosTf = null;
    [SerializeField] private Transform middleItemGrabPosTf = null;
    [SerializeField] private Transform smallItemGrabPosTf = null;
    /// <summary>
    /// toolLayerMask is used by the tool path's 3.0 raycast. defaultLayerMask serves selection at
    /// 2.5 and normal placement at 3.0.
    /// </summary>
    [SerializeField] private LayerMask toolLayerMask;
    [SerializeField] private LayerMask defaultLayerMask;
    [SerializeField] private MeshRenderer releaseGuideMeshRenderer = null;
    /// <summary>
    /// Ghost of the held item shown where it would go. Its ReleaseGuide must report IsEnableRelease
    /// before any placement press counts.
    /// </summary>
    [SerializeField] private GameObject releaseGuideObj = null;

    /// <summary>
    /// Last frame's selection, compared with the current one each frame to detect a change.
    /// </summary>
    private GrabbableItem preSelectedGrabbableItem = null;
    /// <summary>
    /// Tool data of the held item, or null for non-tools. It is read by the height rules in
    /// CheckNormalReleasePoint.
    /// </summary>
    private ToolData grabbedItemToolData = null;

    private ReleaseGuide releaseGuide = null;
    private PlayerInput playerInput = null;

    // キャッシュ
    private InputAction interactAction;
    private InputAction grabAllAction;
    private InputAction subInteractAction;
    private InputAction rotateAction;

    /// <summary>
    /// Caches the guide and the four input actions. The guide starts hidden and is shown only by
    /// the release checks.
    /// </summary>
    private void Start()
    {
        releaseGuide = releaseGuideObj.GetComponent<ReleaseGuide>();
        releaseGuideObj.SetActive(false);

        playerInput = GetComponent<PlayerInput>();
        interactAction = playerInput.actions.FindAction("Interact");
        subInteractAction = playerInput.actions.FindAction("SubInteract");
        rotateAction = playerInput.actions.FindAction("ItemRotate");
        grabAllAction = playerInput.actions.FindAction("GrabAll");
    }

    void LateUpdate()
    {
        // While controls are locked or any UI is open, the whole frame is skipped. Rotation,
        // selection and the guide then keep their last state.
        if (GeneralGameManager.IsLockControl) { return; }
        if (GeneralGameManager.IsShowAnyUi()) { return; }

        // 回転を更新
        ItemRotate();

        // The same center-screen ray feeds both selection and the release checks.
        Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);

        // 何も持っていない場合
        if (!IsItemGrabbed)
        {
            // 地面に設置されているアイテムへのレイキャスト
            // 見えない壁のレイキャストは避けたいのでlayermaskを使用して物体へのレイキャストを行う
            if (Physics.Raycast(ray, out RaycastHit hit, 2.5f, defaultLayerMask))
            {
                // 親がない場合
                if (hit.collider.transform.parent == null)
                {
                    // This exit ends the frame before the selection-change check and the input
                    // handling below.
                    selectedGrabbableItem = null;
                    return;
                }

                // 選択を更新
                GrabbableItem i_grabbableItem = hit.collider.transform.parent.GetComponent<GrabbableItem>();
                if (i_grabbableItem != null)
                {
                    selectedGrabbableItem = i_grabbableItem;
                }
                else
                {
                    selectedGrabbableItem = null;
                }
            }
            else
            {
                selectedGrabbableItem = null;
            }

            // 選択が変わった場合はグラブ不具合防止のためグラブを数フレーム間無効にする
            if (preSelectedGrabbableItem != selectedGrabbableItem)
            {
                // DisableGrabber sets the flag before its first wait, so the check below already
                // sees it in this frame. Pointing at a new item and pressing in the same frame
                // therefore does nothing, and the grab works from about 0.06 seconds later.
                DisableGrabber(0.06f);
            }

            // フレーム終了
            preSelectedGrabbableItem = selectedGrabbableItem;

            // グラブ無効時抜け
            if (disableGrabber)
            {
                return;
            }

            // グラブ入力
            if (interactAction.WasPressedThisFrame() && selectedGrabbableItem != null)
            {
                // Interact grabs only items with enableGrab on and disableGrabTime off. GrabAll
                // below checks only enableGrabAll.
                if (selectedGrabbableItem.enableGrab && selectedGrabbableItem.disableGrabTime == false)
                {
                    Grab(selectedGrabbableItem);
                }
            }
            // If Interact already grabbed this frame, this second Grab call returns early because
            // an item is held.
            if (grabAllAction.WasPressedThisFrame() && selectedGrabbableItem != null)
            {
                if (selectedGrabbableItem.enableGrabAll)
                {
                    Grab(selectedGrabbableItem);
                }
            }

            // サブ操作入力
            if (subInteractAction.WasPressedThisFrame() && selectedGrabbableItem != null && selectedGrabbableItem.subInteractToGrab)
            {
                // SubInteract grabs only items flagged subInteractToGrab, and the return ends the
                // frame.
                Grab(selectedGrabbableItem);

                return;
            }

        }
        // 何かをすでに持っている場合の処理
        else
        {
            // Each held frame starts from a guide that is not force-enabled and has its normal box
            // size. The tool path re-applies either change only when its case matches.
            releaseGuide.SetIsForceEnable(false);
            releaseGuide.ResetBoxColSize();      // サイズ変更をリセット

            // ツールかどうか
            if (grabbedItem.TryGetComponent<ToolItemBase>(out var grabbedToolItem))
            {
                // Any item with a ToolItemBase takes the tool path. That path calls the normal
                // check itself when no tool-specific target applies.
                CheckToolReleasePoint(ray, grabbedToolItem);

                return;
            }

            // ツール以外
            CheckNormalReleasePoint(ray);
        }
    }

    /// <summary>
    /// Tool placement checks in order: fixed release spots for this tool, then interactables (where
    /// a press uses the tool instead of placing it), then matching tool holders, then the fixed
    /// spot itself, then normal placement.
    /// </summary>
    private void CheckToolReleasePoint(Ray ray, ToolItemBase grabbedToolItem)
    {
        // A miss hides the guide and ends the check. Unlike a parentless hit, it does not fall
        // back to normal placement.
        if (Physics.Raycast(ray, out RaycastHit hit, 3.0f, toolLayerMask))
        {
            // レイキャストで特定の地面を取得
            if (!releaseGuideObj.activeSelf)
            {
                // The guide is shown with the item's mesh as soon as anything is hit, before it is
                // known which case applies. Later branches hide or move it.
                releaseGuideObj.SetActive(true);
                releaseGuide.SetMesh(grabbedItem.GetActiveMesh());
                releaseGuide.ResetBoxColSize();      // サイズ変更をリセット
            }

            if (hit.collider.transform.parent == null)
            {
                CheckNormalReleasePoint(ray);

                return;
            }

            bool hasFixedPointRelease = false;
            // ツール固定位置で置く場合
            ToolReleaseFixedPos[] toolReleaseFixedPosArray = hit.collider.transform.parent.GetComponents<ToolReleaseFixedPos>();
            if (toolReleaseFixedPosArray != null && toolReleaseFixedPosArray.Length > 0)
            {
                foreach (ToolReleaseFixedPos toolReleaseFixedPos in toolReleaseFixedPosArray)
                {
                    if (grabbedToolItem.ToolData == toolReleaseFixedPos.targetToolData)
                    {
                        if (!toolReleaseFixedPos.isDisable)
                        {
                            releaseGuideObj.transform.position = toolReleaseFixedPos.releasePosTf.position;
                            releaseGuideObj.transform.rotation = toolReleaseFixedPos.releasePosTf.rotation;

                            releaseGuide.SetIsForceEnable(true);
                            hasFixedPointRelease = true;
                            break;
                        }
                    }
                }
            }

            // 対象はインタラクト可能か
            var interactables = hit.collider.transform.parent.GetComponents<InteractableBase>();
            // A hit collider carrying GrabbableItemToChild is not treated as an interactable, so
            // the check moves on to holders and placement.
            if (interactables != null && interactables.Length > 0 && !hit.collider.TryGetComponent<GrabbableItemToChild>(out var GrabbableToChildComp))
            {
                if (!hasFixedPointRelease)
                {
                    if (releaseGuideObj.activeSelf)
                    {
                        releaseGuideObj.SetActive(false);
                    }
                }

                // On a press, every interactable on the parent receives the tool, and the tool
                // stays in hand. Presses within 0.06 seconds of the grab are ignored.
                if (interactAction.WasPressedThisFrame() && IsEnableToolInteract)
                {
                    foreach (var interactable in interactables)
                    {
                        interactable.Interact(grabbedToolItem);
                    }
                    ReticleManager.Instance.itemDetailUi.UpdateSelectedItemStatus();
                }

                return;
            }

            // 対象はツール保管場所か
            if (hit.collider.transform.parent.TryGetComponent<ToolHolder>(out var toolHolder))
            {
                // A holder for a different tool is ignored, and the checks continue below.
                if (grabbedToolItem.ToolData == toolHolder.targetToolData)
                {
                    releaseGuideObj.transform.position = toolHolder.HoldPosTf.position;
                    releaseGuideObj.transform.rotation = toolHolder.HoldPosTf.rotation;

                    // リリースガイドのBoxColliderサイズを変更
                    releaseGuide.SetSmallBoxSize();
                    if (interactAction.WasPressedThisFrame() && releaseGuide.IsEnableRelease)
                    {
                        // The holder takes the tool first. Only the item's own Release is called
                        // here, not this class's Release, so this class does no unparenting or
                        // placing. The fields are then cleared the same way Release clears them.
                        toolHolder.HoldItem(grabbedToolItem);

                        grabbedItem.Release();
                        OnItemReleased?.Invoke(this);

                        grabbedItem = null;
                        grabbedStackableItem = null;
                        grabbedItemToolData = null;

                        releaseGuideObj.SetActive(false);
                    }

                    return;
                }
            }

            // A fixed spot with nothing to use the tool on takes it at the spot itself.
            if (hasFixedPointRelease)
            {
                // Unlike the holder case, this press also respects the item's disableReleaseTime,
                // and the tool is placed at the guide's pose.
                if (interactAction.WasPressedThisFrame() && releaseGuide.IsEnableRelease && grabbedItem.disableReleaseTime == false)
                {
                    Release(releaseGuideObj.transform.position, releaseGuideObj.transform.rotation);
                }

                return;
            }

            // No tool-specific target matched, so the tool is placed like any other item.
            CheckNormalReleasePoint(ray);

            return;
        }
        else
        {
            if (releaseGuideObj.activeSelf)
            {
                releaseGuideObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs a chain of refusals, and each one hides the guide and returns. Only a hit that passes
    /// all of them moves the guide and takes release input.
    /// </summary>
    private void CheckNormalReleasePoint(Ray ray)
    {
        if (!IsEnableRelease)
        {
            if (releaseGuideObj.activeSelf)
            {
                releaseGuideObj.SetActive(false);
            }

            return;
        }

        // レイキャストで地面を取得
        if (Physics.Raycast(ray, out RaycastHit hit, 3.0f, defaultLayerMask))
        {
            // 法線が60度以上傾いていたら置けないようにする
            if (hit.normal.y < 0.5f)
            {
                // Example: a 45 degree slope has a normal y of about 0.71 and passes, while a 70
                // degree slope has about 0.34 and is refused here.
                if (releaseGuideObj.activeSelf)
                {
                    releaseGuideObj.SetActive(false);
                }

                return;
            }

            // レイキャストが特定の対象に当たっているか
            if (hit.collider.transform.parent != null)
            {
                // 特定の対象に当たった場合
                if (hit.collider.transform.parent.TryGetComponent<InteractableBase>(out var interactableComponent))
                {
                    // 特別対象になっていなければ置けない
                    if (!hit.collider.TryGetComponent<GrabbableItemToChild>(out var GrabbableToChildComp))
                    {
                        if (releaseGuideObj.activeSelf)
                        {
                            releaseGuideObj.SetActive(false);
                        }

                        return;
                    }
                }
            }

            // 放置禁止ラインの場合はリリースを止める
            if (hit.point.x >= ActiveGameManager.Instance.releaseDisablePosTf.position.x)
            {
                // Any hit whose world X is at or beyond the marker transform's X is refused,
                // whatever its height.
                if (releaseGuideObj.activeSelf)
                {
                    releaseGuideObj.SetActive(false);
                }

                return;
            }

            // そのアイテムが置ける高さか
            if (grabbedItemToolData != null)
            {
                // Both flags split at the same world height of 0.12. canReleaseOnlyGround refuses
                // hits above it, and canReleaseGround false refuses hits at or below it. Example:
                // a hit at y 0.3 passes only without canReleaseOnlyGround, and a hit at y 0.05
                // passes only with canReleaseGround.
                if (grabbedItemToolData.canReleaseOnlyGround == true && hit.point.y > 0.12f)
                {
                    if (releaseGuideObj.activeSelf)
                    {
                        releaseGuideObj.SetActive(false);
                    }

                    return;
                }

                if (grabbedItemToolData.canReleaseGround == false && hit.point.y <= 0.12f)
                {
                    if (releaseGuideObj.activeSelf)
                    {
                        releaseGuideObj.SetActive(false);
                    }

                    return;
                }
            }

            // 置けるようにしガイドを更新
            if (!releaseGuideObj.activeSelf)
            {
                releaseGuideObj.SetActive(true);
                releaseGuide.SetMesh(grabbedItem.GetActiveMesh());
                releaseGuide.ResetBoxColSize();      // サイズ変更をリセット
            }

            // The guide is lifted 0.005 above the hit point, while the released item is placed at
            // the hit point itself.
            releaseGuideObj.transform.position = hit.point + (Vector3.up * 0.005f);
            // The guide adds the item's angleOffset to the yaw, while the release calls below use
            // only releaseAngle around Y.
            releaseGuideObj.transform.rotation = Quaternion.Euler(grabbedItem.angleOffset.x,
                                                                  releaseAngle + grabbedItem.angleOffset.y, grabbedItem.angleOffset.z);
            if (interactAction.WasPressedThisFrame() && releaseGuide.IsEnableRelease && grabbedItem.disableReleaseTime == false)
            {
                Release(hit.point, Quaternion.Euler(0, releaseAngle, 0));
            }

            // Both presses can land in one frame. If Interact released first, grabbedStackableItem
            // is already null, so this branch is skipped.
            if (grabbedStackableItem != null && grabAllAction.WasPressedThisFrame() && releaseGuide.IsEnableRelease && grabbedItem.disableReleaseTime == false)
            {
                ReleaseStackedSingleItem(hit.point, Quaternion.Euler(0, releaseAngle, 0));
            }
        }
        else
        {
            if (releaseGuideObj.activeSelf)
            {
                releaseGuideObj.SetActive(false);
            }
        }
    }

    // 積み上がっているアイテムから1つだけ置く
    public void ReleaseStackedSingleItem(Vector3 pos, Quaternion rot)
    {
        // Also needs grabbedStackableItem to be set, which CheckNormalReleasePoint checks before
        // calling. A new copy of the stack's prefab is spawned and released at the given pose, and
        // the count drops by one. The stack stays in hand, and no released event is raised.
        if (!IsItemGrabbed) { return; }

        GameObject i_spawnedItemObj = Instantiate(grabbedStackableItem.SpawnItemPf, pos, rot);
        i_spawnedItemObj.GetComponent<GrabbableItem>().Release();

        grabbedStackableItem.AddAmount(-1);
    }

    // 持っているアイテムをリリース
    public void Release(Vector3 pos, Quaternion rot)
    {
        if (!IsItemGrabbed)
        {
            return;
        }

        // Unparenting first makes the position and rotation below apply in world space rather than
        // relative to the hand point.
        grabbedItem.transform.SetParent(null);
        grabbedItem.transform.position = pos;
        grabbedItem.transform.rotation = rot;

        grabbedItem.Release();

        OnItemReleased?.Invoke(this);

        grabbedItem = null;
        grabbedStackableItem = null;
        grabbedItemToolData = null;

        releaseGuideObj.SetActive(false);
    }

    // アイテムを持つ
    public void Grab(GrabbableItem grabbableItem, bool applyAngle = true)
    {
        // Does nothing while holding, so only the first of several grab inputs in a frame takes
        // effect.
        if (IsItemGrabbed)
        {
            return;
        }

        // Starts the 0.06 second window that blocks tool use and release.
        lastGrabTime = Time.time;

        grabbedItem = grabbableItem;
        grabbedStackableItem = grabbableItem.GetComponent<IStackableItem>();
        // Null when the item has no ToolItemBase.
        grabbedItemToolData = grabbedItem.GetComponent<ToolItemBase>()?.ToolData;

        // With applyAngle false, the previous releaseAngle is kept.
        if (applyAngle)
        {
            // グラブ時はグラブアイテムの向き
            releaseAngle = grabbableItem.transform.eulerAngles.y;
        }

        if (grabbedItem.grabPosType == GrabbableItem.GrabPosType.DefaultSizeItem)
        {
            grabbedItem.transform.SetParent(grabPosTf);
        }
        else if (grabbedItem.grabPosType == GrabbableItem.GrabPosType.MiddleSizeItem)
        {
            grabbedItem.transform.SetParent(middleItemGrabPosTf);
        }
        else if (grabbedItem.grabPosType == GrabbableItem.GrabPosType.LargeSizeItem)
        {
            grabbedItem.transform.SetParent(largeItemGrabPosTf);
        }
        else
        {
            grabbedItem.transform.SetParent(smallItemGrabPosTf);
        }

        // The local pose is the item's grabPosOffset and grabAngleOffset, relative to the chosen
        // hand point.
        grabbedItem.transform.SetLocalPositionAndRotation(new Vector3(0, 0, 0) + grabbedItem.grabPosOffset,
                                                          Quaternion.Euler(grabbedItem.grabAngleOffset));
        grabbedItem.Grab();
        GameEventCenter.TriggerItemGrabbed(grabbedItem);

        if (grabbableItem.TryGetComponent<ToolKama>(out var i_kamaComp))
        {
            GameEventCenter.TriggerInteracted("grab_kama");
        }

        ReticleManager.Instance.itemDetailUi.UpdateSelectedItemStatus();

        OnItemGrabbed?.Invoke(this);
    }

    // アイテムを削除
    public void DestroyGrabbedItem()
    {
        if (!IsItemGrabbed)
        {
            return;
        }

        // Release(false) and the event run before the destroy. Unity removes the object at the end
        // of the frame, so handlers can still reach it.
        grabbedItem.Release(false);

        OnItemReleased?.Invoke(this);

        Destroy(grabbedItem.gameObject);
        grabbedItem = null;
        grabbedStackableItem = null;
        grabbedItemToolData = null;

        releaseGuideObj.SetActive(false);

        ReticleManager.Instance.itemDetailUi.UpdateSelectedItemStatus();
    }

    // 回転処理
    private void ItemRotate()
    {
        if (!IsItemGrabbed)
        {
            return;
        }

        // Each press moves one 45 degree step, with the direction taken from the sign of the axis
        // value. A value of zero changes nothing.
        if (rotateAction.WasPressedThisFrame())
        {
            // リリースの回転
            float i_rotateValue = rotateAction.ReadValue<float>();

            if (i_rotateValue > 0.0f)
            {
                releaseAngle += 45.0f;
            }
            else if (i_rotateValue < 0.0f)
            {
                releaseAngle -= 45.0f;
            }

            // 最大値最小値を変更
            if (releaseAngle > 360.0f)
            {
                // Wrap examples: 330 + 45 gives 375, which wraps to 15, and 0 - 45 gives -45,
                // which wraps to 315. A value of exactly 360 is left as is.
                releaseAngle -= 360.0f;

                return;
            }

            if (releaseAngle < 0.0f)
            {
                releaseAngle += 360.0f;
            }
        }
    }

    /// <summary>
    /// A call made while the grabber is already disabled is ignored, so overlapping calls never
    /// extend or stack the lock.
    /// </summary>
    public void DisableGrabber(float duration)
    {
        if (disableGrabber)
        {
            return;
        }
        StartCoroutine(DisableGrabberRoutine(duration));
    }

    /// <summary>
    /// If this object is disabled during the wait, the coroutine stops; OnDisable lifts the flag.
    /// </summary>
    private IEnumerator DisableGrabberRoutine(float duration)
    {
        disableGrabber = true;
        yield return new WaitForSeconds(duration);
        disableGrabber = false;
    }

    private void OnDisable()
    {
        // The routine that would lift it stops with this object.
        disableGrabber = false;
    }
}
