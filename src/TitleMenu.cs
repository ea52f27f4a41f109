/*
 * Runs the title screen. It opens the main menu at start, locks or unlocks the cursor each frame
 * to suit the gamepad or the mouse, and swaps between the title canvas, the credits panel and the
 * save-data screen. The title canvas turns non-interactable while the save-data screen is open,
 * and SaveDataUi's OnClose turns it back on. Open and Close let other screens hide and restore the
 * title, with lastSelectedObj keeping the focused button between the two calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TitleMenu : SingletonMonoBehaviour<TitleMenu>
{
    [Header("Settings")]
    [SerializeField] private GameObject titleCanvasRoot;
    [SerializeField] private GameObject creditsCanvasRoot;

    [SerializeField] private GameObject mainMenuObj;
    [SerializeField] private GameObject onlineModeMenuObj;
    [SerializeField] private GameObject friendMatchObj;
    
    /// <summary>
    /// CloseCredits ignores calls until this time, set 0.2 seconds after opening, so the press that
    /// opened the credits cannot also close them.
    /// </summary>
    private float closeEnableTime;
    
    private GameObject lastSelectedObj;
    private CanvasGroup canvasGroup;

    private void OnEnable()
    {
        // Needs SaveDataUi.Instance to exist already. OnDisable checks for null because that
        // object may be gone by the time this one is disabled.
        SaveDataUi.Instance.OnClose += OnCloseSaveDataUi;
    }

    private void OnDisable()
    {
        if (SaveDataUi.Instance != null)
        {
            SaveDataUi.Instance.OnClose -= OnCloseSaveDataUi;
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        canvasGroup = titleCanvasRoot.GetComponent<CanvasGroup>();
        // Clears the global control lock when the title starts.
        GeneralGameManager.isLockControl = false;
        
        OpenMainMenu();
    }

    void Update()
    {
        // 게임패드 입력일 경우
        if (GeneralGameManager.Instance.isUseGamepad)
        {
            // This runs every frame, so the cursor follows the last used device without a separate
            // switch event.
            MousePointerManager.Lock();
        }
        // 마우스 입력일 경우
        else
        {
            MousePointerManager.Unlock();
        }
    }

    #region Loading To Main Game

    private System.Collections.IEnumerator MenuEnableDelayRoutine()
    {
        SetInteractable(false);
        yield return new WaitForSeconds(3.0f);
        SetInteractable(true);
    }
    
    public void SetInteractable(bool value)
    {
        canvasGroup.interactable = value;
    }

    // 타이틀 캔버스 활성화/비활성화
    public void SetActiveTitleCanvas(bool isActive)
    {
        if (!isActive)
        {
            if (titleCanvasRoot.activeSelf)
            {
                // Focus is read only while the canvas is visible, so a second hide does not
                // overwrite the saved button with the empty selection.
                lastSelectedObj = EventSystem.current.currentSelectedGameObject;
            }
        }
        else
        {
            if (lastSelectedObj != null)
            {
                EventSystem.current.SetSelectedGameObject(lastSelectedObj);
            }
        }
        
        titleCanvasRoot.SetActive(isActive);
    }
    
    /// <summary>
    /// 메인 메뉴 창을 엽니다.
    /// </summary>
    public void OpenMainMenu()
    {
        mainMenuObj.SetActive(true);
    
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void GameStart()
    {
        SetInteractable(false);
        SaveDataUi.Instance.Open();
    }
    
    public void OnCloseSaveDataUi()
    {
        SetInteractable(true);
    }

    public void Open()
    {
        EventSystem.current.SetSelectedGameObject(null);
        // 만약 선택된 버튼이 있다면 다시 선택하도록 수정함.
        if (lastSelectedObj != null)
        {
            EventSystem.current.SetSelectedGameObject(lastSelectedObj);
        }
        
        titleCanvasRoot.SetActive(true);
    }

    public void Close()
    {
        // Saved before clearing, so Open can put the same button back in focus.
        lastSelectedObj = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        
        titleCanvasRoot.SetActive(false);
    }
    
    // 크레딧 창을 엽니다.
    public void OpenCredits()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayConfirmSound();
        closeEnableTime = Time.time + 0.2f;
        
        SetActiveTitleCanvas(false);
        EventSystem.current.SetSelectedGameObject(null);
        creditsCanvasRoot.SetActive(true);
    }
    
    // 크레딧 창을 닫습니다.
    public void CloseCredits()
    {
        // Inputs within 0.2 seconds of OpenCredits are dropped.
        if (Time.time < closeEnableTime)
            return;
        
        // Cleared before the title canvas puts back its remembered selection.
        EventSystem.current.SetSelectedGameObject(null);
        SetActiveTitleCanvas(true);
        creditsCanvasRoot.SetActive(false);
    }
    
    public void Quit()
    {
        Application.Quit();
    }
    #endregion
}
