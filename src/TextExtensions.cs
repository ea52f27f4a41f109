using TMPro;

/// <summary>
/// Extension methods for localised texts and clock times.
/// </summary>
public static class TextExtensions
{
    /// <summary>
    /// Sets the text and the current language's font.
    /// </summary>
    public static void SetTextAndFont(this TMP_Text textComponent, string text)
    {
        textComponent.text = text;
        textComponent.font = ResourceManager.Instance.localizeData.GetLocalizedFont();
    }

    /// <summary>
    /// Sets the key's localised text and the current language's font.
    /// </summary>
    public static void SetLocalizedText(this TMP_Text textComponent, string key)
    {
        textComponent.SetTextAndFont(ResourceManager.Instance.localizeData.GetLocalizedText(key));
    }

    /// <summary>
    /// Minutes and seconds (or hours and minutes) as two digits each: 540 gives "09:00".
    /// </summary>
    public static string ToTime(this float value)
    {
        int whole = (int)value;
        return (whole / 60).ToString("00") + ":" + (whole % 60).ToString("00");
    }
}
