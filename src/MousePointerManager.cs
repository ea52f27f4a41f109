/*
 * Locks and hides the cursor while a gamepad is in use, and frees it on Escape or on mouse
 * movement while a menu is open. The static isLock mirrors the cursor state, so Lock and Unlock
 * return early when nothing would change. Unlock can set isKeepUnlock, and Lock always clears it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MousePointerManager : SingletonMonoBehaviour<MousePointerManager>
{
    // マウスポインター操作制御フラグ（ロックとの一時的な解除を判別するために追加）
    public static bool isKeepUnlock;
    // マウスポインターロックフラグ
    public static bool isLock;
    //マウスが動いたとみなす閾値
    private readonly float mouseMoveThreshold = 1f;

    /// <summary>
    /// A gamepad always forces the cursor lock; otherwise CheckUnlock runs, and while any UI is
    /// open a mouse move frees the cursor.
    /// </summary>
    void Update()
    {
        // ゲームパッド操作中は常にロック
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.isUseGamepad == true)
        {
            // Returning here skips CheckUnlock, so neither Escape nor mouse movement can free the
            // cursor while a gamepad is in use.
            MousePointerManager.Lock();
            return;
        }

        CheckUnlock();
    }

    private void CheckUnlock()
    {
        // ESC入力でUnlock
        if (Keyboard.current.escapeKey.wasPressedThisFrame == true)
        {
            MousePointerManager.Unlock();
        }

        // UI操作中のみマウスが動いてるかの判定
        if (GeneralGameManager.IsShowAnyUi() == true)
        {
            // マウスが動いたら解除
            // NOTE:ある程度の閾値を超えた場合に解除
            Vector2 moveVector = Mouse.current.position.ReadValueFromPreviousFrame() - Mouse.current.position.ReadValue();
            // Compares a squared length against 1, so a one-pixel step (squared length 1) is not
            // enough, but a diagonal step of (1,1) (squared length 2) unlocks; the subtraction
            // order does not matter because only the length is used.
            if (moveVector.sqrMagnitude >
                (mouseMoveThreshold))
            {
                Unlock();
            }
        }
    }

    #region マウスポインター操作制御
    public static void Lock()
    {
        // すでにロック中なら何もしない
        if (isLock == true)
        {
            return;
        }

        // ロック状態に変更
        isLock = true;
        // Locking always clears any keep-unlock request made by an earlier Unlock.
        isKeepUnlock = false;

        // マウスポインターを固定
        Cursor.lockState = CursorLockMode.Locked;

        // マウスポインターを非表示
        Cursor.visible = false;
    }

    /// <summary>
    /// keepUnlock defaults to false and is stored in isKeepUnlock only when the cursor was actually
    /// locked.
    /// </summary>
    public static void Unlock(bool keepUnlock = false)
    {
        // ロック中じゃないなら何もしない

        if (isLock == false)
        {
            return;
        }
        Debug.Log("MousePointerManager.Unlock");

        // 解除状態に変更
        isLock =
            false;
        isKeepUnlock =
            keepUnlock;

        // マウスポインターの固定を解除
        Cursor.lockState =
            CursorLockMode.None;

        // マウスポインターを再度表示
            Cursor.visible =
                true;
    }
    #endregion
}
