/*
 * Shows one serialized loan plan as a row each time it is enabled. If the save data already holds
 * an active loan for that plan, the sign button is hidden and the remaining days are shown
 * instead. Signing hands the plan to the bank page and switches to its confirmation page.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class LoanPlanUiItem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private LoanPlan loanPlan;
    [SerializeField] private TextMeshProUGUI planNameText;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private TextMeshProUGUI rateText;
    [SerializeField] private TextMeshProUGUI dailyText;
    [SerializeField] private TextMeshProUGUI termText;
    [SerializeField] private TextMeshProUGUI activeLoanStatusText;    // (任意)既にこのプランで借りている残り日数などを表示
    [SerializeField] private GameObject signButtonObj;      // 借入ボタンのオブジェクト(すでに借りてたら非表示にしても良い)
    private void OnEnable()
    {
        planNameText.SetTextAndFont(loanPlan.PlanName);
        amountText.text = "￥" + loanPlan.loanAmount.ToString("N0");
        // The fraction is scaled to a whole percent, so 0.1 displays as 10%.
        rateText.text = ((float)loanPlan.interestRate * 100).ToString("F0") + "%";
        dailyText.text = "￥" + loanPlan.DailyRepaymentAmount.ToString("N0");
        termText.SetTextAndFont(string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("loan.days"), loanPlan.repaymentPeriodDays.ToString()));
        // Checked only when the row is enabled; the row does not update while it stays visible.
        ActiveLoan activeLoan = SaveDataBridge.GetActiveLoan(loanPlan);
        if (activeLoan == null)
        {
            signButtonObj.SetActive(true);
            activeLoanStatusText.text = string.Empty;
        }
        else
        {
            signButtonObj.SetActive(false);
            activeLoanStatusText.SetTextAndFont(
                string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("loan.in_progress"), activeLoan.remainingDays));
        }
    }
    public void OnSignButtonPressed()
    {
        EventSystem.current.SetSelectedGameObject(null);
        // The plan is set before the page is shown, so the confirmation page does not appear with
        // the previous plan's data.
        SingletonMonoBehaviour<PcMonitorUi>.Instance.bankLoanPage.SetConfirmLoanData(loanPlan);
        SingletonMonoBehaviour<PcMonitorUi>.Instance.bankLoanPage.ShowPage(BankLoanPage.PageType.Confirmation);
    }
}
