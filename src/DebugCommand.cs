/*
 * Provides a developer overlay. Update watches Shift+F1 to toggle the window, and Shift+F2 or
 * Shift+F3 to set the time scale to 3 or back to 1. OnGUI draws a draggable IMGUI window only
 * while the overlay is toggled on. The window shows look input, display refresh and vsync,
 * save-data values and the current game balance. Its buttons change experience, cash, rating and
 * the day clock.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.InputSystem;

public class DebugCommand : MonoBehaviour
{
    [SerializeField] private StoreItemData storeItemData;

    private bool isEnable;

    /// <summary>
    /// Kept as a field because GUI.Window returns the rectangle after any drag, so the position
    /// carries over between frames.
    /// </summary>
    private Rect windowRect = new Rect(0, 0, 430, 340);

    private void Update()
    {
        if (Keyboard.current.leftShiftKey.IsPressed())
        {
            if (Keyboard.current.f1Key.wasPressedThisFrame)
            {
                isEnable = !isEnable;
            }

            if (Keyboard.current.f2Key.wasPressedThisFrame)
            {
                Time.timeScale = 3;
            }

            if (Keyboard.current.f3Key.wasPressedThisFrame)
            {
                Time.timeScale = 1;
            }
        }
    }

    private void OnGUI()
    {
        if (!isEnable)
        {
            return;
        }

        windowRect = GUI.Window(0, windowRect, (id) =>
        {
            // Runs each time the window is drawn, so the pointer stays unlocked for as long as the
            // overlay is open.
            MousePointerManager.Unlock(false);

            // The label is skipped when no active game manager is valid.
            if (SingletonMonoBehaviour<ActiveGameManager>.IsValid())
            {
                GUILayout.Label($"Look:{SingletonMonoBehaviour<ActiveGameManager>.Instance.playerObject.GetComponent<PlayerMove>().lookInput}");
            }

            GUILayout.Label($"Monitor Hz:{Screen.currentResolution.refreshRateRatio.value} VSyncCnt:{QualitySettings.vSyncCount}");

            GUILayout.Label($"Time:{Time.time.ToString("F1")} EXP:{SaveDataBridge.CurrentExp} Rate:{SaveDataBridge.ShopExpRate}");
            GUILayout.Label($"isDataLoaded:{SaveDataBridge.isDataLoaded}");

            if (SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance == null)
            {
                GUILayout.Label("CurrentGameBalance :" + "null");
            }
            else
            {
                GUILayout.Label("CurrentGameBalance :" +
                SingletonMonoBehaviour<ResourceManager>.Instance.CurrentGameBalance.DifficultyName);
            }


            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Exp+120"))
            {
                SaveDataBridge.AddExp(120);
                SingletonMonoBehaviour<StatusUi>.Instance?.UpdateShopLv();
            }
            if (GUILayout.Button("Exp0"))
            {
                // Passes the negative of GameDefines.MaxExp to AddExp and then refreshes the shop
                // level display if a StatusUi instance exists.
                SaveDataBridge.AddExp(-GameDefines.MaxExp);
                SingletonMonoBehaviour<StatusUi>.Instance?.UpdateShopLv();
            }
            if (GUILayout.Button("Cash+30k"))
            {
                SaveDataBridge.AddCash(30000);
            }
            if (GUILayout.Button("Rate+0.5"))
            {
                // The rating is added both to the running game's stats and to the save data.
                SingletonMonoBehaviour<ActiveGameManager>.Instance.AddRatingStats(0.5f);
                SaveDataBridge.AddRating(0.5f);
            }
            GUILayout.EndHorizontal();
            if (GUILayout.Button("Set Time to Day End"))
            {
                SingletonMonoBehaviour<DayTimeManager>.Instance.SetScaledTime(469);
            }

            // Called with no rectangle, DragWindow makes the whole window a drag handle. It comes
            // last so the controls drawn above still take their clicks.
            GUI.DragWindow();
        }, "Debug Command");
    }
}
