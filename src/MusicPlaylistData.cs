/*
 * Describes a named list of music clips as an editor-created asset, with the display name resolved
 * through the localize data by its key on each read.
 */
using UnityEngine;

// 作成メニューを追加 (Unityのプロジェクトウィンドウで右クリックメニューから作成)
[CreateAssetMenu(fileName = "MusicPlaylist", menuName = "OnigiriShop/MusicPlaylist")]
public class MusicPlaylistData : ScriptableObject
{
    [Header("識別ID")]
    public string playlistId; // 識別子
    public string playlistNameKey;
    public string PlaylistName
    {
        get
        {
            return ResourceManager.Instance.localizeData.GetLocalizedText(playlistNameKey);
        }
    }
    public System.Collections.Generic.List<AudioClip> musicClips;
}
