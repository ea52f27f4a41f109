/*
 * Holds per-game cost values, the table that links each GameDifficulty to its GameBalanceData
 * asset, and the shop-level weight bands that decide how many items a customer order contains. The
 * lookup methods scan difficultyMappings in order and stop at the first match, so a difficulty
 * listed twice resolves to its earliest entry. Order sizing reads the shop level captured at day
 * start from ActiveGameManager, so its results stay fixed for the whole day.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "DifficultySettings", menuName = "OnigiriShop/Difficulty Settings")]
public class DifficultySettings : ScriptableObject
{
    // === Resource Costs ===
    public ObscuredInt rentalFee = 800;

    [Tooltip("1秒使用毎に発生する水道料金")]
    public ObscuredFloat waterBill = 1f;
    public ObscuredFloat electricBill = 1f;

    public ObscuredInt utilityBills = 400;

    // === データベースと紐づけ ===
    public List<DifficultyMapping> difficultyMappings;

    [Header("Order Item Count Settings")]
    [SerializeField] List<OrderItemCountWeight> orderCountWeights;
    /// <summary>
    /// Half the day-start shop level, floored and clamped to 1..3: level 1 gives 0, raised to 1;
    /// level 5 gives 2; level 8 or higher gives 3.
    /// </summary>
    public ObscuredInt MaxOrderItems => Mathf.Clamp(Mathf.FloorToInt((int)ActiveGameManager.Instance.shopLvOnDayStart / 2f), 1, 3);

    public ObscuredInt GetRandomOrderItemCount()
    {
        int shopLv = ActiveGameManager.Instance.shopLvOnDayStart;

        // Takes the first band whose inclusive minShopLv..maxShopLv range holds the level;
        // overlapping bands are resolved by list order.
        var currentWeight = orderCountWeights.FirstOrDefault(w => shopLv >= w.minShopLv && shopLv <= w.maxShopLv);
        if (currentWeight == null) return 1;

        int total = currentWeight.weightForItemCount1 + currentWeight.weightForItemCount2 + currentWeight.weightForItemCount3;
        if (total <= 0) return 1;

        // Unity's integer Random.Range excludes the upper bound, so random lies in 0..total-1;
        // with weights 5, 3, 2 the values 0-4 give 1 item, 5-7 give 2 and 8-9 give 3.
        int random = Random.Range(0, total);

        if (random < currentWeight.weightForItemCount1) return 1;
        if (random < currentWeight.weightForItemCount1 + currentWeight.weightForItemCount2) return 2;
        return 3;
    }

    public GameBalanceData GetBalanceData(GameDifficulty difficulty)
    {
        // Returns null when no mapping lists the difficulty.
        var mapping = difficultyMappings.FirstOrDefault(m => m.difficulty == difficulty);
        return mapping?.balanceData;
    }

    public string GetDifficultyName(GameDifficulty difficulty)
    {
        var mapping = difficultyMappings.FirstOrDefault(m => m.difficulty == difficulty);
        return mapping?.balanceData?.DifficultyName ?? "Unknown";
    }

    public int GetDifficultyIndex(GameBalanceData balance)
    {
        // Matches by reference and returns -1 when the asset is not in the list.
        return difficultyMappings.FindIndex(m => m.balanceData == balance);
    }
    
    [System.Serializable]
    public class DifficultyMapping
    {
        public GameDifficulty difficulty;
        public GameBalanceData balanceData;
    }

    [System.Serializable]
    public class OrderItemCountWeight
    {
        public string description;
        public int minShopLv;
        public int maxShopLv;
        public int weightForItemCount1;
        public int weightForItemCount2;
        public int weightForItemCount3;
    }
}
