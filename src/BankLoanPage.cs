/*
 * Switches a bank loan screen among three child pages by index, and always resets to the plan list
 * on enable. The completion page plays a sound, then a coroutine returns to the plan list after
 * three seconds.
 */
using System.Collections;
using UnityEngine;
public class BankLoanPage : MonoBehaviour
{
    public enum PageType
    {
        LoanPlans,    // プラン一覧
        Confirmation, // 申し込み確認
        Complete      // 完了
    }
    /// <summary>
    /// Order must match PageType, because ShowPage turns on only the entry whose index equals the
    /// enum value.
    /// </summary>
    [SerializeField] private GameObject[] pages;        // [0]:Plans, [1]:Confirm, [2]:Complete
    [SerializeField] private LoanConfirmPage confirmPage;
    [SerializeField] private AudioClip confirmSound;
    private void OnEnable()
    {
        ShowPage(PageType.LoanPlans);
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    public void ShowPage(PageType page)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetActive(i == (int)page);
        }
    }
    public void SetConfirmLoanData(LoanPlan loanPlan)
    {
        confirmPage.SetLoanData(loanPlan);
    }
    public void ShowCompletePage()
    {
        StartCoroutine(ShowCompletePageRoutine());
    }
    IEnumerator ShowCompletePageRoutine()
    {
        ShowPage(PageType.Complete);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(confirmSound);
        yield return new WaitForSeconds(3f);
        ShowPage(PageType.LoanPlans);
    }
}
