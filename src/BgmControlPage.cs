using TMPro;
using UnityEngine;
public class BgmControlPage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI currentPlaylistText;
    private void OnEnable()
    {
        UpdateCurrentPlaylistName();
    }
    public void UpdateCurrentPlaylistName()
    {
        // The localized text is a format string taking the playlist name; with no playlist chosen
        // the name is left empty.
        currentPlaylistText.SetTextAndFont(string.Format
            (SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("playlist.current_name"),
            SingletonMonoBehaviour<BgmManager>.Instance.CurrentPlaylist?.PlaylistName));
    }
}
