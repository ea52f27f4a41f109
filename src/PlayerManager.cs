/*
 * At startup, publishes this GameObject as ActiveGameManager's player object.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    void Start()
    {
        ActiveGameManager.Instance.playerObject = gameObject;
    }
}
