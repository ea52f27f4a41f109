/*
 * Keeps one persistent component that holds the current platform and the player's name, ID and
 * token, which platform code such as SteamPlatform writes through the static instance.
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
    public static PlatformManager instance;

    public enum PlatformType
    {
        Steam,
        Oculus,
        PS4,
        Switch,
    }

    #region Status

    public PlatformType platformType;
    public string playerName;
    public string playerID;
    public string nsaIdToken;

    #endregion

    #region Debug

    [Header("DEBUG")]
    public bool enableDebug;

    #endregion

    #region Unity Events


    /// <summary>
    /// The first instance becomes the static instance, and a later one destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        if (enableDebug)
        {
            playerName = System.Environment.MachineName;
            playerID = "1234567890";
        }
    }

    #endregion
}
