using UnityEngine;

/// <summary>
/// A message panel closed by its button.
/// </summary>
public class MsgDialog : MonoBehaviour
{
    [Header("Status")]
    public bool isShow;

    [Header("References")]
    [SerializeField] private GameObject panel;

    /// <summary>
    /// Called by the dialog's button.
    /// </summary>
    public void Close()
    {
        if (!isShow) return;

        isShow = false;
        panel.SetActive(false);
    }
}
