/*
 * Shows a companion object and recolours a Text while this GameObject is the EventSystem's current
 * selection, checking every frame in Update. When the object is flagged as the first item and
 * nothing is selected, a WASD or arrow key press puts the selection on it through SelectSelf, and
 * so does gamepad mode reported by GeneralGameManager. SelectSelf and the sound methods share one
 * guard: they do nothing while the Selectable or the CanvasGroup found in Start is not
 * interactable. Update uses the Selectable cached in Start, so Start must have run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// 選択されている時だけ、子要素のテキストカラーを変更する
/// </summary>
public class ChangeSelect : MonoBehaviour
{
    /// <summary>
    /// 初期選択となるか
    /// </summary>
    [SerializeField]
    private bool isFirstItem;
    /// <summary>
    /// 選択された際に表示するオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject enableObjIfSelected;
    [SerializeField]
    [Header("Text Settings")]
    private Text targetText; // 色を変更するテキスト
    [SerializeField]
    private Color selectedTextColor = Color.white; // 選択されたときのテキストカラー
    [SerializeField]
    private Color normalTextColor = Color.black; // 通常時のテキストのカラー
    /// <summary>
    /// Cached in Start and used by the interactable check in Update.
    /// </summary>
    private Selectable selectable;
    /// <summary>
    /// Found on this object or its nearest ancestor and allowed to be null; every guard that reads
    /// it checks for null first.
    /// </summary>
    private CanvasGroup canvasGroup;
    private void Start()
    {
        selectable = GetComponent<Selectable>();
        canvasGroup = GetComponentInParent<CanvasGroup>();
    }
    private void Update()
    {
        // SetActive is called only when the active state has to change, so a frame with no
        // selection change leaves the object alone.
        if (enableObjIfSelected != null)
        {
            // 現在SelectされているGameObjectを取得済みのGameObjectで比較する
            if (EventSystem.current.currentSelectedGameObject == gameObject)
            {
                if (!enableObjIfSelected.activeSelf)
                {
                    enableObjIfSelected.SetActive(true);
                }
            }
            else if (enableObjIfSelected.activeSelf)
            {
                enableObjIfSelected.SetActive(false);
            }
        }

        // テキスト色を適用する
        ApplyTextColor();

        // The auto-selection below runs only for an interactable first item and only while the
        // EventSystem has no selection at all. Once anything is selected, these keys are left to
        // normal UI navigation.
        if (!selectable.IsInteractable()) { return; }
        if (!isFirstItem) { return; }

        if (EventSystem.current.currentSelectedGameObject != null) { return; }

        if (Keyboard.current.wKey.wasPressedThisFrame ||
            Keyboard.current.sKey.wasPressedThisFrame ||
            Keyboard.current.aKey.wasPressedThisFrame ||
            Keyboard.current.dKey.wasPressedThisFrame)
        {
            SelectSelf();
        }
        if (Keyboard.current.upArrowKey.wasPressedThisFrame ||
            Keyboard.current.downArrowKey.wasPressedThisFrame ||
            Keyboard.current.leftArrowKey.wasPressedThisFrame ||
            Keyboard.current.rightArrowKey.wasPressedThisFrame)
        {
            SelectSelf();
        }

        // In gamepad mode the selection is restored on any frame that reaches this point, without
        // waiting for a key press.
        if (GeneralGameManager.Instance.isUseGamepad)
        {
            SelectSelf();
        }

        // This check comes after the gamepad check. In gamepad mode, a left click with the pointer
        // locked therefore clears the selection that SelectSelf set earlier in the same frame.
        if (MousePointerManager.isLock && Mouse.current.leftButton.wasPressedThisFrame)
        {
            UnSelectSelf();
        }
    }
    /// <summary>
    /// テキストカラーを変更
    /// </summary>
    private void ApplyTextColor()
    {
        if (targetText == null) return;

        // The colour follows whatever object is selected each frame, so a selection change made by
        // any script or by navigation is reflected.
        if (EventSystem.current.currentSelectedGameObject == gameObject)
        {
            targetText.color = selectedTextColor;
        }
        else
        {
            targetText.color = normalTextColor;
        }
    }
    public void SelectSelf()
    {
        // With no parent CanvasGroup, only the Selectable's own interactable flag below decides.
        if (canvasGroup != null && !canvasGroup.interactable) { return; }
        if (GetComponent<Selectable>().interactable == false) { return; }

        EventSystem.current.SetSelectedGameObject(gameObject);
    }
    public void UnSelectSelf()
    {
        EventSystem.current.SetSelectedGameObject(null);
    }
    // Playモードにあったそのアクションを呼び出したときじゃないとエラーになるので、そのモードでしか呼ばないこと。
    public void PlaySelectSound()
    {
        if (canvasGroup != null && !canvasGroup.interactable) { return; }
        if (GetComponent<Selectable>().interactable == false) { return; }
        // No cursor sound is played while the application window lacks focus.
        if (!Application.isFocused) { return; }

        SoundManager.Instance.PlayCursorSound();
    }

    // Playモードにあったそのアクションを呼び出したときじゃないとエラーになるので、そのモードでしか呼ばないこと。
    public void PlayConfirmSound()
    {
        if (canvasGroup != null && !canvasGroup.interactable) { return; }
        if (GetComponent<Selectable>().interactable == false) { return; }

        SoundManager.Instance.PlayConfirmSound();
    }

    /// <summary>
    /// Lets other code move the first-item role at runtime. The auto-selection in Update reads the
    /// flag every frame.
    /// </summary>
    public void SetFirstItem(bool value)
    {
        isFirstItem = value;
    }
}
