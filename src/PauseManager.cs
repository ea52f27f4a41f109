/*
 * Freezes gameplay behind a pause menu and restores it on resume. Pause requests come from a game
 * event, from a gamepad connecting or disconnecting (checked each frame), and from the window
 * losing focus. Pause checks them against a start-up delay, any open UI and the control lock. It
 * then stops time in single-player mode, shows the canvas, locks control and frees the pointer.
 * Unpause reverses this, but a coroutine hands the control lock back one frame later. While
 * paused, Update keeps the pointer locked or unlocked to match whether a gamepad is in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ポーズしたらゲームの時間停止して、ポーズメニュー出す
public class PauseManager : SingletonMonoBehaviour<PauseManager>
{
    [Header("Status")]
    public bool isPause;  // ポーズ中かどうかのフラグ
    public bool isGamepadConnect; // ゲームパッドが繋がっているか
    /// <summary>
    /// Connection state from the previous frame; only a difference between it and isGamepadConnect
    /// triggers a pause.
    /// </summary>
    bool preGamepadConnect;

    [Header("Setting")]
    [SerializeField] YesNoDialog yesNoDialog;
    [SerializeField] GameObject pauseCanvas;
    [SerializeField] GameObject[] disableButtonsIfGameInactive;
    /// <summary>
    /// Menu buttons that are hidden for a simple pause and shown for a full one.
    /// </summary>
    [SerializeField] GameObject[] buttons;

    /// <summary>
    /// Taken from pauseCanvas in Start; SetAlpha and SetInteractable dereference it, so they need
    /// Start to have run.
    /// </summary>
    CanvasGroup canvasGroup;

    // ポーズ前の状態保存用
    float timeScaleBeforePause;
    bool isLockControlBeforePause;  // ポーズ前のアンロック状態
    float pauseEnableTime;          // キー入力有効化開始時刻
    const float PAUSE_ENABLE_DELAY = 1f; // キー入力無効化時間

    /// <summary>
    /// Blocks pause input for the first PAUSE_ENABLE_DELAY seconds: an Awake at Time.time 0.2 makes
    /// Pause return early until 1.2. It also subscribes to the difficulty UI singleton, which must
    /// therefore already exist when this Awake runs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // ゲーム開始直後（チュートリアル画面表示と被る）
        pauseEnableTime = Time.time + PAUSE_ENABLE_DELAY;

        // イベント購読
        GameEventCenter.OnPause += OnTriggerPause;
        // 難易度変更イベント購読
        SingletonMonoBehaviour<DifficultySelectUi>.Instance.OnClose += OnCloseDifficultySelectUi;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // イベント購読解除
        GameEventCenter.OnPause -= OnTriggerPause;
        // The difficulty UI may already be gone at teardown, so it is checked before
        // unsubscribing.
        if (SingletonMonoBehaviour<DifficultySelectUi>.Instance != null)
        {
            SingletonMonoBehaviour<DifficultySelectUi>.Instance.OnClose -= OnCloseDifficultySelectUi;
        }
    }

    void Start()
    {
        pauseCanvas.SetActive(false);
        canvasGroup = pauseCanvas.GetComponent<CanvasGroup>();

        // Both flags start with the same value, so the first CheckGamepadState sees no change and
        // does not pause.
        isGamepadConnect = Gamepad.current != null;
        preGamepadConnect = isGamepadConnect;
    }

    void Update()
    {
        CheckGamepadState();
        CheckMousePointer();
    }

    // 難易度変更を閉じた時
    void OnCloseDifficultySelectUi(bool canceled)
    {
        // Re-enables the menu once the difficulty window closes, whether or not it was cancelled.
        SetInteractable(true);
    }

    public void SetInteractable(bool isEnable)
    {
        canvasGroup.interactable = isEnable;
    }

    // ポーズ中のマウスポインターの状態更新
    void CheckMousePointer()
    {
        // Pointer handling runs only while paused.
        if (isPause == false) return;

        // ゲームパッドが有効ならポインター非表示にして向き固定
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.isUseGamepad)
        {
            MousePointerManager.Lock();
        }
        else
        {
            // ポインター非表示を解除
            if (MousePointerManager.isLock)
            {
                MousePointerManager.Unlock(false);
            }
        }
    }

    // ゲームのポーズ入力の処理（イベント経由で購読解除することがあるため、メソッドに分ける）
    void OnTriggerPause()
    {
        // One event both opens and closes the menu.
        if (isPause) Unpause();
        else Pause(false);
    }

    // ポーズ
    public void Pause(bool isSimple = false)
    {
        // キー入力有効化時刻までの場合は早期リターン（ポーズ入力を無効にする）
        if (Time.time < pauseEnableTime) return;

        // Another open UI takes precedence, so no pause opens over it.
        if (GeneralGameManager.IsShowAnyUi()) return;

        // 他のUIなどで操作ロック中は早期リターン
        if (GeneralGameManager.isLockControl) return;

        // 簡易ポーズ時はボタンを非表示にする
        for (int i = 0; i < buttons.Length; i++)
        {
            // This runs before the isPause check, so a focus-loss call during a full pause still
            // hides the buttons, and a later full-pause request shows them again.
            buttons[i].SetActive(!isSimple);
        }

        if (isPause) return;

        isPause = true;
        timeScaleBeforePause = Time.timeScale;

        // オフライン状態の時のみ時間を止める
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.onlineMode == GeneralGameManager.OnlineMode.Single)
        {
            // In online modes time keeps running, and only the menu and the control lock apply.
            Time.timeScale = 0f;
        }

        SetAlpha(1f);
        SetInteractable(true);
        pauseCanvas.SetActive(true);

        // 操作ロックを有効化して移動や操作をできないようにする
        isLockControlBeforePause = GeneralGameManager.isLockControl;
        GeneralGameManager.isLockControl = true;

        SoundManager.Instance.PlayConfirmSound();

        // ポインターを見えるようにする
        MousePointerManager.Unlock(true);
        // Clears any selected UI element so no button starts highlighted.
        EventSystem.current.SetSelectedGameObject(null);
    }

    // ポーズ終了（つづける）
    public void Unpause()
    {
        // 難易度変更小窓や設定変更小窓を開いている間はポーズを終了しない
        if (SingletonMonoBehaviour<DifficultySelectUi>.Instance.isShow) return;
        if (SingletonMonoBehaviour<SettingManager>.Instance.isShow) return;

        // Checked after the sub-window guards, which return even when not paused.
        if (isPause == false) return;
        
        isPause = false;
        Time.timeScale = 1f;
        pauseCanvas.SetActive(false);

        // ポインターを見えなくする
        MousePointerManager.Lock();
        EventSystem.current.SetSelectedGameObject(null);

        // Control is restored one frame later by UnlockDelayRoutine, so the rest of this frame
        // still treats control as locked.
        StartCoroutine(UnlockDelayRoutine());
    }

    IEnumerator UnlockDelayRoutine()
    {
        // Waits until the next frame before restoring the lock state saved in Pause.
        yield return null;
        // 操作ロック解除
        GeneralGameManager.isLockControl = isLockControlBeforePause;
    }

    // ゲームパッドの接続状態の更新
    void CheckGamepadState()
    {
        // Gamepad.current is null when no gamepad is present. A change from the last frame in
        // either direction requests a full pause. If the game is already paused, Pause only
        // re-shows the buttons.
        isGamepadConnect = Gamepad.current != null;

        // ゲームパッドが接続/切断されたら
        if (isGamepadConnect != preGamepadConnect)
        {
            // ポーズ入力
            Pause(false);
        }

        preGamepadConnect = isGamepadConnect;
    }

    public void SetActiveCanvas(bool isActive)
    {
        pauseCanvas.SetActive(isActive);
    }

    public void SetAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }

    public void CloseYesNoDialog()
    {
        yesNoDialog.Close(false);
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus opens a simple pause with the buttons hidden; regaining focus does not
        // unpause.
        if (!focus)
        {
            // 他のウィンドウをクリックしてアプリがフォーカスを外れた時は強制的に簡易ポーズ（ボタンは非表示）
            Pause(true);
        }
    }
}
