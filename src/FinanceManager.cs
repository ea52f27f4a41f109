/*
 * Keeps loans as records in save data. Taking out a loan adds an ActiveLoan and credits the cash
 * at once, and ProcessDailyRepayments deducts each loan's fixed daily amount and drops any loan
 * that is paid off or out of days.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class ActiveLoan
{
    public string loanPlanId; // これは「loanItem」ではなく「LoanPlan.planId」
    public ObscuredInt remainingRepaymentAmount; // 残りの総返済額
    public ObscuredInt remainingDays; // 残りの返済日数
    /// <summary>
    /// Copied from the plan at creation, so daily processing never recomputes it.
    /// </summary>
    public ObscuredInt dailyRepaymentAmount; // 1日あたりの返済額（計算の手間を省くため保持）

    public ActiveLoan() { }

    public ActiveLoan(LoanPlan plan)
    {
        loanPlanId = plan.planId;
        remainingRepaymentAmount = plan.TotalRepaymentAmount;
        remainingDays = plan.repaymentPeriodDays;
        dailyRepaymentAmount = plan.DailyRepaymentAmount;
    }
}

public class FinanceManager : SingletonMonoBehaviour<FinanceManager>
{
    public bool TakeOutLoan(LoanPlan plan)
    {
        ActiveLoan activeLoan = new ActiveLoan(plan);
        SaveDataBridge.ActiveLoans.Add(activeLoan);
        // The full loan amount is credited immediately and shown in a cash popup.
        SaveDataBridge.AddCash(plan.loanAmount);
        SingletonMonoBehaviour<StatusUi>.Instance.ShowCashPopup(plan.loanAmount);
        return true;
    }

    public int ProcessDailyRepayments()
    {
        List<ActiveLoan> loans = SaveDataBridge.ActiveLoans;
        if (loans == null || loans.Count == 0) return 0;

        int totalRepaidToday = 0;
        // Iterates a copy because finished loans are removed from the live list inside the loop.
        foreach (ActiveLoan loan in loans.ToList())
        {
            int repaymentAmount = loan.dailyRepaymentAmount;
            // Cash is deducted as a negative addition for every loan, each time this runs.
            SaveDataBridge.AddCash(-repaymentAmount);

            loan.remainingRepaymentAmount -= repaymentAmount;
            loan.remainingDays--;

            totalRepaidToday += repaymentAmount;

            // A loan ends on whichever runs out first; for example, 1000 owed at 100 per day over
            // 10 days reaches 0 owed and 0 days together on the tenth call.
            if (loan.remainingRepaymentAmount <= 0 || loan.remainingDays <= 0)
            {
                loans.Remove(loan);
            }
        }
        // The sum of all daily payments taken this call; 0 when there are no loans.
        return totalRepaidToday;
    }
}
