/*
 * Holds seven key-hint objects and four hint labels and toggles each one separately. Every setter
 * writes only when the value differs, so per-frame callers such as ItemDetailUi can call them
 * repeatedly without redundant SetActive calls or text assignments. Everything starts hidden.
 */
using TMPro;
using UnityEngine;
public class KeyGuideUi : MonoBehaviour
{
    [SerializeField] private GameObject grabGuide;
    [SerializeField] private GameObject grabAllGuide;
    [SerializeField] private GameObject grabSubInteractGuide;
    [SerializeField] private GameObject interactGuide;
    [SerializeField] private GameObject subInteractGuide;
    [SerializeField] private GameObject cancelInteractGuide;
    [SerializeField] private GameObject toolInteractGuide;
    [SerializeField] private TextMeshProUGUI interactGuideText;
    [SerializeField] private TextMeshProUGUI subInteractGuideText;
    [SerializeField] private TextMeshProUGUI cancelInteractGuideText;
    [SerializeField] private TextMeshProUGUI toolInteractGuideText;
    private void Start()
    {
        CloseAll();
    }
    /// <summary>
    /// Hides all seven hints; the labels keep their last text because only visibility changes.
    /// </summary>
    public void CloseAll()
    {
        SetActiveGrabGuide(false);
        SetActiveGrabAllGuide(false);
        SetActiveGrabSubInteractGuide(false);
        SetActiveInteractGuide(false);
        SetActiveSubInteractGuide(false);
        SetActiveCancelInteractGuide(false);
        SetActiveToolInteractGuide(false);
    }
    /// <summary>
    /// Compares activeSelf, the object's own flag, so a hint under an inactive parent still counts
    /// as on and is not re-set.
    /// </summary>
    public void SetActiveGrabGuide(bool value)
    { if (grabGuide.activeSelf != value) { grabGuide.SetActive(value); } }
    public void SetActiveGrabSubInteractGuide(bool value)
    { if (grabSubInteractGuide.activeSelf != value) { grabSubInteractGuide.SetActive(value); } }
    public void SetActiveGrabAllGuide(bool value)
    { if (grabAllGuide.activeSelf != value) { grabAllGuide.SetActive(value); } }
    public void SetActiveInteractGuide(bool value)
    { if (interactGuide.activeSelf != value) { interactGuide.SetActive(value); } }
    public void SetActiveSubInteractGuide(bool value)
    { if (subInteractGuide.activeSelf != value) { subInteractGuide.SetActive(value); } }
    public void SetActiveCancelInteractGuide(bool value)
    { if (cancelInteractGuide.activeSelf != value) { cancelInteractGuide.SetActive(value); } }
    public void SetActiveToolInteractGuide(bool value)
    { if (toolInteractGuide.activeSelf != value) { toolInteractGuide.SetActive(value); } }
    public void SetInteractGuideText(string text)
    { if (interactGuideText.text != text) { interactGuideText.text = text; } }
    public void SetSubInteractGuideText(string text)
    { if (subInteractGuideText.text != text) { subInteractGuideText.text = text; } }
    public void SetCancelInteractGuideText(string text)
    { if (cancelInteractGuideText.text != text) { cancelInteractGuideText.text = text; } }
    /// <summary>
    /// ItemDetailUi never shows the tool hint or sets its text; it only hides it through CloseAll.
    /// </summary>
    public void SetToolInteractGuideText(string text)
    { if (toolInteractGuideText.text != text) { toolInteractGuideText.text = text; } }
}
