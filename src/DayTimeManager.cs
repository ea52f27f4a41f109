/*
 * Runs the in-game clock for one day. While active, real seconds accumulate up to 480, and their
 * ratio maps the clock from 9:00 (540) to 21:00 (1260) and turns the day light between two angles.
 * When 480 seconds are reached, the clock stops and GameEventCenter.TriggerDayTimeEnd fires.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// ゲーム内の一日の時間を管理するクラス
/// </summary>
public class DayTimeManager : SingletonMonoBehaviour<DayTimeManager>
{
    [Header("Status")]
    public bool isDayTimeActive;
    [SerializeField] private ObscuredFloat scaledTime; //0～DAY_DURATION_IN_GAME_TIME_SEC までのスケーリング時間（日ごとに値を変更するがスケールは固定）
    public ObscuredFloat currentGameTime;//ゲーム内時間（ゲーム内 9:00(540) ~ 21:00(1260)）

    [Header("Settings")] 
    [SerializeField] private ObscuredFloat dayStartTimeSec = 540; //ゲーム開始時間
    [SerializeField] private ObscuredFloat dayEndTimeSec = 21 * 60; //ゲーム終了時間
    [SerializeField] private Transform dayLight;
    [SerializeField] private Vector3 dayLightStartAngle;
    [SerializeField] private Vector3 dayLightEndAngle;


    //==アクセサ==
    public ObscuredFloat CurrentTimeRate => Mathf.InverseLerp(0, DAY_DURATION_IN_GAME_TIME_SEC, scaledTime);
    public string CurrentTimeString => ((float)currentGameTime).ToTime();

    //1日＝実時間8分
    private const float DAY_DURATION_IN_GAME_TIME_SEC = 480;//1日の長さ（実時間の秒数）

    private void Start()
    {
        isDayTimeActive = false;
        scaledTime = 0;
        //ゲーム内時間で現在時刻の設定
        currentGameTime = dayStartTimeSec;
    }

    private void Update()
    {
        // Example: after 240 real seconds the rate is 0.5 and the game time is 900, that is 15:00;
        // each real second adds 1.5 in-game minutes.
        if(!isDayTimeActive) return;
        
        //ゲーム内時間経過の割合である CurrentTimeRate の割合に乗算
        scaledTime = Mathf.Clamp(scaledTime + Time.deltaTime, 0, DAY_DURATION_IN_GAME_TIME_SEC);

        //ゲーム内時間で現在時刻の設定
        currentGameTime = Mathf.Lerp(dayStartTimeSec, dayEndTimeSec, CurrentTimeRate);

        if (scaledTime >= DAY_DURATION_IN_GAME_TIME_SEC)
        {
            // Clearing the flag first makes later frames return early, so the end event fires once
            // per day; on day 0 the end-of-day tutorial also starts.
            isDayTimeActive = false;
            GameEventCenter.TriggerDayTimeEnd();
            if((int)SaveDataBridge.CurrentDays == 0) SingletonMonoBehaviour<TutorialManager>.Instance?.StartEndOfDayTutorial();
        }


        //ライトの更新
        dayLight.rotation = Quaternion.Lerp
        (
            Quaternion.Euler(dayLightStartAngle),
                Quaternion.Euler(dayLightEndAngle),
                CurrentTimeRate
        );
    }

    public void SetTimeActive(bool isActive)
    {
        isDayTimeActive = isActive;
    }

    public void SetScaledTime(ObscuredFloat time)
    {
        // Values outside 0 to 480 are clamped, so 600 becomes 480; the light and the end check
        // update on the next active Update.
        scaledTime = Mathf.Clamp(time, 0, DAY_DURATION_IN_GAME_TIME_SEC);
        //ゲーム内時間で現在時刻の設定
        currentGameTime = Mathf.Lerp(dayStartTimeSec, dayEndTimeSec, CurrentTimeRate);
    }
}
