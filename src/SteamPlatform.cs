/*
 * Links the game to Steam. On start it copies the Steam persona name and ID into PlatformManager,
 * waits one second and checks that the account owns the app, quitting on any failure. While
 * enabled it pauses the game when the Steam overlay opens. Achievements that are unlocked are
 * stored by retrying StoreStats each frame until it succeeds.
 */
using Steamworks;
using System.Collections;
using UnityEngine;

public class SteamPlatform : SingletonMonoBehaviour<SteamPlatform>
{
    /// <summary>
    /// Holds the overlay callback object so the registration stays alive while this component
    /// exists.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    [Header("Status")]
    public string playerName;
    public string playerID;
    /// <summary>
    /// UnlockAchievement sets this, and Update clears it once StoreStats returns true.
    /// </summary>
    private bool needStoreStats;

    [Header("---- DEBUG MODE ----")]
    [Tooltip("仮のPlayerIDを割り当て、Steam初期化とチェックをスキップします")]
    [SerializeField] private bool enableDebugMode = false;

    public delegate void OnComplete();

    #region Unity Events

    /// <summary>
    /// Without an initialized Steam client the game quits at once. Otherwise the persona and ID are
    /// read first, and the entitlement check runs one second later.
    /// </summary>
    private IEnumerator Start()
    {
        if (SteamManager.Initialized)
        {
            this.GetPlayerID(() => {});
            yield return new WaitForSeconds(1f);
            this.EntitlementCheck();
        }
        else
        {
            this.QuitGameWithError("Steam failed to initialize. Please ensure the Steam client is running and you are logged in.");
        }
    }

    private void OnEnable()
    {
        // Registers only if Steam was already initialized when the component was enabled.
        if (SteamManager.Initialized)
        {
            Debug.Log("Create Overlay Event");
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }
    private void Update()
    {
        if (needStoreStats)
        {
            var res = SteamUserStats.StoreStats();

            needStoreStats = !res;
        }
    }

    #endregion

    #region Steam Overlay Events

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // A nonzero m_bActive means the overlay opened. Closing it does nothing here, and nothing
        // happens if there is no PauseManager instance.
        if (pCallback.m_bActive != 0 && SingletonMonoBehaviour<PauseManager>.Instance)
        {
            SingletonMonoBehaviour<PauseManager>.Instance.Pause(false);
        }
    }

    #endregion

    public void GetPlayerID(OnComplete callback)
    {
        playerName = SteamFriends.GetPersonaName();
        playerID = SteamUser.GetSteamID().ToString();

        // Requires PlatformManager.instance to exist already.
        PlatformManager.instance.playerName = playerName;
        PlatformManager.instance.playerID = playerID;

        // The callback runs synchronously after both fields are set.
        callback.Invoke();
    }

    /// <summary>
    /// Each failed step logs, requests quit and returns false; Application.Quit does not stop the
    /// caller, so the method still returns.
    /// </summary>
    public bool EntitlementCheck()
    {
        if (!SteamManager.Initialized)
        {
             Debug.LogError("[SteamPlatform] Cannot perform Entitlement Check, Steam not initialized.");
             this.QuitGameWithError("Entitlement Check failed: Steam is not initialized.");
             return false;
        }

        CSteamID steamId = SteamUser.GetSteamID();
        if (!steamId.IsValid())
        {
             Debug.LogError("[SteamPlatform] Could not get SteamID for Entitlement Check.");
             this.QuitGameWithError("Entitlement Check failed: Could not get your Steam User ID. Please ensure Steam is running and you are logged in.");
             return false;
        }

        AppId_t appId = SteamUtils.GetAppID();
        bool isSubscribed = SteamApps.BIsSubscribed();
        Debug.Log($"[SteamPlatform] SteamApps.BIsSubscribed() Result: {isSubscribed}");

        if (!isSubscribed)
        {
            Debug.LogError($"[SteamPlatform] Entitlement Check Failed. BIsSubscribed() returned false for User: {steamId}, AppID: {appId.m_AppId}. Quitting application.");
            this.QuitGameWithError($"Steam could not verify that you own this game (AppID: {appId.m_AppId}). Please ensure you are logged into the correct Steam account and launch the game directly from your Steam library.");
            return false;
        }

        Debug.Log($"[SteamPlatform] Entitlement Check Passed.");
        return true;
    }

    /// <summary>
    /// API名に基づいて実績を解除します
    /// </summary>
    public void UnlockAchievement(string apiName)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamUserStats.SetAchievement(apiName);
        needStoreStats = true;
    }

    private void QuitGameWithError(string msg)
    {
        Debug.LogError("[SteamPlatform] Quit game Error: " + msg);
        Application.Quit();
    }
}
