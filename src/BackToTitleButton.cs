using System.Collections;
using UnityEngine;

public class BackToTitleButton : MonoBehaviour
{
    // 타이틀로 돌아가기 버튼 누름 시>예/아니오 확인창 띄워 타이틀로 돌아갈 것인지 물어봄
    // 예인 경우 타이틀로 돌아감 / 아니인 경우 일시정지 상태 유지
    public void Pressed()
    {
        StartCoroutine(BackToTitleRoutine());
    }

    /// <summary>
    /// The pause menu is hidden and disabled while the dialog is open, so gamepad input cannot
    /// reach both at once.
    /// </summary>
    private IEnumerator BackToTitleRoutine()
    {
        // 컨트롤러했을 때 겹치는 문제 해결. 일시정지창과 예아니오 창이 겹치지 않도록 처리하기.
        PauseManager.Instance.SetInteractable(false);
        PauseManager.Instance.SetAlpha(0f);
        DialogManager.Instance.yesNoDialog.ShowDialog(ResourceManager.Instance.localizeData.GetLocalizedText("msg.back_to_title"),false);
        
        yield return new WaitUntil(()=>!DialogManager.Instance.yesNoDialog.isShow);
        // This waits one extra frame after the dialog closes, so the confirming press is not also
        // read by the pause menu.
        yield return null;
        
        // 예인 경우
        if (DialogManager.Instance.yesNoDialog.isYes)
        {
            GeneralGameManager.Instance.BackToTitle();
        }
        // 아니인 경우
        else
        {
            PauseManager.Instance.SetInteractable(true);
            PauseManager.Instance.SetAlpha(1);
        }
    }
}
