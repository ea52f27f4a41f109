/*
 * Holds game-wide status (play mode, online mode, stage, language, input device) and the static
 * flags that other screens consult before accepting input. On enable it picks a language from the
 * OS and starts a coroutine that waits for the Steam platform singleton to report a player ID
 * before initializing save data. Every frame it decides whether the player is using a gamepad or
 * keyboard and mouse. It also offers language cycling and scene changes through SceneLoader.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class GeneralGameManager : SingletonMonoBehaviour<GeneralGameManager>
{
    [Header("Game Status")]
    public OnlineMode onlineMode;
    public GameMode gameMode;
    public ObscuredInt currentStageNum;
    /// <summary>
    /// Rewritten every frame by CheckUsingGamepad; MousePointerManager reads it to keep the cursor
    /// locked.
    /// </summary>
    public bool isUseGamepad;

    [Header("Session Status")]
    public string lastSessionName;
    public bool skipSameSession;

    [Header("System Status")]
    public LanguageType lang;

    [Header("---DEBUG---")]
    [SerializeField] private bool isForceChange;
    [SerializeField] private LanguageType debugLangType;

    public static float currentFov = -1;

    private AudioSource audioSource;
    private static bool _isEventRunning;

    // タイトルメニュー操作可能フラグ（全画面に干渉するため）
    public static bool isTitleMenuEnableDelayed;
    // 操作ロックフラグ（ゲーム全体に干渉するため）
    public static bool isLockControl;

    public enum GameMode
    {
        Normal,
        Special,
    }

    public enum LanguageType
    {
        English,
        Japanese,
        Zh_cn,
        Zh_tw,
        Korean,
        /// <summary>
        /// None comes after Korean, so NextLang and PreviousLang, which wrap at Korean, never step
        /// onto it.
        /// </summary>
        None,
    }

    public enum OnlineMode
    {
        Single,
        Quick,
        Friend,
    }

    public static bool isEventRunning
    {
        get
        {
            return _isEventRunning;
        }
        set
        {
            _isEventRunning = value;
        }
    }

    /// <summary>
    /// Checks in order the explicit lock flag, a running event, a scene load, any open dialog and
    /// the PC monitor console, and returns true at the first that holds; each manager check is
    /// skipped when that singleton is absent.
    /// </summary>
    public static bool IsLockControl
    {
        get
        {
            // ロックフラグ
            if (isLockControl == true)
            {
                return true;
            }

            // カットシーン中は画面切り替えビジュアルを終えるまでロック
            if (isEventRunning ==
                true)
            {
                return true;
            }

            // 画面切り替え中はロック
            if (SingletonMonoBehaviour<SceneLoader>.Instance != null &&
                SingletonMonoBehaviour<SceneLoader>.Instance.isLoading == true)
            {
                return true;
            }

            // ダイアログ表示中はロック
            if (SingletonMonoBehaviour<DialogManager>.Instance != null &&
                SingletonMonoBehaviour<DialogManager>.Instance.IsShowAnyDialog() == true)
            {
                return true;
            }

            // コンソール表示中はロック
            if (SingletonMonoBehaviour<PcMonitorUi>.Instance?.isActive == true)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Seeds Unity's random generator from the millisecond part of the wall clock, which gives only
    /// 1000 possible seeds (0 to 999).
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // ゲーム状態を初期化
        Random.InitState(System.DateTime.Now.Millisecond);
    }

    private void OnEnable()
    {
        // システム側の言語設定
        lang = LanguageType.English;
        // Any system language not matched below keeps the English default set just above; this
        // mapping duplicates SetLangToSystem.
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            lang = LanguageType.Japanese;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            lang = LanguageType.Zh_cn;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            lang = LanguageType.Zh_tw;
        }
        else if (Application.systemLanguage == SystemLanguage.Korean)
        {
            lang = LanguageType.Korean;
        }

        // Started from OnEnable, so it runs again each time this object is re-enabled.
        StartCoroutine(LoadSaveDataRoutine());
    }

    private void Start()
    {
        // ターゲットFPS指定
        Application.targetFrameRate = 60;

        // 鳴動ボタンの音声ソースをキャッシュ
        audioSource = GetComponent<AudioSource>();
    }

    private IEnumerator LoadSaveDataRoutine()
    {
        // Polls once per frame, first until the platform singleton exists and then until its
        // playerID is filled in; save data is initialized only after both.
        while (SingletonMonoBehaviour<SteamPlatform>.Instance == null)
        {
            yield return null;
        }
        while (SingletonMonoBehaviour<SteamPlatform>.Instance.playerID.Equals(""))
        {
            yield return null;
        }

        // セーブデータをロード
        SaveDataBridge.Initialize();

        yield return null;
    }

    void Update()
    {
        CheckUsingGamepad();
    }

    /// <summary>
    /// Checks six screens in turn (PC monitor, pause, settings, day report, save data and
    /// difficulty select) and skips any whose singleton is absent; MousePointerManager allows mouse
    /// movement to free the cursor only while this is true.
    /// </summary>
    public static bool IsShowAnyUi()
    {
        // pc monitorがONの時はtrue
        if (SingletonMonoBehaviour<PcMonitorUi>.Instance != null &&
            SingletonMonoBehaviour<PcMonitorUi>.Instance.isActive == true)
        {
            return true;
        }

        // ポーズ画面がONの時はtrue
        if (SingletonMonoBehaviour<PauseManager>.Instance != null &&
            SingletonMonoBehaviour<PauseManager>.Instance.isPause == true)
        {
            return true;
        }

        // 設定画面がONの時はtrue
        if (SingletonMonoBehaviour<SettingManager>.Instance != null &&
            SingletonMonoBehaviour<SettingManager>.Instance.isShow == true)
        {
            return true;
        }

        // 日報画面がONの時はtrue
        if (SingletonMonoBehaviour<DayCompleteUi>.Instance != null &&

            SingletonMonoBehaviour<DayCompleteUi>.Instance.isShow == true)
        {
            return true;
        }

        // セーブデータ画面がONの時はtrue
        if (SingletonMonoBehaviour<SaveDataUi>.Instance != null &&
            SingletonMonoBehaviour<SaveDataUi>.Instance.isShow == true)
        {
            return true;
        }

        // 難易度選択画面がONの時はtrue
        if (SingletonMonoBehaviour<DifficultySelectUi>.Instance != null &&
            SingletonMonoBehaviour<DifficultySelectUi>.Instance.isShow == true)
        {
            return true;
        }

        return false;
    }

    public static string GetRandomName()
    {
        // The int overload of Random.Range excludes 9999, so names run from Player0000 to
        // Player9998, zero-padded to four digits.
        return "Player" + Random.Range(0, 9999).ToString("0000");
    }

    public bool IsOnlineMode()
    {
        // Single is the only non-online mode.
        return onlineMode == OnlineMode.Quick || onlineMode == OnlineMode.Friend;
    }

    public void PlaySound(AudioClip clip)
    {
        // PlayOneShot lets clips overlap instead of replacing the one already playing.
        audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Gamepad input sets the flag and mouse or keyboard input then clears it, so when both happen
    /// in the same frame, keyboard and mouse win; with no input at all, the flag keeps last frame's
    /// value.
    /// </summary>
    private void CheckUsingGamepad()
    {
        // ゲームパッドが接続されていないときはキーボードを操作してるとして扱う
        if (Gamepad.current == null)
        {
            // With no gamepad connected, input is always treated as keyboard and mouse.
            isUseGamepad = false;
            return;
        }

        // ゲームパッドを(移動系の)操作したことを検知
        if (Gamepad.current.leftStick.ReadValue().magnitude >
            0.3f)
        {
            // Stick tilt must exceed 0.3 of full deflection, so small resting drift does not count
            // as gamepad use.
            isUseGamepad =
                true;
        }
        if (Gamepad.current.rightStick.ReadValue().magnitude >
            0.3f)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.buttonNorth.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.buttonEast.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.buttonWest.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.buttonSouth.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.leftShoulder.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.rightShoulder.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.startButton.isPressed)
        {
            isUseGamepad =
                true;
        }
        if (Gamepad.current.selectButton.isPressed)
        {
            isUseGamepad =
                true;
        }


        // Mouseを操作したことを検知
        //＝＞されてたら、ゲームパッドではなくキーボードを使ってる扱いに上書きする
        if (Mouse.current != null)
        {
            if (Mouse.current.leftButton.isPressed)
            {
                isUseGamepad =
                    false;
            }
            if (Mouse.current.rightButton.isPressed)
            {
                isUseGamepad =
                    false;
            }
            if (Mouse.current.middleButton.isPressed)
            {
                isUseGamepad =
                    false;
            }
            // Any pointer movement since the last frame, however small, counts as mouse use.
            if ((Mouse.current.position.ReadValue() - Mouse.current.position.ReadValueFromPreviousFrame()).sqrMagnitude != 0)
            {
                isUseGamepad =
                    false;
            }
        }
        // Keyboardを操作したことを検知
        //＝＞されてたら、ゲームパッドではなくキーボードを使ってる扱いに上書きする
        if (Keyboard.current != null)
        {
            // Only W, A, S, D, Escape and Enter count as keyboard use; other keys leave the flag
            // unchanged.
            if (Keyboard.current.wKey.isPressed ||Keyboard.current.sKey.isPressed ||Keyboard.current.aKey.isPressed ||Keyboard.current.dKey.isPressed)
            {
                isUseGamepad = false;
            }
            if (Keyboard.current.escapeKey.isPressed ||Keyboard.current.enterKey.isPressed)
            {
                isUseGamepad = false;
            }
        }
    }

    #region 言語変更

    /// <summary>
    /// システムから言語を取得
    /// 対応していない言語は英語
    /// </summary>
    public void SetLangToSystem()
    {
        // Unsupported system languages fall back to this English default.
        lang = LanguageType.English;

        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            lang = LanguageType.Japanese;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            lang = LanguageType.Zh_cn;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            lang = LanguageType.Zh_tw;
        }
        else if (Application.systemLanguage == SystemLanguage.Korean)
        {
            lang = LanguageType.Korean;
        }
    }

    public void SetLang(LanguageType value)
    {
        lang = value;
    }

    /// <summary>
    /// 言語を変更
    /// </summary>
    public void SwitchLang()
    {
        // Cycles English, Japanese, Zh_cn, Zh_tw, Korean and back to English; None goes to
        // English.
        if (lang == LanguageType.English)
        {
            lang = LanguageType.Japanese;
        }
        else if (lang == LanguageType.Japanese)
        {
            lang = LanguageType.Zh_cn;
        }
        else if (lang == LanguageType.Zh_cn)
        {
            lang = LanguageType.Zh_tw;
        }
        else if (lang == LanguageType.Zh_tw)
        {
            lang = LanguageType.Korean;
        }
        else if (lang == LanguageType.Korean)
        {
            lang = LanguageType.English;
        }
        else
        {
            lang = LanguageType.English;
        }
    }

    /// <summary>
    /// 次の言語に変更
    /// </summary>
    public void NextLang()
    {
        // Relies on the enum order: Korean plus 1 is None, which is above Korean and so wraps to
        // English.
        lang++;
        if (lang > LanguageType.Korean)
        {
            lang = LanguageType.English;
        }
    }

    /// <summary>
    /// 前の言語に戻す
    /// </summary>
    public void PreviousLang()
    {
        // Stepping below English wraps to Korean; starting from None also gives Korean, since None
        // minus 1 is Korean.
        lang--;
        if (lang < LanguageType.English)
        {
            lang = LanguageType.Korean;
        }
    }

    #endregion

    #region ゲーム状態

    /// <summary>
    /// オンラインモードを設定
    /// </summary>
    public void SetOnlineMode(OnlineMode mode)
    {
        onlineMode = mode;
    }

    public bool IsNormalMode()
    {
        return gameMode == GameMode.Normal;
    }

    public bool IsSingleMode()
    {
        return onlineMode == OnlineMode.Single;
    }
    [ContextMenu("BackToTitle")]
    public void BackToTitle()
    {
        // Resets the time scale to 1 so that a paused scale does not carry into the title scene.
        Time.timeScale = 1;
        // Input stays locked through the transition, because IsLockControl reports true while this
        // flag is set.
        isLockControl = true;
        SingletonMonoBehaviour<SceneLoader>.Instance.SetSceneName("Title");
        SingletonMonoBehaviour<SceneLoader>.Instance.StartLoading(true);
        SceneLoader.isAllowNextScene = true;
    }
    public void LoadScene(string name)
    {
        StartCoroutine(LoadSceneRoutine(name));
    }
    /// <summary>
    /// Opens the loading canvas before starting the load; unlike BackToTitle, it passes false to
    /// StartLoading and leaves the time scale and the input lock untouched.
    /// </summary>
    IEnumerator LoadSceneRoutine(string name)
    {
        SingletonMonoBehaviour<SceneLoader>.Instance.OpenLoadingCanvas();

        SingletonMonoBehaviour<SceneLoader>.Instance.SetSceneName(name);
        SingletonMonoBehaviour<SceneLoader>.Instance.StartLoading(false);

        SceneLoader.isAllowNextScene = true;
        yield return null;
    }
    #endregion
}
