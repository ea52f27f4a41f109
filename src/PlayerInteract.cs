/*
 * Each Update finds the InteractableBase components on the parent of whatever the center-screen
 * ray hits. It sends pointed, unpointed and pointing calls as that set changes, turns Interact
 * presses into click and hold calls, and forwards SubInteract and cancel presses. Every call
 * passes PlayerGrabber's held item. PlayerGrabber runs in LateUpdate, so these calls see the item
 * as held before that frame's grab or release. Hold progress is shown through ReticleManager's
 * fill amount and reset when the targets are lost or controls are locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// プレイヤーのインタラクト処理
/// </summary>
public class PlayerInteract : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private List<InteractableBase> selectedInteractables = new List<InteractableBase>(4); // 現在選択されている対象
    private readonly List<InteractableBase> preSelectedInteractables = new List<InteractableBase>(4); // 直前の選択情報
    /// <summary>
    /// Reused each frame as the GetComponents target.
    /// </summary>
    private readonly List<InteractableBase> componentsBuffer = new List<InteractableBase>(8);
    public bool IsInteractableSelected => selectedInteractables != null && selectedInteractables.Count > 0;

    [Header("Settings")]
    [SerializeField] private LayerMask layerMask; // Interact対象用レイヤー

    // Holdインタラクトの時間(秒)
    private const float HOLD_DURATION = 0.6f; // 長押しと判定する秒数

    // Hold測定用変数
    private float pressTimer = 0f;
    private bool isHoldingTriggered = false; // Holdが発火済みか
    private bool interactCalled = false;

    private PlayerGrabber playerGrabber;

    // プレイヤーインプット
    private PlayerInput playerInput;

    // キャッシュ
    private InputAction interactAction;
    private InputAction subInteractAction;
    private InputAction cancelAction;

    private void Start()
    {
        playerGrabber = GetComponent<PlayerGrabber>();

        playerInput = GetComponent<PlayerInput>();
        interactAction = playerInput.actions.FindAction("Interact");
        subInteractAction = playerInput.actions.FindAction("SubInteract");
        cancelAction = playerInput.actions.FindAction("CancelAction");
    }

    void Update()
    {
        // Locking resets the hold but leaves the selection as it was, so no unpointed call fires
        // until control returns.
        if (GeneralGameManager.IsLockControl || GeneralGameManager.isEventRunning)
        {
            ResetHoldState();
            return;
        }

        // The selection is refreshed before input, so presses act on this frame's targets.
        UpdateSelectedInteractables();
        HandleInteractionInput();
        HandleSubInteractionInput();
    }

    /// <summary>
    /// 毎フレームのレイキャストで対象を更新しトリガー
    /// </summary>
    private void UpdateSelectedInteractables()
    {
        // 前回の選択状態を退避
        preSelectedInteractables.Clear();
        preSelectedInteractables.AddRange(selectedInteractables);
        selectedInteractables.Clear();

        Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
        const float rayDistance = 2.5f;

        if (Physics.Raycast(ray, out var hit, rayDistance, layerMask))
        {
            var parentTransform = hit.collider.transform.parent;
            if (parentTransform != null)
            {
                componentsBuffer.Clear();
                // All InteractableBase components on the parent are collected, so one object can
                // respond through several handlers.
                parentTransform.GetComponents(componentsBuffer);
                if (componentsBuffer.Count > 0)
                {
                    selectedInteractables.AddRange(componentsBuffer);
                }
            }
        }

        // OnPointed：新たに検出された対象
        for (int i = 0; i < selectedInteractables.Count; i++)
        {
            var current = selectedInteractables[i];
            // Newly pointed targets also get OnPointing in this same frame, from the last loop.
            if (!preSelectedInteractables.Contains(current))
                current.OnPointed(playerGrabber.grabbedItem);
        }

        // OnUnpointed：検出から外れた対象
        for (int i = 0; i < preSelectedInteractables.Count; i++)
        {
            var prev = preSelectedInteractables[i];
            if (!selectedInteractables.Contains(prev))
                prev.OnUnpointed(playerGrabber.grabbedItem);
        }

        // OnPointing：常に検出中の対象
        for (int i = 0; i < selectedInteractables.Count; i++)
        {
            selectedInteractables[i].OnPointing(playerGrabber.grabbedItem);
        }
    }

    /// <summary>
    /// メインインタラクト入力検知
    /// 押してクリック/長押ししてホールドの扱いにする
    /// UIの表示も管轄
    /// </summary>
    private void HandleInteractionInput()
    {
        // Losing every target mid-hold resets the timer without calling InteractHoldRelease.
        if (selectedInteractables == null || selectedInteractables.Count == 0)
        {
            ResetHoldState();
            return;
        }

        // ボタン押下開始
        if (interactAction.WasPressedThisFrame())
        {
            // The press frame also counts as pressed below, so the timer starts with this frame's
            // deltaTime.
            pressTimer = 0f;
            isHoldingTriggered = false;
            ReticleManager.Instance.SetHoldFillAmount(0);

            foreach (var interactable in selectedInteractables)
            {
                interactable.Interact(playerGrabber.grabbedItem);
            }

            ReticleManager.Instance.itemDetailUi.UpdateSelectedItemStatus();
        }

        // 押し続け検知（Hold）
        if (interactAction.IsPressed() && !isHoldingTriggered)
        {
            pressTimer += Time.deltaTime;

            // UIにホールドの途中経過を表示
            if (System.Linq.Enumerable.Any(selectedInteractables, interactable => interactable.hasHoldInteract == true))
            {
                // Example: 0.3 seconds into a hold, the fill is 0.3 / 0.6 = 0.5.
                ReticleManager.Instance.SetHoldFillAmount(pressTimer / HOLD_DURATION);
            }

            // The hold fires once per press, and isHoldingTriggered blocks further hold calls
            // until release. The timer is not reset when the targets change, so a hold begun on
            // one object can fire on another.
            if (pressTimer >= HOLD_DURATION)
            {
                isHoldingTriggered = true;

                foreach (var interactable in selectedInteractables)
                {
                    interactable.InteractHold(playerGrabber.grabbedItem);
                }
            }
        }

        // ボタン離した
        if (interactAction.WasReleasedThisFrame())
        {
            // A short press ends with no hold calls at all, only the Interact sent at the press.
            if (isHoldingTriggered)
            {
                // Hold切れ目のアクション
                foreach (var interactable in selectedInteractables)
                {
                    interactable.InteractHoldRelease(playerGrabber.grabbedItem);
                }
            }

            ResetHoldState();
        }
    }

    /// <summary>
    /// サブインタラクト入力検知
    /// </summary>
    private void HandleSubInteractionInput()
    {
        if (selectedInteractables == null || selectedInteractables.Count == 0)
        {
            return;
        }

        // サブインタラクト入力
        if (subInteractAction.WasPressedThisFrame())
        {
            foreach (var interactable in selectedInteractables)
            {
                interactable.SubInteract(playerGrabber.grabbedItem);
            }

            ReticleManager.Instance.itemDetailUi.UpdateSelectedItemStatus();
        }

        // キャンセル入力
        if (cancelAction.WasPressedThisFrame())
        {
            // Cancel reads the CancelAction action, which is separate from the Cancel action that
            // PlayerInputHandler forwards.
            foreach (var interactable in selectedInteractables)
            {
                interactable.CancelInteract();
            }

            ReticleManager.Instance.itemDetailUi.UpdateSelectedItemStatus();
        }
    }

    private void ResetHoldState()
    {
        pressTimer = 0f;
        isHoldingTriggered = false;
        ReticleManager.Instance.SetHoldFillAmount(0);
    }
}
