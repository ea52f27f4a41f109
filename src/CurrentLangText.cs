/*
 * Shows the current language's name in a TextMeshPro label, with each name written in its own
 * script. Update compares the manager's language with the value seen on the previous frame and
 * redraws only when they differ, so the text and font are set once per change rather than every
 * frame.
 */
using UnityEngine;
using TMPro;

public class CurrentLangText : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI currentLangText = default;

    /// <summary>
    /// Starts at None, which no language step reaches, so the label is drawn on the first frame.
    /// </summary>
    private GeneralGameManager.LanguageType preLang = GeneralGameManager.LanguageType.None;

    /// <summary>
    /// Unity calls this in the editor when the component is added or reset; it fills the label from
    /// a TextMeshProUGUI on the same object.
    /// </summary>
    void Reset()
    {
        currentLangText = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if ( SingletonMonoBehaviour<GeneralGameManager>.Instance.lang != preLang )
        {
            UpdateText();
        }
        // Stored after the check, so a change seen on this frame is not redrawn on the next one.
        preLang = SingletonMonoBehaviour<GeneralGameManager>.Instance.lang;
    }

    private void UpdateText()
    {
        if ( SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.LanguageType.English )
        {
            currentLangText.text = "English";
        }
        else if ( SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.LanguageType.Japanese )
        {
            currentLangText.text = "日本語";
        }
        else if ( SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.LanguageType.Zh_cn )
        {
            currentLangText.text = "简体中文";
        }
        else if ( SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.LanguageType.Zh_tw )
        {
            currentLangText.text = "繁體中文";
        }
        else if ( SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.LanguageType.Korean )
        {
            currentLangText.text = "한국어 (Korean)";
        }

        // Runs for every language. A language that no branch matches keeps its previous text but
        // still gets the localized font.
        currentLangText.font = SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedFont();
    }
}
