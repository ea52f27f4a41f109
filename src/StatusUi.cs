using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's shop level with its gauge, and popups for cash, exp and rating changes.
/// </summary>
public class StatusUi : SingletonMonoBehaviour<StatusUi>
{
    [Header("Shop Level")]
    [SerializeField] private TextMeshProUGUI shopLvText;
    [SerializeField] private Image shopExpGauge;

    [Header("Popups")]
    [SerializeField] private TextMeshProUGUI cashPopupText;
    [SerializeField] private TextMeshProUGUI expPopupText;
    [SerializeField] private TextMeshProUGUI ratingPopupText;
    [SerializeField] private float popupTime = 2f;

    private Coroutine cashPopupRoutine;
    private Coroutine expPopupRoutine;
    private Coroutine ratingPopupRoutine;

    private IEnumerator Start()
    {
        cashPopupText.gameObject.SetActive(false);
        expPopupText.gameObject.SetActive(false);
        ratingPopupText.gameObject.SetActive(false);

        // The level is read from the save, so it is shown once one is active.
        yield return new WaitUntil(() => SaveDataBridge.IsActiveSaveDataValid);
        UpdateShopLv();
    }

    public void ShowCashPopup(int value)
    {
        // Signed like the day report: +￥1,000 or -￥1,000.
        string text = (value >= 0 ? "+￥" : "-￥") + Mathf.Abs(value).ToString("#,0");
        cashPopupRoutine = ShowPopup(cashPopupText, text, cashPopupRoutine);
    }

    public void ShowExpPopup(int value)
    {
        expPopupRoutine = ShowPopup(expPopupText, value.ToString("+#,0;-#,0"), expPopupRoutine);
    }

    public void ShowRatingPopup(float value)
    {
        ratingPopupRoutine = ShowPopup(ratingPopupText, value.ToString("+0.00;-0.00"), ratingPopupRoutine);
    }

    public void UpdateShopLv()
    {
        shopLvText.text = "Lv." + (int)SaveDataBridge.ShopLv;
        shopExpGauge.fillAmount = SaveDataBridge.ShopExpRate;
    }

    /// <summary>
    /// Shows the text for popupTime seconds; a new popup of the same kind restarts the time.
    /// </summary>
    private Coroutine ShowPopup(TextMeshProUGUI popupText, string text, Coroutine running)
    {
        if (running != null) StopCoroutine(running);
        popupText.text = text;
        popupText.gameObject.SetActive(true);
        return StartCoroutine(HidePopupRoutine(popupText));
    }

    private IEnumerator HidePopupRoutine(TextMeshProUGUI popupText)
    {
        yield return new WaitForSeconds(popupTime);
        popupText.gameObject.SetActive(false);
    }
}
