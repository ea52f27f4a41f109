/*
 * Runs the settings screen. OnEnable loads saved preferences into the sliders and toggles, and
 * Start then hides the canvas and applies music, effect, quality, frame-limit and v-sync values
 * from those controls, so the load must come before the apply. The Apply methods turn integer
 * slider positions into mixer decibels, quality levels, frame rates and v-sync counts. OpenSetting
 * hides the title and pause menus, and SaveAndExit saves, restores them and raises
 * OnSettingClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using CodeStage.AntiCheat.Storage;

public class SettingManager : SingletonMonoBehaviour<SettingManager>
{
    
    // 다른 클래스에서 설정이 종료되었을 때에 실행할 리스너입니다.
    public event System.Action OnSettingClosed;

    [Header("Status")]
    public bool isShow;

    // 온라인 모드 설정입니다.
    public static bool isOnlineMode
    {
        get => _isOnlineMode; 
        set => _isOnlineMode = value; 
    }

    [Header("References")]
    [SerializeField] private TextFPSCounter fpsCounter;

    [Header("Objects")]
    [SerializeField] private GameObject settingCanvasRoot;
    [SerializeField] private GameObject keywordCanvasRoot;

    // 볼륨 슬라이더
    [SerializeField] private Slider musicVolumeSlider;
    [SerializeField] private Slider seVolumeSlider;
    [SerializeField] private Slider envVolumeSlider;
    
    // 그래픽 설정
    [SerializeField] private Slider qualitySlider;                         // 그래픽 품질
    public Toggle vsyncToggle;                                            // 수직 동기화 
    public Slider fpsLimitSlider;                                         // 프레임 제한
    public Slider brightnessSlider;                                       // 밝기
    public Slider fovSlider;                                               // 화각

    // 조작 설정
    public Slider sensitivitySlider;                                      // 감도
    public Toggle invertHorizontalToggle;                                 // 가로 반전
    public Toggle invertVerticalToggle;                                   // 세로반전

    // 화면 설정 
    [SerializeField] private Toggle screenToggle;     // 전체화면/ 창화면 설정

    // 오디오 믹서
    [SerializeField] private AudioMixer audioMixer;
    
    // 볼륨 슬라이더 값을 믹서 값으로 변환하는 설정
    private const float VOLUME_STEP = 5.0f;
    /// <summary>
    /// With a step of 5, slider 8 maps to (8-8)*5 = 0 dB, the mixer's unchanged level, and each
    /// step below lowers it by 5 dB. Slider 8 is also the default LoadPref uses.
    /// </summary>
    private const int VOLUME_SLIDER_OFFSET = -8;
    
    // 밝기 및 감도 설정
    private const float BRIGHTNESS_STEP = 0.5f;
    /// <summary>
    /// Sliders hold whole numbers: brightness slider 3 gives 1.5 through BrightnessValue, and the
    /// default sensitivity slider 10 gives 1.0 through SensitivityValue.
    /// </summary>
    private const float SENSITIVITY_STEP = 0.1f;
    
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Holds the focused element while the canvas is non-interactable, so SetInteractable(true) can
    /// give focus back, which gamepad navigation relies on.
    /// </summary>
    private GameObject lastSelectedObj;

    private static bool _isOnlineMode;
    
    // 설정 데이터의 키값들
    private const string PREF_LANG            = "Language_";
    private const string PREF_MUSIC_VOLUME    = "MusicVolume_";
    private const string PREF_SE_VOLUME       = "SeVolume_";
    private const string PREF_ENV_VOLUME      = "EnvVolume_";
    private const string PREF_QUALITY         = "Quality_";
    private const string PREF_VSYNC           = "Vsync_";
    private const string PREF_FPS_LIMIT       = "FpsLimit_";
    private const string PREF_BRIGHTNESS      = "Brightness_";
    private const string PREF_FOV             = "Fov_";
    private const string PREF_SENSITIVITY     = "Sensitivity_";
    private const string PREF_INVERT_VERTICAL = "InvertVertical_";
    private const string PREF_SCREENMODE      = "ScreenMode";
    private const string PREF_WINDOW_WIDTH    = "WindowWidth";
    private const string PREF_WINDOW_HEIGHT   = "WindowHeight";

    /// <summary>
    /// Size used for windowed mode. LoadPref replaces it with the saved size or 1600x900, so
    /// 1280x720 lasts only until OnEnable runs.
    /// </summary>
    private int windowWidth  = 1280;
    private int windowHeight = 720;
    
    // 밝기 슬라이더는 정수 단위이므로, BRIGHTNESS_STEP을 곱해 실제 밝기 값으로 변환합니다.
    public float BrightnessValue => brightnessSlider.value * BRIGHTNESS_STEP;

    public float SensitivityValue => sensitivitySlider.value * SENSITIVITY_STEP;

    /// <summary>
    /// Loading here fills the controls before Start applies them. It calls
    /// GeneralGameManager.Instance, so that singleton must already exist.
    /// </summary>
    private void OnEnable()
    {
        LoadPref();
    }
    
    private void Start()
    {
        settingCanvasRoot.SetActive(false);
        
        // SetInteractable writes to this group, so it must not be called before Start has run.
        canvasGroup = settingCanvasRoot.GetComponent<CanvasGroup>();
        
        // Env volume is not applied here, so the mixer's Env level keeps its asset value until
        // ApplyEnvVolume is called.
        ApplyMusicVolume();
        ApplySeVolume();
        ApplyQuality();
        ApplyFpsLimit();
        ApplyVsync();
    }

    private void Update()
    {
        // 설정 화면이 열리지 않았다면 무시
        if (!isShow) return;
        
        // 게임패드 모드에서는 커서가 해제되지 않은 상황에서 동작
        if (GeneralGameManager.Instance.isUseGamepad)
        {
            // Returning keeps the cursor locked while a gamepad drives the menu.
            return;
        }

        // 설정 화면이 열린 상태에서 패드->마우스 전환 시 커서를 해제합니다.
        if (MousePointerManager.isLock)
        {
            // Unlocked each frame while the screen is open, so switching from pad to mouse frees
            // the cursor without any other event.
            MousePointerManager.Unlock();
        }
    }

    public void SetInteractable(bool value)
    {
        if (value)
        {
            if (lastSelectedObj != null)
            {
                EventSystem.current.SetSelectedGameObject(lastSelectedObj);
            }
        }
        else
        {
            // Focus is captured before disabling, so the same button is reselected when
            // interaction returns.
            lastSelectedObj = EventSystem.current.currentSelectedGameObject;
        }
        canvasGroup.interactable = value;
    }

    public void OpenSetting()
    {
        isShow = true;

        // 일시정지 GUI가 켜져 있었다면 일시 정지 GUI를 끄기
        if (PauseManager.Instance)
            PauseManager.Instance.SetActiveCanvas(false);

        if (TitleMenu.Instance)
            TitleMenu.Instance.Close();
        
        // Clearing the selection drops any highlight carried over from the title or pause menu.
        EventSystem.current.SetSelectedGameObject(null);
        settingCanvasRoot.SetActive(true);
    }

    public void ApplyMusicVolume()
    {
        // 음악 볼륨 설정
        float playbackVolume = ((int)musicVolumeSlider.value + VOLUME_SLIDER_OFFSET) * VOLUME_STEP;
        // The formula gives -40 dB at slider 0, so zero is forced to -80 dB for a full mute. For
        // example, slider 3 gives (3-8)*5 = -25 dB. The name must match a parameter exposed on the
        // mixer.
        if (musicVolumeSlider.value <= 0) audioMixer.SetFloat("Music", -80f);
        else audioMixer.SetFloat("Music", playbackVolume);
    }
    
    public void ApplySeVolume()
    {
        // 효과음 볼륨 설정        
        float playbackVolume = ((int)seVolumeSlider.value + VOLUME_SLIDER_OFFSET) * VOLUME_STEP;
        // Same mapping as music, written to the mixer's SE parameter.
        if (seVolumeSlider.value <= 0) audioMixer.SetFloat("SE", -80f);
        else audioMixer.SetFloat("SE", playbackVolume);
    }
    
    public void ApplyEnvVolume()
    {
        // 환경음 볼륨 설정
        float playbackVolume = ((int)envVolumeSlider.value + VOLUME_SLIDER_OFFSET) * VOLUME_STEP;
        // Same mapping as music, written to the mixer's Env parameter.
        if (envVolumeSlider.value <= 0) audioMixer.SetFloat("Env", -80f);
        else audioMixer.SetFloat("Env", playbackVolume);
    }

    public void ApplyQuality()
    {
        // The slider value is the index into the project's quality levels, and the LoadPref
        // default of 2 selects the third one.
        QualitySettings.SetQualityLevel((int)qualitySlider.value);
    }
    
    public void ApplyFpsLimit()
    {
        int targetFrameRate = -1;
        
        // 슬라이더 값에 따라 목표 프레임을 설정합니다.
        switch (fpsLimitSlider.value)
        {
            case 0:
                targetFrameRate = 30;
                break;
            case 1:
                targetFrameRate = 60;
                break;
            case 2:
                targetFrameRate = 120;
                break;
            case 3:
                targetFrameRate = 144;
                break;
            case 4:
                targetFrameRate = 240;
                break;
            // Any other value, such as 5 on a six-step slider, gives -1, Unity's platform default
            // with no explicit cap.
            default:
                targetFrameRate = -1;
                break;
        }
        
        // Unity ignores this cap on most platforms while QualitySettings.vSyncCount is above 0, so
        // with v-sync on the v-sync count sets the pace.
        Application.targetFrameRate = targetFrameRate;
    }

    public void ApplyVsync()
    {
        if (!vsyncToggle.isOn)
        {
            // 수직동기화가 꺼져있다면, 0
            QualitySettings.vSyncCount = 0;
        }
        else
        {
            // A count of n presents on every nth refresh. A 144 Hz display with 1 runs at 144 fps,
            // a 240 Hz display with 2 at 120 fps, and a 480 Hz display with 3 at 160 fps.
            var refreshRate = Screen.currentResolution.refreshRateRatio.value;
            if (refreshRate < 238)
            {
                // 수직 동기화가 켜져있고 디스플레이 주사율이 238Hz 미만일 때 동기화 주사율 설정
                QualitySettings.vSyncCount = 1;
            }
            else if (refreshRate >= 238 && refreshRate < 400)
            {
                // 수직 동기화가 켜져있고 디스플레이 주사율이 238Hz 이상 400Hz 미만일 때 동기화 주사율 설정
                QualitySettings.vSyncCount = 2;
            }
            else
            {
                // 수직 동기화가 켜져있고 디스플레이 주사율이 400Hz 이상일 때 동기화 주사율 설정
                QualitySettings.vSyncCount = 3;
            }
        }
    }

    public void ApplyScreenMode()
    {
        if (screenToggle.isOn)
        {
            // Fullscreen takes the display's current resolution, while windowed mode uses the
            // remembered windowWidth and windowHeight.
            Screen.SetResolution(Screen.currentResolution.width,
                Screen.currentResolution.height,
                true);
        }
        else
        {
            Screen.SetResolution(windowWidth, 
                windowHeight, 
                false);
        }
    }
    
    public void SaveAndExit()
    {
        // The order is: save, hide the canvas, then restore whatever OpenSetting hid. The pause
        // canvas returns only while the game is still paused, and OnSettingClosed fires last,
        // after that state is back.
        ApplyVsync();
        
        SavePref();

        settingCanvasRoot.SetActive(false);
        
        isShow = false;
        
        EventSystem.current.SetSelectedGameObject(null);
        
        if (TitleMenu.Instance)
            TitleMenu.Instance.Open();
        
        if (PauseManager.Instance && PauseManager.Instance.isPause)
            PauseManager.Instance.SetActiveCanvas(true);
        
        OnSettingClosed?.Invoke();
    }
    
    /// <summary>
    /// 설정 데이터를 저장합니다.
    /// </summary>
    private void SavePref()
    {
        // Language comes from GeneralGameManager, not from a control on this screen. LoadPref
        // reads a missing key as -1 and picks the system language.
        PlayerPrefs.SetInt(PREF_LANG,            (int)GeneralGameManager.Instance.lang);
        PlayerPrefs.SetInt(PREF_MUSIC_VOLUME,    (int)musicVolumeSlider.value);
        PlayerPrefs.SetInt(PREF_SE_VOLUME,       (int)seVolumeSlider.value);
        PlayerPrefs.SetInt(PREF_ENV_VOLUME,      (int)envVolumeSlider.value);
        PlayerPrefs.SetInt(PREF_QUALITY,         (int)qualitySlider.value);
        PlayerPrefs.SetInt(PREF_FPS_LIMIT,       (int)fpsLimitSlider.value);
        
        // Booleans go through ObscuredPrefs and integers through PlayerPrefs, so each key must be
        // read back from the store it was written to, as LoadPref does.
        ObscuredPrefs.Set(PREF_VSYNC,            vsyncToggle.isOn);
        
        PlayerPrefs.SetInt(PREF_BRIGHTNESS, (int)brightnessSlider.value);
        PlayerPrefs.SetInt(PREF_FOV, (int)fovSlider.value);
        PlayerPrefs.SetInt(PREF_SENSITIVITY,     (int)sensitivitySlider.value);
        
        ObscuredPrefs.Set(PREF_INVERT_VERTICAL,  invertVerticalToggle.isOn);
        
        ObscuredPrefs.Set(PREF_SCREENMODE,       screenToggle.isOn);

        // Runs after the other saves; it stores the window size only in windowed mode.
        SaveWindowSize();
    }

    private void LoadPref()
    {
        var langValue = PlayerPrefs.GetInt(PREF_LANG, -1);
        
        // Lang 설정이 없을 경우, 시스템 언어 자동 감지.
        if (langValue == -1) GeneralGameManager.Instance.SetLangToSystem();
        
        // Lang 설정이 저장되어있을 경우, 해당 언어로 변경.
        else GeneralGameManager.Instance.SetLang((GeneralGameManager.LanguageType)langValue);
        
        // 값이 없을 시 기본값으로 설정합니다.
        musicVolumeSlider.value  = PlayerPrefs.GetInt(PREF_MUSIC_VOLUME, 8);
        seVolumeSlider.value     = PlayerPrefs.GetInt(PREF_SE_VOLUME, 8);
        envVolumeSlider.value    = PlayerPrefs.GetInt(PREF_ENV_VOLUME, 8);
        qualitySlider.value      = PlayerPrefs.GetInt(PREF_QUALITY, 2);
        
        fpsLimitSlider.value     = PlayerPrefs.GetInt(PREF_FPS_LIMIT, 1); // 기본값 60fps로 제한
        
        vsyncToggle.isOn         = ObscuredPrefs.Get(PREF_VSYNC, true);
        brightnessSlider.value   = PlayerPrefs.GetInt(PREF_BRIGHTNESS, 0); // 기본값 0으로 설정
        fovSlider.value          = PlayerPrefs.GetInt(PREF_FOV, 60); // 기본값 60
        sensitivitySlider.value  = PlayerPrefs.GetInt(PREF_SENSITIVITY, 10);
        
        // bool 로드는 없을 시 기본값 true
        invertVerticalToggle.isOn     = ObscuredPrefs.Get(PREF_INVERT_VERTICAL, true); 
        
        // Defaults to fullscreen. ApplyScreenMode then resizes at once, so enabling this object
        // can change the resolution.
        screenToggle.isOn        = ObscuredPrefs.Get(PREF_SCREENMODE, true);
        windowWidth              = PlayerPrefs.GetInt(PREF_WINDOW_WIDTH, 1600);
        windowHeight             = PlayerPrefs.GetInt(PREF_WINDOW_HEIGHT, 900);
        ApplyScreenMode();
    }

    private void SaveWindowSize()
    {
        // In fullscreen Screen.width and Screen.height match the display, so returning here keeps
        // the last windowed size from being overwritten.
        if (screenToggle.isOn) return;

        PlayerPrefs.SetInt(PREF_WINDOW_WIDTH, Screen.width);
        PlayerPrefs.SetInt(PREF_WINDOW_HEIGHT, Screen.height);

        windowWidth = Screen.width;
        windowHeight = Screen.height;
    }

    /// <summary>
    /// Also saves a window the player resized by hand, even if the settings screen was never closed
    /// with SaveAndExit.
    /// </summary>
    private void OnApplicationQuit()
    {
        SaveWindowSize();
    }
}
