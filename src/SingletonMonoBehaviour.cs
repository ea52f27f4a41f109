using UnityEngine;

/// <summary>
/// Base of the scene's managers: one instance of T, reachable through the static Instance.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// The instance, or null when none exists. Found also while its object is inactive or before
    /// its Awake has run.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // A destroyed instance becomes a real null when none is found, so that `?.` on
                // the result sees it.
                T[] found = Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None);
                instance = found.Length > 0 ? found[0] : null;
            }
            return instance;
        }
    }

    public static bool IsValid()
    {
        return Instance != null;
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
