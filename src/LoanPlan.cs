using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

// 作成メニューを追加 (Unityのプロジェクトウィンドウで右クリックメニューから作成)
[CreateAssetMenu(fileName = "LoanPlan_", menuName = "OnigiriShop/Loan Plan")]
public class LoanPlan : ScriptableObject
{
    public string planId; // 識別ID (例: "Loan5M_180d")
    public string planNameKey;
    public string PlanName
    {
        get
        {
            return ResourceManager.Instance.localizeData.GetLocalizedText(planNameKey);
        }
    }

    [Tooltip("借入金額")]
    public ObscuredInt loanAmount;

    [Tooltip("利率 0.05f=5%")]
    public ObscuredFloat interestRate;

    [Tooltip("返済期間（単位: 日）")]
    public ObscuredInt repaymentPeriodDays;

    /// <summary>
    /// 5,000,000 at 0.05 gives 5,250,000. The interest is rounded up to a whole unit.
    /// </summary>
    public ObscuredInt TotalRepaymentAmount => (int)loanAmount + Mathf.CeilToInt((int)loanAmount * interestRate);

    public ObscuredInt DailyRepaymentAmount
    {
        get
        {
            // Rounded up so the days cover the total: 5,250,000 over 180 days pays 29,167 a day.
            // A period of zero or fewer days makes the whole total due at once.
            return repaymentPeriodDays > 0
                ? Mathf.CeilToInt((float)TotalRepaymentAmount / (int)repaymentPeriodDays)
                : TotalRepaymentAmount;
        }
    }
}
