/*
 * Stores one difficulty's starting cash, time limits, rating steps, experience reward and customer
 * arrival spacing as an editor-created asset. The name and description are looked up through the
 * localize data on every read, so they follow the current language.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

// 作成メニューを追加 (Unityのプロジェクトウィンドウで右クリックメニューから作成)
[CreateAssetMenu(fileName = "GameBalance_New", menuName = "OnigiriShop/Game Blaance Data")]
public class GameBalanceData : ScriptableObject
{
    [Header("Game Settings")]
    public string difficultyNameKey;
    public string DifficultyName
    {
        get
        {
            return ResourceManager.Instance.localizeData.GetLocalizedText(difficultyNameKey);
        }
    }
    public string difficultyDescriptionKey;
    public string DifficultyDescription
    {
        get
        {
            return ResourceManager.Instance.localizeData.GetLocalizedText(difficultyDescriptionKey);
        }
    }
    [Header("Balance Settings")]
    public ObscuredInt initialCash = 100000;
    public ObscuredFloat confirmTimeLimit = 120f;
    public ObscuredFloat waitTimeLimit = 120f;
    public ObscuredFloat positiveRatingValue = 0.02f;
    public ObscuredFloat negativeRatingValue = -0.05f;

    public ObscuredInt orderSuccessExp = 10; // 注文成功時の獲得経験値量
    [Tooltip("レジに次の客が来るまでの最低限あける間隔(秒)")]
    public ObscuredFloat comingShopInterval = 60f;
    public ObscuredFloat minComingShopInterval = 50f;

    public float ComingShopInterval
    {
        get 
        {
            // The rating is mapped from 0..5 to 0..1 with clamping, then the interval moves from
            // comingShopInterval toward minComingShopInterval; with 60 and 50, a rating of 2.5
            // gives 55 seconds and any rating of 5 or more gives 50.
            float t = Mathf.InverseLerp(0f, 5f, (float)SaveDataBridge.CurrentRating);
            return Mathf.Lerp(comingShopInterval, minComingShopInterval, t);
        }
    }
}
