/*
 * Forwards four Input System actions, SkipTutorial, MarketPurchase, Pause and Cancel, to matching
 * GameEventCenter triggers. Handlers are attached in OnEnable and detached in OnDisable with the
 * same lookups. Actions missing from the asset are skipped in both places.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputHandler : MonoBehaviour
{
    // プレイヤーインプット
    private PlayerInput playerInput;


    private void Awake()
    {
        // Awake runs before the first OnEnable, so playerInput is already set when the
        // subscriptions are made.
        playerInput = GetComponent<PlayerInput>();
    }

    private void OnEnable()
    {
        // SkipTutorialアクションを取得してイベント登録
        var skipAction = playerInput.actions.FindAction("SkipTutorial");
        if (skipAction != null)
        {
            // SkipTutorial forwards its started, performed and canceled phases as three separate
            // triggers. The other actions forward only performed.
            skipAction.started += OnSkipStarted;
            skipAction.performed += OnSkipPerformed;
            skipAction.canceled += OnSkipCanceled;
        }

        var marketPurchase = playerInput.actions.FindAction("MarketPurchase");
        if (marketPurchase != null)
        {
            marketPurchase.performed += OnMarketPurchaseStarted;
        }

        var pauseAction = playerInput.actions.FindAction("Pause");
        if (pauseAction != null)
        {
            pauseAction.performed += OnPause;
        }

        var cancelAction = playerInput.actions.FindAction("Cancel");
        if (cancelAction != null)
        {
            cancelAction.performed += OnCancel;
        }
    }

    private void OnDisable()
    {
        // This must mirror OnEnable. A handler not removed here would be added a second time on
        // the next OnEnable and then fire twice.
        var skipAction = playerInput.actions.FindAction("SkipTutorial");
        if (skipAction != null)
        {
            skipAction.started -= OnSkipStarted;
            skipAction.performed -= OnSkipPerformed;
            skipAction.canceled -= OnSkipCanceled;
        }

        var marketPurchase = playerInput.actions.FindAction("MarketPurchase");
        if (marketPurchase != null)
        {
            marketPurchase.performed -= OnMarketPurchaseStarted;
        }

        var pauseAction = playerInput.actions.FindAction("Pause");
        if (pauseAction != null)
        {
            pauseAction.performed -= OnPause;
        }

        var cancelAction = playerInput.actions.FindAction("Cancel");
        if (cancelAction != null)
        {
            cancelAction.performed -= OnCancel;
        }
    }

    private void OnPause(InputAction.CallbackContext context)
    {
        GameEventCenter.TriggerPause();
    }

    private void OnCancel(InputAction.CallbackContext context)
    {
        GameEventCenter.TriggerCancel();
    }

    private void OnMarketPurchaseStarted(InputAction.CallbackContext context)
    {
        GameEventCenter.TriggerMarketPurchaseStarted();
    }
    
    private void OnSkipStarted(InputAction.CallbackContext context)
    {
        GameEventCenter.TriggerSkipTutorialStarted();
    }

    private void OnSkipPerformed(InputAction.CallbackContext context)
    {
        GameEventCenter.TriggerSkipTutorialPerformed();
    }

    private void OnSkipCanceled(InputAction.CallbackContext context)
    {
        GameEventCenter.TriggerSkipTutorialCanceled();
    }
}
