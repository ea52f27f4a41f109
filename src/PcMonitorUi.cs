/*
 * Controls the in-game PC screen as a singleton. Show and Leave toggle isActive together with the
 * canvas interactivity, the key guide, the PC camera and the mouse lock, and each raises an event
 * for other code. While the screen is active, Update keeps the pointer unlocked for mouse users
 * and leaves on the cancel action. SetPage shows one page object at a time, using the Page value
 * as an index into pageObjects.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.EventSystems;

public class PcMonitorUi : SingletonMonoBehaviour<PcMonitorUi>
{
    [Header("Status")]
    public bool isActive;

    [Header("Settings")]
    [SerializeField]
    GameObject canvasRoot = default;
    [SerializeField]
    GameObject keyGuideCanvasRoot = default;
    [SerializeField]
    GameObject marketKeyGuideObj = default;
    [SerializeField]
    GameObject pcCam = default;
    [SerializeField]
    InputActionAsset inputActions = default;
    [SerializeField]
    TextMeshProUGUI timeText = default;
    public MarketPage marketPage;
    public BankLoanPage bankLoanPage;
    public BgmControlPage bgmControlPage;
    [SerializeField]
    GameObject[] pageObjects = default;
    public enum Page
    {
        Desktop,
        Market,
        BankLoan,
        BgmControl
    }
    InputAction cancelAction;

    CanvasGroup canvasGroup;
    public event Action OnShowPcMonitor;
    public event Action OnLeavePcMonitor;

    void Start()
    {
        canvasGroup = canvasRoot.GetComponent<CanvasGroup>();
        keyGuideCanvasRoot.SetActive( false );

        // If the path is missing from the asset, FindAction returns null and Enable throws.
        cancelAction = inputActions.FindAction("Player/CancelAction");
        cancelAction.Enable();

        SetPage( Page.Desktop );
    }

    void Update()
    {
        timeText.text = SingletonMonoBehaviour<DayTimeManager>.Instance.CurrentTimeString;

        // Unlocks the pointer every frame while active, so a lock set elsewhere during that time
        // is undone; gamepad users keep it locked.
        if ( !SingletonMonoBehaviour<GeneralGameManager>.Instance.isUseGamepad && isActive )
        {
            MousePointerManager.Unlock();
        }

        if ( isActive && cancelAction.WasPressedThisFrame() )
        {
            Leave();
        }
    }

    public void Show()
    {
        // Repeated calls do nothing, so OnShowPcMonitor fires once per opening.
        if ( isActive )
        {
            return;
        }

        isActive = true;
        canvasGroup.interactable = true;

        // Refreshes the store items so their sold-out and unlock states match the save data when
        // the screen opens.
        marketPage.CheckEnabledAllStoreItem();
        EventSystem.current.SetSelectedGameObject( null );

        keyGuideCanvasRoot.SetActive( true );
        pcCam.SetActive( true );
        OnShowPcMonitor?.Invoke();
    }

    public void Leave()
    {
        if ( !isActive )
        {
            return;
        }

        isActive = false;
        canvasGroup.interactable = false;
        keyGuideCanvasRoot.SetActive( false );
        pcCam.SetActive( false );
        MousePointerManager.Lock();

        EventSystem.current.SetSelectedGameObject( null );
        OnLeavePcMonitor?.Invoke();
    }

    /// <summary>
    /// Only the page whose index equals the enum value stays active, and the market key guide shows
    /// with the market page alone.
    /// </summary>
    public void SetPage( Page page )
    {
        for ( int i=0; i<pageObjects.Length; i++ )
        {
            pageObjects[i].SetActive( ((int)page) == i );
        }
        marketKeyGuideObj.SetActive( page == Page.Market );

        EventSystem.current.SetSelectedGameObject( null );
    }
}
