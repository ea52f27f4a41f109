using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A question with Yes and No buttons; isYes holds the button the player pressed.
/// </summary>
public class YesNoDialog : MonoBehaviour
{
    [Header("Status")]
    public bool isShow;
    public bool isYes;

    [Header("References")]
    [SerializeField] private GameObject panel;
    [SerializeField] private TextMeshProUGUI msgText;
    [SerializeField] private ChangeSelect yesButton;
    [SerializeField] private ChangeSelect noButton;

    /// <summary>
    /// Shows the question. selectYes picks the button a key or gamepad move selects first.
    /// </summary>
    public void ShowDialog(string msg, bool selectYes = true)
    {
        isShow = true;
        isYes = false;
        msgText.SetTextAndFont(msg);
        yesButton.SetFirstItem(selectYes);
        noButton.SetFirstItem(!selectYes);
        // Cleared so the first item takes the selection instead of the menu behind.
        EventSystem.current.SetSelectedGameObject(null);
        panel.SetActive(true);
    }

    /// <summary>
    /// Called by the Yes button with true and the No button with false.
    /// </summary>
    public void Close(bool yes)
    {
        if (!isShow) return;

        isShow = false;
        isYes = yes;
        EventSystem.current.SetSelectedGameObject(null);
        panel.SetActive(false);
    }
}
