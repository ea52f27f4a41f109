/*
 * Shows a short centred message. Each call replaces any message still animating. The object slides
 * and fades in over 0.2 seconds, holds for keepTime seconds, then slides and fades back out. The
 * CanvasGroup is fetched on first use and drives the fade, and msgRoutine holds the running
 * coroutine so a newer message can stop it midway.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CenterMsgText : MonoBehaviour
{
    [SerializeField] float keepTime = 3.0f;
    [SerializeField] TextMeshProUGUI msgText;
    [SerializeField] Vector3 startLocalPos;
    [SerializeField] Vector3 endLocalPos;
    [SerializeField] AnimationCurve moveCurve;

    CanvasGroup canvasGroup;
    Coroutine msgRoutine;

    public void ShowMessage(string msg)
    {
        // Fetched on the first call; every fade step in ShowMessageRoutine writes its alpha.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        // Stopping the old routine makes a new message restart from startLocalPos at alpha 0,
        // instead of two routines fighting over position and alpha.
        if (msgRoutine != null)
        {
            StopCoroutine(msgRoutine);
        }

        msgRoutine = StartCoroutine(ShowMessageRoutine(msg));
    }
	IEnumerator ShowMessageRoutine(string msg)
	{
		msgText.text = msg;
		msgText.font = ResourceManager.Instance.localizeData.GetLocalizedFont();
		msgText.transform.localPosition = startLocalPos;

		float elapsedTime = 0.0f;
		float duration = 0.2f;
		float rate = 0f;

		do
		{
			elapsedTime += Time.deltaTime;
            // Clamping pins rate at 1 on the last frame. At 60 fps elapsed passes 0.2 after about
            // 12 frames, leaving the object at endLocalPos with alpha 1, and the do-while exits.
            rate = Mathf.Clamp01(elapsedTime / duration);
            transform.localPosition = Vector3.Lerp(startLocalPos, endLocalPos, moveCurve.Evaluate(rate));
            canvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, rate);

            yield return null;
		}
		while (rate < 1.0f);

		// 일정 시간 대기
		yield return new WaitForSeconds(keepTime);

		// Resetting the timer runs the fade-out for the same 0.2 seconds, from endLocalPos back to
		// startLocalPos and from alpha 1 to 0.
		elapsedTime = 0.0f;
		do
		{
			elapsedTime += Time.deltaTime;
            rate = Mathf.Clamp01(elapsedTime / duration);
            transform.localPosition = Vector3.Lerp(endLocalPos, startLocalPos, moveCurve.Evaluate(rate));
            canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, rate);

            yield return null;
		}
		while (rate < 1.0f);

		// Clearing the handle after a full run leaves nothing for the next ShowMessage to stop.
		msgRoutine = null;
    }
}
