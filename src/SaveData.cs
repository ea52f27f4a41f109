/*
 * Defines the save record serialised to JSON by Unity's JsonUtility. At runtime, purchased item
 * counts live in a dictionary. They are copied into parallel key and value lists before
 * serialisation and rebuilt from them afterwards. The constructor fills in starting values, taking
 * difficulty and starting cash from the current balance data when one is set.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// 保存されるデータの形式
/// <summary>
/// ゲーム全体のセーブデータ
/// </summary>
[Serializable]
public class SaveData : ISerializationCallbackReceiver
{
    public string saveDate;
    public ObscuredInt totalPlayTime;
    public int currentDifficulty;

    // ゲームプレイ中変わるやつ
    public ObscuredInt currentDays;
    public ObscuredInt currentCash;
    public ObscuredInt currentExp;
    public ObscuredFloat currentRating;
    public string objectStateJson;
    public Dictionary<string, ObscuredInt> purchasedItemCounts;
    public List<ActiveLoan> activeLoans;

    // Unity JsonUtility は Dictionary<string, obscuredInt> をシリアライズしてくれないので、リストで持つ
    [SerializeField] private List<string> purchasedItemKeys = new List<string>();
    [SerializeField] private List<ObscuredInt> purchasedItemValues = new List<ObscuredInt>();

    public string currentBgmPlaylistName; // 小情報メニューで選択したプレイリストを記録
    public float currentBgmVolume = 1.0f; // 再生ボリュームを記録

    // JSONにシリアライズされる直前に、コードに入力した値をリストに移し変えてシリアライズする
    public void OnBeforeSerialize()
    {
        // A null dictionary leaves the lists holding their previous contents.
        if (purchasedItemCounts == null) return;

        purchasedItemKeys.Clear();
        purchasedItemValues.Clear();

        foreach (var kvp in purchasedItemCounts)
        {
            purchasedItemKeys.Add(kvp.Key);
            purchasedItemValues.Add(kvp.Value);
        }
    }

    // JSONからデシリアライズされた直後、読み込んだデータから入力用コードを組み立てる
    public void OnAfterDeserialize()
    {
        purchasedItemCounts = new Dictionary<string, ObscuredInt>();
        // Keys and values are paired by index: a key without a value at the same index is dropped,
        // and a repeated key makes Dictionary.Add throw.
        for (int i = 0; i < purchasedItemKeys.Count; i++)
        {
            if (i < purchasedItemValues.Count)
            {
                purchasedItemCounts.Add(purchasedItemKeys[i], purchasedItemValues[i]);
            }
        }
    }

    public SaveData()
    {
        // The constructor body runs after the field initialisers, so a new record has volume 0.4
        // rather than 1.0.
        saveDate = "";
        totalPlayTime = 0;
        currentDays = 0;
        currentExp = 0;
        currentRating = 2.0f;
        objectStateJson = "";
        purchasedItemCounts = new Dictionary<string, ObscuredInt>();
        activeLoans = new List<ActiveLoan>();
        currentBgmPlaylistName = "None";
        currentBgmVolume = 0.4f;

        // ResourceManagerからCurrentGameBalanceがロードされているなら参照して初期値を設定
        if (ResourceManager.Instance.CurrentGameBalance == null)
        {
            // With no difficulty chosen yet, index 1 is stored together with the Normal balance's
            // starting cash.
            currentDifficulty = 1;
            currentCash = ResourceManager.Instance.difficultySettings.GetBalanceData(GameDifficulty.Normal).initialCash;
        }
        else
        {
            // Reads ResourceManager.Instance, so that singleton must exist whenever a SaveData is
            // constructed.
            currentDifficulty = ResourceManager.Instance.difficultySettings.GetDifficultyIndex(ResourceManager.Instance.CurrentGameBalance);
            currentCash = ResourceManager.Instance.CurrentGameBalance.initialCash;
        }
    }
}
