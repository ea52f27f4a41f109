/*
 * Loads one named scene asynchronously, optionally behind a fading loading canvas. Activation is
 * held until Unity reports the load ready and the static isAllowNextScene flag is set.
 * StartLoading refuses to start while isLoading is set or no scene name is given. LoadingRoutine
 * publishes progress in progressRate, waits one more second plus any delay, then activates the
 * scene and waits for it to finish.
 */
using UnityEngine;

using TMPro;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneLoader : SingletonMonoBehaviour<SceneLoader> 
{
	[Header("Status")]
	public bool isLoading;
	public float progressRate;

	[Header("Settings")]
	[SerializeField]	GameObject canvasRoot;
	[SerializeField]	bool autoLoadStart;
	[SerializeField]	string loadSceneName;
	[SerializeField]	TextMeshProUGUI  loadingStateText;
	[SerializeField]	CanvasGroupAlpha canvasAlpha;

	public static bool isAllowNextScene = false;
	
	void Start()
	{
		// Cleared on start, so other code must set the flag unless autoLoadStart sets it here.
		isAllowNextScene = false;

		canvasAlpha.SetAlpha(0, 0, 0);
		loadingStateText.text = "";
		canvasRoot.SetActive(false);

		if(autoLoadStart)
		{
			isAllowNextScene = true;
			StartLoading(isShowLoading: true);
		}
	}

	public void SetLoadingStateMsg(string msg)
	{
		loadingStateText.text = msg;
	}

	public void OpenLoadingCanvas(){
		loadingStateText.text = "";
		canvasRoot.SetActive(true);
		canvasAlpha.SetAlpha(0, 1, 0.7f);
	}

	public void SetSceneName(string name)
	{
		loadSceneName = name;
	}

	public void StartLoading(bool isShowLoading = false)
	{
		if(isLoading) return;
		if(string.IsNullOrEmpty(loadSceneName)) return;

		// This overload has no delay and hides the canvas by default; the other shows it.
		StartCoroutine(LoadingRoutine(0f, isShowLoading));
	}

	public void StartLoading(float delay, bool isShowLoading = true)
	{
		if(isLoading) return;
		if(string.IsNullOrEmpty(loadSceneName)) return;

		StartCoroutine(LoadingRoutine(delay, isShowLoading));
	}

	IEnumerator LoadingRoutine(float delay, bool isShowLoading)
	{
		isLoading = true;
		progressRate = 0f;

		if(GeneralGameManager.Instance.lang == GeneralGameManager.LanguageType.Japanese){
			SetLoadingStateMsg("読み込み中...");
		}else{
			SetLoadingStateMsg("Loading...");
		}

		if(isShowLoading){
			canvasRoot.SetActive(true);
			canvasAlpha.SetAlpha(0, 1, 0.7f);
		}
	
		var asyncOp = SceneManager.LoadSceneAsync(loadSceneName);
		asyncOp.allowSceneActivation = false;

		// Unity holds async progress at 0.9 while activation is off, so 0.9 means the scene is
		// ready.
		while(asyncOp.progress < 0.9f || !isAllowNextScene){

			progressRate = asyncOp.progress;

			yield return null;
		}
		yield return new WaitForSeconds(1f);

		if(delay > 0f){
			yield return new WaitForSeconds(delay);
		}
		progressRate = 1f;
		asyncOp.allowSceneActivation = true;
		
		//念のためこの時点でasyncOpが終了しているかチェックする
		//isAllowSceneActivation = trueに設定した上でyieldが入らないとgetSceneCountが依然として0なのでSceneNotLoadedになる可能性がある
		while(!asyncOp.isDone){
			yield return null;
		}
	}
}
