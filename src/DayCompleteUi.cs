/*
 * Runs the end-of-day result screen. ShowResult starts a coroutine that first hides every part of
 * the screen. It then computes the day's figures from ActiveGameManager, the difficulty settings
 * and FinanceManager, and takes rent, water and utilities out of cash through SaveDataBridge. Next
 * it fills the labels and reveals the result rows one by one. Last it adds an order/serve table
 * and the store items unlocked by shop levels gained today. NextDay advances and saves the day
 * count, fades out, fires the day-end event and reloads the active scene. While isShow is set,
 * Update unlocks the mouse unless gamepad mode is on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DayCompleteUi : SingletonMonoBehaviour<DayCompleteUi>
{
    [Header("Status")]
    public bool isShow;

    [Header("UI Settings")]
    [SerializeField]
    private GameObject canvasRoot;
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI totalCustomerText;
    [SerializeField]
    private TextMeshProUGUI totalOrderItemsText;
    [SerializeField]
    private TextMeshProUGUI totalSalesText;
    [SerializeField]
    private TextMeshProUGUI supplyCostText;
    [SerializeField]
    private TextMeshProUGUI rentalFeeText;
    [SerializeField]
    private TextMeshProUGUI waterBillText;
    [SerializeField]
    private TextMeshProUGUI utilityBillText;
    [SerializeField]
    private TextMeshProUGUI loanRepaymentText;
    [SerializeField]
    private TextMeshProUGUI dailyProfitText;

    [Header("Order / Serve Stats")]
    [SerializeField]
    private GameObject orderServeTableObj;
    [SerializeField]
    private TextMeshProUGUI orderServeTableTitleText;
    [SerializeField]
    private GameObject orderServeTableItemOrigin;

    [SerializeField]
    private GameObject repaymentObj;

    /// <summary>
    /// 演出時に出してくための、土台のtextオブジェ
    /// </summary>
    [SerializeField]
    private GameObject[] resultTextObjects;

    /// <summary>
    /// ショップ解放UI関係
    /// </summary>
    [Header("Unlock UI")]
    [SerializeField]
    private GameObject unlockItemRoot;

    [SerializeField]
    private GameObject unlockUiItemOrigin;

    private CanvasGroup canvasGroup;

    private void Start()
    {
        isShow = false;
        // The screen starts hidden. The CanvasGroup is read from canvasRoot, and ShowResultRoutine
        // turns it interactable while NextDayRoutine turns it off again.
        canvasRoot.SetActive(false);

        canvasGroup = canvasRoot.GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        // Mouse unlocking repeats every frame for as long as the screen stays shown.
        if (!isShow) return;

        // ゲームパッド操作でない場合のみマウスをアンロックする
        if (!SingletonMonoBehaviour<GeneralGameManager>.Instance.isUseGamepad)
        {
            MousePointerManager.Unlock(false);
        }
    }

    public void ShowResult()
    {
        // ShowResultRoutine sets isShow on its first line, so a second call made while the
        // coroutine runs returns here.
        if (isShow) { return; }

        StartCoroutine(ShowResultRoutine());
    }

    IEnumerator ShowResultRoutine()
    {
        isShow = true;
        canvasGroup.interactable = true;

        unlockItemRoot.SetActive(false);
        // Both origins are templates for cloning. They stay inactive so that only their clones
        // appear.
        unlockUiItemOrigin.SetActive(false);

        orderServeTableObj.SetActive(false);
        orderServeTableItemOrigin.SetActive(false);

        repaymentObj.SetActive(false);

        // Every result row starts hidden so the reveal loop below can show the rows in order.
        foreach (GameObject resultTextObj in resultTextObjects)
        {
            resultTextObj.SetActive(false);
        }

        canvasRoot.SetActive(true);

        var settings = SingletonMonoBehaviour<ResourceManager>.Instance.difficultySettings;

        int totalCustomer = (int)SingletonMonoBehaviour<ActiveGameManager>.Instance.totalCustomer;
        int totalOrderItems = (int)SingletonMonoBehaviour<ActiveGameManager>.Instance.totalOrderItems;
        int earnCashInDay = (int)SingletonMonoBehaviour<ActiveGameManager>.Instance.earnCashInDay;
        int useCashInDay = (int)SingletonMonoBehaviour<ActiveGameManager>.Instance.useCashInDay;
        int rentalFee = (int)settings.rentalFee;
        // Example: a waterUseTimeInDay of 12.5 and a waterBill of 10 give 125. The electric bill
        // below is floored the same way.
        int waterBill = Mathf.FloorToInt(SingletonMonoBehaviour<ActiveGameManager>.Instance.waterUseTimeInDay * (float)settings.waterBill);
        int electricBill = Mathf.FloorToInt(SingletonMonoBehaviour<ActiveGameManager>.Instance.electricUseTimeInDay * (float)settings.electricBill);
        // The electric cost is folded into the utility figure and has no label of its own.
        int utilityBill = (int)settings.utilityBills + electricBill;
        int loanRepayment = SingletonMonoBehaviour<FinanceManager>.Instance.ProcessDailyRepayments();
        // Example: sales 10000, supply 3000, rent 2000, water 125, utilities 1500 and loan 1000
        // give 10000 − 7625 = 2375. Only rent, water and utilities are passed to AddCash on the
        // next line.
        int earnCashInDayAfterExpense = earnCashInDay - (useCashInDay + rentalFee + waterBill + utilityBill + loanRepayment);

        // --- リザルト時に家賃・光熱費を現金から引く ---
        SaveDataBridge.AddCash(-(rentalFee + waterBill + utilityBill));

        totalCustomerText.text = totalCustomer.ToString();
        totalOrderItemsText.text = totalOrderItems.ToString();

        // Day CurrentDays + 1 is shown, so a saved count of 0 reads as day 1.
        titleText.SetTextAndFont(string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("ui.result.title"), SaveDataBridge.CurrentDays + 1));
        // "#,0" inserts group separators, so 12345 becomes "12,345" with the separator of the
        // current culture.
        totalSalesText.text = "￥" + earnCashInDay.ToString("#,0");
        supplyCostText.text = "-￥" + useCashInDay.ToString("#,0");
        rentalFeeText.text = "-￥" + rentalFee.ToString("#,0");
        waterBillText.text = "-￥" + waterBill.ToString("#,0");
        utilityBillText.text = "-￥" + utilityBill.ToString("#,0");
        loanRepaymentText.text = "-￥" + loanRepayment.ToString("#,0");
        // The sign is chosen separately and the absolute value is formatted, so −2375 shows as
        // "-￥2,375".
        dailyProfitText.text = (earnCashInDayAfterExpense >= 0 ? "+￥" : "-￥") + Mathf.Abs(earnCashInDayAfterExpense).ToString("#,0");

        // Rows appear in the array's inspector order with 0.2 s between them.
        for (int i = 0; i < resultTextObjects.Length; i++)
        {
            resultTextObjects[i].SetActive(true);

            yield return new WaitForSeconds(0.2f);

            // 前からINDEX0 ~...なので、7つめ(=借金返済UI)に来たときに判斷
            if (i == 7)
            {
                // 正確に計算を表示するため、FinanceManager.cs側で返済を関数を分けて、ここでセットしている
                repaymentObj.SetActive(loanRepayment > 0);
                // This pause is added after the repayment row's turn whether or not repaymentObj
                // was shown.
                yield return new WaitForSeconds(0.2f);
            }
        }

        var stats = SingletonMonoBehaviour<ActiveGameManager>.Instance.GetItemOrderServeStats();
        if (stats.Count > 0)
        {
            orderServeTableObj.SetActive(true);

            orderServeTableTitleText.SetTextAndFont(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("ui.result.order_count_stats_title"));

            // The rows are grouped by item type, then by onigiri, side and drink subtype.
            var sortedStats = stats
                .OrderBy(s => s.item.itemType)
                .ThenBy(s => s.item.onigiriType)
                .ThenBy(s => s.item.sideType)
                .ThenBy(s => s.item.drinkType)
                .ToList();

            foreach (var stat in sortedStats)
            {
                // Each clone goes under the template's parent. Its text is "served / ordered", for
                // example "3 / 5".
                var statsItemObj = Instantiate(orderServeTableItemOrigin, orderServeTableItemOrigin.transform.parent);
                statsItemObj.SetActive(true);
                statsItemObj.GetComponent<OrderStatsUiItem>().SetItem(stat.item.LocalizedName, $"{stat.served} / {stat.ordered}");
            }
        }

        var unlockedItems = GetNewUnlockedStoreItems();
        if (unlockedItems.Count > 0)
        {
            unlockItemRoot.SetActive(true);

            yield return new WaitForSeconds(0.2f);

            foreach (var shopItem in unlockedItems)
            {
                var unlockItemObj = Instantiate(unlockUiItemOrigin, unlockUiItemOrigin.transform.parent);
                unlockItemObj.SetActive(true);

                unlockItemObj.GetComponent<UnlockUiItem>().SetItem(shopItem);

                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Returns the items whose unlock level lies in (levelOnStart, currentLv], in ascending order.
    /// Example: a start level of 2 and a current level of 4 give the items for levels 3 and 4.
    /// </summary>
    private List<StoreItemData> GetNewUnlockedStoreItems()
    {
        int levelOnStart = (int)SingletonMonoBehaviour<ActiveGameManager>.Instance.shopLvOnDayStart;
        int currentLv = (int)SaveDataBridge.ShopLv;

        // If the shop gained no level today, or its level dropped, the list is empty.
        if (currentLv <= levelOnStart)
        {
            return new List<StoreItemData>();
        }

        return SingletonMonoBehaviour<ResourceManager>.Instance.allStoreItems
            .Where(item => (int)item.unlockShopLevel > levelOnStart && (int)item.unlockShopLevel <= currentLv)
            .OrderBy(item => item.unlockShopLevel)
            .ToList();
    }

    public void NextDay()
    {
        StartCoroutine(NextDayRoutine());
    }

    private IEnumerator NextDayRoutine()
    {
        // The buttons stop responding while the fade and reload run.
        canvasGroup.interactable = false;

        SaveDataBridge.AddDays(1);
        SaveDataBridge.SaveGame();

        // The 0.5 s wait on the next line matches the duration passed here.
        SingletonMonoBehaviour<ScreenFade>.Instance.StartFade(0, 1, 0.5f);

        yield return new WaitForSeconds(0.5f);

        GameEventCenter.TriggerDayEnd();
        yield return new WaitForSeconds(0.1f);
        // Reloading the active scene by name discards this screen and starts the next day.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
