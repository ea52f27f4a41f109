/*
 * A playlist button on the PC music page. It shows the playlist's name, and when pressed it asks
 * the music manager to switch to that playlist and then refreshes the page's current-playlist
 * label.
 */
using UnityEngine;
using TMPro;

public class PlaylistUiItem : MonoBehaviour
{
    [SerializeField]
    MusicPlaylistData playlistData = default;

    [SerializeField]
    private TextMeshProUGUI playlistNameText = default;

    void OnEnable()
    {
        playlistNameText.SetTextAndFont( playlistData.PlaylistName );
    }

    public void OnPressed()
    {
        // While the closing music plays, only the playlist whose id is "None" can be chosen; any
        // other shows a message instead.
        if ( SingletonMonoBehaviour<BgmManager>.Instance.isClosingMusicPlaying && !playlistData.playlistId.Equals("None") )
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCenterMsg( SingletonMonoBehaviour<ResourceManager>.Instance.localizeData.GetLocalizedText("msg.cannot_change_music") );
            return;
        }
        SingletonMonoBehaviour<BgmManager>.Instance.ChangePlaylist( playlistData );
        SingletonMonoBehaviour<PcMonitorUi>.Instance.bgmControlPage.UpdateCurrentPlaylistName();
    }
}
