/*
 * Plays background music from a playlist, one clip after another. AudioSource looping is off, so
 * each clip ends by itself and Update moves to the next one, wrapping to the first, unless Stop
 * was called. At startup the saved volume and playlist name are applied once the save is valid,
 * and later volume and playlist changes are written back to the save. When the day's time runs
 * out, a closing playlist replaces the current one without being saved.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

/// <summary>
/// ゲーム内背景音楽の再生を管理するクラス
/// </summary>
public class BgmManager : SingletonMonoBehaviour<BgmManager>
{
    //=-ステータス情報==
    [Header("Status")]
    public bool isClosingMusicPlaying = false;

    //=-参照情報（取得できる場合はAwakeで取得)==
    [Header("Reference")]
    [SerializeField] private MusicPlaylistData currentPlaylist; // 現在選択されているプレイリスト
    [SerializeField] private AudioSource audioSource; // 音楽を再生するAudioSourceコンポーネント

    //==PlaylistData==
    [Header("PlaylistData")]
    [SerializeField] private MusicPlaylistData closingMusicPlaylist; //閉店ジングルの再生する際のプレイリスト
    [SerializeField] private List<MusicPlaylistData> allPlayLists; //再生可能なプレイリスト

    public MusicPlaylistData CurrentPlaylist => currentPlaylist;

    protected override void Awake()
    {
        base.Awake();

        // Must stay off: Update only advances the playlist when the source is not playing.
        audioSource.loop = false;
    }

    private System.Collections.IEnumerator Start()
    {
        // Subscribed before the wait and removed in OnDestroy, because the static event would
        // otherwise keep a reference to this object.
        GameEventCenter.OnDayTimeEnd += OnTriggerDayTimeEnd;

        yield return new WaitUntil(() => SaveDataBridge.IsActiveSaveDataValid);

        audioSource.volume = SaveDataBridge.CurrentBgmVolume;
        // saveState is false so restoring the saved name does not write it back; an unknown or
        // empty name gives null, and Play then just stops the source.
        ChangePlaylist(FindPlaylistByName(SaveDataBridge.CurrentBgmPlaylistName), false);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEventCenter.OnDayTimeEnd -= OnTriggerDayTimeEnd;
    }

    [SerializeField] private int currentTrackIndex = -1; // 再生中のトラックのインデックス、開始時はだれも再生してないの値は -1 にしておく
    // Set by Stop so Update does not start the next track; cleared by Play.
    private bool isStopped;
    // Update is called once per frame
    void Update()
    {
        //再生中の音楽がない場合は次の音楽を再生する
        if (currentPlaylist != null && currentPlaylist.musicClips.Count > 0 && !audioSource.isPlaying && !isStopped)
        {
            // Runs on every frame the source is idle, unless Stop was called; Play lifts that.
            PlayNextTrack();
        }
    }


    /// <summary>
    /// 音楽を再生する
    /// </summary>
    public void Play()
    {
        isStopped = false;
        // With no playlist or no clips the source is stopped, and Update skips such playlists as
        // well.
        if (currentPlaylist == null || currentPlaylist.musicClips.Count == 0)
        {
            audioSource.Stop();
            return;
        }

        // 初回再生（currentTrackIndex が -1 の場合）
        if (currentTrackIndex == -1)
        {
            // -1 means nothing has started on this playlist, so the first clip is loaded;
            // otherwise the current clip is played again.
            currentTrackIndex = 0;
            PlayTrack(currentTrackIndex);
            return;
        }

        // 音楽再生を開始する
        audioSource.Play();
    }

    /// <summary>
    /// 音楽を停止する
    /// </summary>
    public void Stop()
    {
        isStopped = true;
        audioSource.Stop();
    }

    /// <summary>
    /// 音量を設定する
    /// </summary>
    /// <param name="volume">設定する音量（0.0f～1.0f）</param>
    public void SetVolume(float volume)
    {
        audioSource.volume = volume;
        // Also written to the save, so Start restores it next time.
        SaveDataBridge.CurrentBgmVolume = volume;
    }

    /// <summary>
    /// 音量を取得する
    /// </summary>
    /// <returns>現在の音量</returns>
    public float GetVolume()
    {
        return audioSource.volume;
    }

    /// <summary>
    /// プレイリストを変更する
    /// </summary>
    public void ChangePlaylist(MusicPlaylistData newPlaylist, bool saveState = true)
    {
        currentPlaylist = newPlaylist;
        currentTrackIndex = -1; // 音楽インデックスを最初に戻す

        // Playlist choices are persisted only when requested and only with a valid save.
        if (saveState && SaveDataBridge.IsActiveSaveDataValid)
        {
            SaveDataBridge.CurrentBgmPlaylistName = newPlaylist.playlistId;
        }

        Play();
    }

    /// <summary>
    /// 次の音楽を再生する
    /// </summary>
    public void PlayNextTrack()
    {
        // Wraps around: with 3 clips, index 2 becomes 3 and is reset to 0; from -1 it goes to 0.
        currentTrackIndex++;
        if (currentTrackIndex >= currentPlaylist.musicClips.Count)
        {
            currentTrackIndex = 0;
        }

        PlayTrack(currentTrackIndex);
    }

    public void PlayTrack(int trackIndex)
    {
        // Out-of-range indices are ignored and leave the current clip as it is.
        if (trackIndex < 0 || trackIndex >= currentPlaylist.musicClips.Count)
        {
            return;
        }

        audioSource.clip = currentPlaylist.musicClips[trackIndex];
        audioSource.Play();
    }

    #region BGM Playlist情報

    private MusicPlaylistData FindPlaylistByName(string playlistName)
    {
        // プレイリスト名が null または空文字の場合、またはプレイリストが無い場合は null を返す
        if (string.IsNullOrEmpty(playlistName) || allPlayLists == null || allPlayLists.Count == 0)
        {
            return null;
        }

        // プレイリスト名が一致するものを検索
        return  allPlayLists.FirstOrDefault(playlist => playlist.playlistId == playlistName);
    }
    #endregion

    //=-閉店BGM-=-

    private void OnTriggerDayTimeEnd()
    {
        PlayClosingMusic();
        SingletonMonoBehaviour<PcMonitorUi>.Instance.bgmControlPage.UpdateCurrentPlaylistName();
    }

    /// <summary>
    /// 再生終了時に鳴らす閉店の音楽を再生する
    /// </summary>
    public void PlayClosingMusic()
    {
        // Nothing happens without closing clips; once the flag is set, further calls return here.
        if (closingMusicPlaylist == null || closingMusicPlaylist.musicClips.Count == 0) return;

        //入力を受け付けないように
        if (isClosingMusicPlaying) return;
        isClosingMusicPlaying = true;

        // saveState is false, so the player's own playlist stays in the save.
        ChangePlaylist(closingMusicPlaylist, false);
        Play();
    }

}
