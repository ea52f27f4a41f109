/*
 * Applies the localized TMP font each time the object is enabled. Reset fills the text reference
 * from this object.
 */
using TMPro;
using UnityEngine;

public class FontLocalize : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    private void Reset()
    {
        text = GetComponent<TextMeshProUGUI>();
    }
    private void OnEnable()
    {
        if (text == null) { return; }

        text.font = SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedFont();
    }
}
