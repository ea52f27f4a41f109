/*
 * Handles the accept and back buttons on the loan confirmation page; isAcceptButton chooses the
 * role for each instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class LoanConfirmButton : MonoBehaviour
{
    [SerializeField] private bool isAcceptButton = true;
    private LoanConfirmPage confirmPage;
    private void Awake()
    {
        // The confirmation page must be this button's direct parent, because its selected plan is
        // what gets borrowed.
        confirmPage = transform.parent.GetComponent<LoanConfirmPage>();
    }
    public void OnPressed()
    {
        EventSystem.current.SetSelectedGameObject(null);
        if (isAcceptButton)
        {
            SingletonMonoBehaviour<FinanceManager>.Instance.TakeOutLoan(confirmPage.SelectedLoanPlan);
            SingletonMonoBehaviour<PcMonitorUi>.Instance.bankLoanPage.ShowCompletePage();
        }
        else
        {
            SingletonMonoBehaviour<PcMonitorUi>.Instance.bankLoanPage.ShowPage(BankLoanPage.PageType.LoanPlans);
        }
    }
}
