/*
 * Stores the plan chosen for confirmation and shows its name, amount, rate, daily repayment and
 * term. The accept button later reads SelectedLoanPlan.
 */
using TMPro;
using UnityEngine;
public class LoanConfirmPage : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private TextMeshProUGUI planNameText;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private TextMeshProUGUI rateText;
    [SerializeField] private TextMeshProUGUI dailyText;
    [SerializeField] private TextMeshProUGUI termText;
    public LoanPlan SelectedLoanPlan { get; private set; }
    public void SetLoanData(LoanPlan loanPlan)
    {
        SelectedLoanPlan = loanPlan;
        planNameText.SetTextAndFont(loanPlan.PlanName);
        amountText.text = "￥" + loanPlan.loanAmount.ToString("N0");
        // The rate is stored as a fraction and shown as a whole percent: 0.05 shows 5%, and 0.2
        // shows 20%.
        rateText.text = ((float)loanPlan.interestRate * 100).ToString("F0") + "%";
        dailyText.text = "￥" + loanPlan.DailyRepaymentAmount.ToString("N0");
        termText.SetTextAndFont(string.Format(SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("loan.days"), loanPlan.repaymentPeriodDays.ToString()));
    }
}
