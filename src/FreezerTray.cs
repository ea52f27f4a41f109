/*
 * Reports the freezer as closed only while none of its listed doors is open; an empty list counts
 * as closed. The result is an ObscuredBool from the anti-cheat library.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class FreezerTray : MonoBehaviour
{
    [SerializeField] DoorInteractable[] doorInteractables;

    public ObscuredBool IsDoorClose
    {
        get
        {
            foreach (var door in doorInteractables)
            {
                if (door.isOpen)
                    return false;
            }

            return true;
        }
    }
}
