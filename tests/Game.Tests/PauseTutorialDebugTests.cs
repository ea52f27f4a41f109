// The pause menu, the tutorial and its panel, and the debug panel, in the game scene.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Start builds the scene and sets the four fields inside its setup callback. Each test calls
    /// Start first, and only then are the fields usable.
    /// </summary>
    public class PauseTutorialDebugTests : GameMainTest
    {
        PauseManager pause;
        GameObject canvas;
        TutorialManager tutorial;
        TutorialUI ui;

        // The game scene with the pause menu and its buttons, the difficulty choice, the tutorial
        // with its panel and sequences, the day clock and the debug panel; days sets the save's day.
        void Start(int days = 0, System.Action extra = null)
        {
            main = GameMain.Start(() =>
            {
                // The pause menu's buttons are stored in the order back-to-title, unstack,
                // setting, difficulty. Button<T> finds them by type, not by this order.
                TitleScene.Difficulty();
                Kit.Make<DayTimeManager>("DayTimeManager");
                Kit.Make<DebugCommand>("DebugCommand");
                pause = Kit.Make<PauseManager>("PauseManager");
                canvas = Kit.Panel("PauseCanvas", pause.transform);
                Engine.SetField(pause, "pauseCanvas", canvas);
                Engine.SetField(pause, "yesNoDialog", DialogManager.Instance.yesNoDialog);
                Engine.SetField(pause, "buttons", new[]
                {
                    Kit.Make<BackToTitleButton>("BackToTitle", canvas.transform).gameObject,
                    Kit.Make<UnstackButton>("Unstack", canvas.transform).gameObject,
                    Kit.Make<OpenSettingButton>("Setting", canvas.transform).gameObject,
                    Kit.Make<OpenDifficultyButton>("Difficulty", canvas.transform).gameObject,
                });

                tutorial = Kit.Make<TutorialManager>("TutorialManager");
                Engine.SetField(tutorial, "initialTutorialSequence", Resources.Load<TutorialSequence>("Tutorial/FirstDay"));
                Engine.SetField(tutorial, "endOfDayTutorialSequence", Resources.Load<TutorialSequence>("Tutorial/EndOfDay0"));
                ui = Kit.Make<TutorialUI>("TutorialUI");
                var taskParent = Engine.GetField<Transform>(ui, "taskParentTf");
                // Each task row is made from this template under taskParentTf, which Rows and Done
                // read back.
                Engine.SetField(ui, "originTaskObj", Kit.Make<TextMeshProUGUI>("TaskRow", taskParent).gameObject);
                // The panel shows once a group starts.
                ui.gameObject.SetActive(false);
                // extra runs after the panel is hidden and before any save data is made. With days
                // at 0, Start returns without calling CreateNewData.
                extra?.Invoke();
                if (days == 0) return;
                // The new save is created first and its day overwritten afterwards. Any other
                // value is read from whatever CreateNewData(0) sets.
                SaveDataBridge.CreateNewData(0);
                SaveDataBridge.CurrentDays = days;
            });
        }

        GameObject Panel => Engine.GetField<GameObject>(ui, "panel");
        string[] Rows() => Engine.GetField<Transform>(ui, "taskParentTf").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
        /// <summary>
        /// A finished task shows as a row coloured exactly Color.gray, so the count of gray rows is
        /// the number of tasks done.
        /// </summary>
        int Done() => Engine.GetField<Transform>(ui, "taskParentTf").GetComponentsInChildren<TextMeshProUGUI>().Count(t => t.color == Color.gray);
        CanvasGroup Menu => canvas.GetComponent<CanvasGroup>();
        /// <summary>
        /// includeInactive is true, so a button hidden by a focus pause is still found.
        /// </summary>
        T Button<T>() where T : Component => canvas.GetComponentInChildren<T>(true);

        static void ShiftKey(UnityEngine.InputSystem.Controls.KeyControl key, bool shift = true)
        {
            // Left Shift goes down before the key, and both are held for one step. Releasing and
            // stepping again lets the next call start from a clean keyboard. With shift false,
            // only the key is pressed.
            if (shift) Keyboard.current.leftShiftKey.Press();
            key.Press();
            Engine.Step();
            key.Release();
            Keyboard.current.leftShiftKey.Release();
            Engine.Step();
        }

        // Day 0: the first group shows; the player pauses and resumes with the Pause input and
        // adds cash from the debug panel.
        [Fact]
        public void PlayerSeesTheTutorialPausesAndUsesTheDebugPanel()
        {
            Start();
            Assert.True(Panel.activeSelf);
            Assert.Equal("Welcome to your shop", Text(ui, "groupNameText"));
            Assert.Equal(new[] { "Open the door" }, Rows());
            Assert.Equal("Hold the skip key to skip the tutorial.", Text(ui, "tipsText"));

            // The pause input is refused during the first second after the scene starts, so the
            // test waits it out before pausing.
            Engine.RunSeconds(1f);
            main.Tap("Pause");
            Assert.True(pause.isPause);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GeneralGameManager.isLockControl);
            Assert.True(Cursor.visible);
            Assert.True(canvas.activeSelf);
            main.Tap("Pause");
            Assert.False(pause.isPause);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GeneralGameManager.isLockControl);
            Assert.False(Cursor.visible);
            Assert.False(canvas.activeSelf);

            // Shift+F1 opens the debug panel. Cash+30k adds exactly 30000 to the save's cash.
            ShiftKey(Keyboard.current.f1Key);
            int cash = SaveDataBridge.CurrentCash;
            GUILayout.Press("Cash+30k");
            Engine.Step();
            Assert.Equal(cash + 30000, (int)SaveDataBridge.CurrentCash);
            Assert.Empty(Engine.Exceptions);
        }

        // The first second after the scene starts, an open window and a held lock refuse the
        // pause; online play keeps time running.
        [Fact]
        public void PauseIsRefusedEarlyOrOverOtherUiAndKeepsTimeOnline()
        {
            // Time.time is still under one second here, and the pause input is ignored.
            Start();
            Assert.True(Time.time < 1f);
            main.Tap("Pause");
            Assert.False(pause.isPause);

            Engine.RunSeconds(1f);
            DifficultySelectUi.Instance.Open();
            main.Tap("Pause");
            Assert.False(pause.isPause);
            DifficultySelectUi.Instance.Close(true);
            // isLockControl is set by hand to stand for another window holding control. It is
            // released before the online check.
            GeneralGameManager.isLockControl = true;
            main.Tap("Pause");
            Assert.False(pause.isPause);
            GeneralGameManager.isLockControl = false;

            // Online in Quick mode, the pause still locks control but leaves Time.timeScale at 1.
            GeneralGameManager.Instance.onlineMode = GeneralGameManager.OnlineMode.Quick;
            main.Tap("Pause");
            Assert.True(pause.isPause);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(GeneralGameManager.isLockControl);
        }

        // Losing focus pauses without the buttons; the Pause input then resumes, and a full pause
        // shows them again.
        [Fact]
        public void LosingFocusPausesWithoutButtons()
        {
            // A standing truck's tire: no time passing while paused turns it by nothing.
            Transform tire = null;
            Start(extra: () =>
            {
                var truck = Kit.Make<TireRotate>("Truck");
                tire = new GameObject("Tire").transform;
                tire.SetParent(truck.transform, false);
                Engine.SetField(truck, "tireTfs", new[] { tire });
            });
            Engine.RunSeconds(1f);
            // Losing focus pauses with timeScale 0. After one more step the tire's x angle is
            // still 0, since no scaled time passed. The unstack button stays hidden.
            Engine.SetFocus(false);
            Assert.True(pause.isPause);
            Assert.Equal(0f, Time.timeScale);
            Engine.Step();
            Assert.Equal(0f, tire.localEulerAngles.x);
            Assert.False(Button<UnstackButton>().gameObject.activeSelf);
            Engine.SetFocus(true);
            // The first Pause tap resumes from the focus pause. The second is a normal pause, and
            // it shows the buttons again.
            main.Tap("Pause");
            Assert.False(pause.isPause);
            main.Tap("Pause");
            Assert.True(Button<UnstackButton>().gameObject.activeSelf);
        }

        // Back to title asks first: no brings the menu back, yes loads the title scene.
        [Fact]
        public void BackToTitleAsksThenLoadsTheTitle()
        {
            // The title scene is registered before Start so that choosing yes has a scene to load.
            Engine.RegisterScene("Title", () => new GameObject("TitleRoot"));
            Start();
            Engine.RunSeconds(1f);
            main.Tap("Pause");
            var dialog = DialogManager.Instance.yesNoDialog;
            // While the dialog asks, the menu is hidden through its CanvasGroup: alpha 0 and not
            // interactable.
            Button<BackToTitleButton>().Pressed();
            Engine.Step();
            Assert.True(dialog.isShow);
            Assert.Equal("Return to the title screen? Today's progress will be lost.", Text(dialog, "msgText"));
            Assert.Equal(0f, Menu.alpha);
            Assert.False(Menu.interactable);
            // Choosing no needs two steps before the menu comes back. The game stays paused and no
            // scene is loaded.
            dialog.Close(false);
            Engine.Step(2);
            Assert.Equal(1f, Menu.alpha);
            Assert.True(Menu.interactable);
            Assert.True(pause.isPause);
            Assert.NotEqual("Title", SceneManager.GetActiveScene().name);

            Button<BackToTitleButton>().Pressed();
            Engine.Step();
            // Choosing yes loads the title scene within the step bound given to RunUntil, and
            // timeScale is back at 1.
            dialog.Close(true);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Title", 600));
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }

        // Unstuck resumes and puts the player at the spawn point; the settings and difficulty
        // windows hold the pause and give the menu back when closed.
        [Fact]
        public void UnstuckSettingsAndDifficultyFromThePauseMenu()
        {
            Start();
            // The spawn point and the player are placed far apart, so the unstuck move shows in
            // the distance check below.
            main.Game.spawnPosTf.position = new Vector3(1f, 0f, -2f);
            main.Player.transform.position = new Vector3(5f, 0f, 5f);
            Engine.RunSeconds(1f);
            main.Tap("Pause");
            // Opening the settings hides the pause canvas. A Pause tap while they are open keeps
            // the pause, and SaveAndExit shows the canvas again.
            Button<OpenSettingButton>().Pressed();
            Assert.False(canvas.activeSelf);
            Assert.True(SettingManager.Instance.isShow);
            main.Tap("Pause");
            Assert.True(pause.isPause);
            SettingManager.Instance.SaveAndExit();
            Assert.True(canvas.activeSelf);

            // The difficulty window makes the menu non-interactable. Pause keeps the pause, while
            // Cancel closes the window and gives the menu back.
            Button<OpenDifficultyButton>().OnPressed();
            Assert.True(DifficultySelectUi.Instance.isShow);
            Assert.False(Menu.interactable);
            main.Tap("Pause");
            Assert.True(pause.isPause);
            main.Tap("Cancel");
            Assert.False(DifficultySelectUi.Instance.isShow);
            Assert.True(Menu.interactable);

            // Unstuck needs two steps. It ends the pause, puts the player within 0.01 of the spawn
            // point and frees control.
            Button<UnstackButton>().OnUnstackButtonPressed();
            Engine.Step(2);
            Assert.False(pause.isPause);
            Assert.True((new Vector3(1f, 0f, -2f) - main.Player.transform.position).magnitude < 0.01f);
            Assert.False(GeneralGameManager.isLockControl);
            Assert.Empty(Engine.Exceptions);
        }

        // The first day's groups advance on the events the scripts raise: the door opened through
        // PlayerInteract, the supplies bought (another supply does not count) and the kitchen,
        // packing and shutter ids; the panel follows each group and closes at the end.
        [Fact]
        public void FirstDayAdvancesOnTheGameEventsAndEnds()
        {
            GameObject door = null;
            Start(extra: () =>
            {
                door = GameMain.Item("Door", new Vector3(0f, 0f, 1f), typeof(ItemStatus), typeof(DoorInteractable));
                // The door raises the task id open_door when used, which finishes the first
                // group's only task.
                Engine.SetField(door.GetComponent<DoorInteractable>(), "sendTaskId", "open_door");
            });
            // Worked numbers: the panel is 222 high with one row and 286 with three, so each extra
            // row adds 32.
            Assert.Equal(222f, Engine.GetField<RectTransform>(ui, "panelRect").sizeDelta.y);
            Use(door);
            Assert.Equal(1, Done());
            Engine.RunSeconds(0.6f);
            Assert.Equal("Buy supplies", Text(ui, "groupNameText"));
            Assert.Equal(3, Rows().Length);
            Assert.Equal(286f, Engine.GetField<RectTransform>(ui, "panelRect").sizeDelta.y);
            // Water is not one of the group's supplies, so no row turns gray. Rice, nori and
            // opening the market page finish all three.
            GameEventCenter.TriggerPurchasedStoreItem(Resources.Load<StoreItemData>("StoreItems/Water"));
            Assert.Equal(0, Done());
            GameEventCenter.TriggerPurchasedStoreItem(Resources.Load<StoreItemData>("StoreItems/Rice"));
            GameEventCenter.TriggerPurchasedStoreItem(Resources.Load<StoreItemData>("StoreItems/Nori"));
            GameEventCenter.TriggerInteracted("show_market_page");
            Assert.Equal(3, Done());

            var tips = Engine.GetField<GameObject>(ui, "tipsRoot");
            foreach (var ids in new[]
            {
                new[] { "grab_kama", "add_rice_to_pot", "add_water_to_pot", "start_rice_cook" },
                new[] { "open_rice_cooker", "rice_into_mold", "remove_from_mold", "wrap_nori" },
                new[] { "onigiri_into_pack", "open_shutter" },
                new[] { "onigiri_into_bag" },
            })
            {
                // The next group appears 0.6 seconds after the last one finished, and each group's
                // row count is checked before its ids are raised.
                Engine.RunSeconds(0.6f);
                Assert.Equal(ids.Length, Rows().Length);
                // The tips shown with the first groups are gone by the time the rice ball group
                // appears.
                if (ids[0] == "open_rice_cooker")
                {
                    Assert.Equal("Make a rice ball", Text(ui, "groupNameText"));
                    Assert.False(tips.activeSelf);
                }
                foreach (var id in ids) GameEventCenter.TriggerInteracted(id);
                Assert.Equal(ids.Length, Done());
            }
            // After the last group finishes, the panel closes.
            Engine.RunSeconds(0.6f);
            Assert.False(Panel.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        // A grab task names a prefab: grabbing a copy of it completes the task, another item does
        // not.
        [Fact]
        public void GrabTaskCompletesOnACopyOfItsPrefab()
        {
            Start();
            // The Bowl prefab is registered before the task loads it from Resources.
            Engine.Prefab("Prefabs/Tools/Bowl", r => r.AddComponent<GrabbableItem>());
            var task = ScriptableObject.CreateInstance<TutorialTask>();
            task.conditionType = TutorialTaskCondition.GrabItem;
            task.requiredGrabbableItem = Resources.Load<GrabbableItem>("Prefabs/Tools/Bowl");
            var group = ScriptableObject.CreateInstance<TutorialTaskGroup>();
            group.tasks = new List<TutorialTask> { task };
            var sequence = ScriptableObject.CreateInstance<TutorialSequence>();
            sequence.taskGroups = new List<TutorialTaskGroup> { group };
            // A sequence built in code, with one group holding only the grab task, so finishing
            // that task ends the tutorial.
            tutorial.StartTutorial(sequence);

            var cup = GameMain.Item("Cup", new Vector3(-0.4f, 0f, 1f), typeof(ItemStatus), typeof(GrabbableItem));
            // The bowl grabbed is a copy of a scene item named Bowl, not the loaded asset itself.
            // It completes the task, while grabbing the cup does not.
            var bowl = Object.Instantiate(GameMain.Item("Bowl", new Vector3(5f, 0f, 5f), typeof(ItemStatus), typeof(GrabbableItem)), new Vector3(0.4f, 0f, 1f), Quaternion.identity);
            Engine.Step();
            Use(cup);
            Assert.True(main.Grabber.IsItemGrabbed);
            Assert.Equal(0, Done());
            // The cup is destroyed to free the hand, so the bowl can be grabbed next.
            main.Grabber.DestroyGrabbedItem();
            Use(bowl);
            Assert.Equal(1, Done());
            Engine.RunSeconds(0.6f);
            Assert.False(Panel.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        // Holding SkipTutorial fills the gauge; letting go early cancels, a full second skips.
        [Fact]
        public void HoldingSkipSkipsAndLettingGoEarlyCancels()
        {
            Start();
            var skip = main.Action("SkipTutorial");
            // With holdTime 1, half a second of holding fills the gauge to about a half. Releasing
            // sets it back to 0, and the panel stays.
            skip.holdTime = 1f;
            var gauge = Engine.GetField<Image>(ui, "skipGauge");
            skip.Press();
            Engine.RunSeconds(0.5f);
            Assert.InRange(gauge.fillAmount, 0.4f, 0.6f);
            skip.Release();
            Engine.Step();
            Assert.Equal(0f, gauge.fillAmount);
            Assert.True(Panel.activeSelf);

            // A hold of 1.1 seconds skips the tutorial. The door task raised afterwards does not
            // bring the panel back.
            main.Hold("SkipTutorial", 1.1f);
            Assert.False(Panel.activeSelf);
            GameEventCenter.TriggerInteracted("open_door");
            Engine.RunSeconds(1f);
            Assert.False(Panel.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        // On day 0 the clock running out (jumped there from the debug panel) starts the end-of-day
        // group; closing the shutter and riding the bicycle finish it.
        [Fact]
        public void EndOfDayGroupShowsAtClosingOnDayZero()
        {
            Start();
            // The clock must be running for the debug jump to matter. The jump sets the game time
            // past 1240, and twelve seconds later the day has stopped.
            DayTimeManager.Instance.SetTimeActive(true);
            ShiftKey(Keyboard.current.f1Key);
            GUILayout.Press("Set Time to Day End");
            Engine.Step();
            Assert.True(DayTimeManager.Instance.currentGameTime > 1240f);
            Engine.RunSeconds(12f);
            Assert.False(DayTimeManager.Instance.isDayTimeActive);
            Assert.Equal("End the day", Text(ui, "groupNameText"));
            Assert.Equal(new[] { "Close the shutter", "Hold on the bicycle to go home" }, Rows());
            bool done = false;
            // Subscribed before the final events. Closing the shutter alone does not finish the
            // tutorial; riding the bicycle does.
            TutorialManager.Instance.OnTutorialFinished += () => done = true;
            GameEventCenter.TriggerInteracted("close_shutter");
            Engine.RunSeconds(3f);
            Assert.False(done);
            GameEventCenter.TriggerInteracted("ride_bike");
            Engine.RunSeconds(3f);
            Assert.True(done);
            Assert.Empty(Engine.Exceptions);
        }

        // A save past day 0 turns the tutorial off, also at closing.
        [Fact]
        public void LaterDaysRunWithoutTheTutorial()
        {
            // With the save's day at 1, the tutorial object is off from the start.
            Start(days: 1);
            Assert.False(tutorial.gameObject.activeSelf);
            DayTimeManager.Instance.SetTimeActive(true);
            // The clock runs from the value set for two seconds, and neither the tutorial nor its
            // panel comes on.
            DayTimeManager.Instance.SetScaledTime(479f);
            Engine.RunSeconds(2f);
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.False(Panel.activeInHierarchy);
        }

        // F1 needs Left Shift; F2 and F3 set the speed; the buttons add exp (the shop level
        // follows), clear it, and add rating to the day and the save.
        [Fact]
        public void DebugKeysAndButtons()
        {
            Start();
            // F1 without Left Shift opens nothing, since no debug labels are drawn. With Shift it
            // shows the panel, whose labels include isDataLoaded:True.
            ShiftKey(Keyboard.current.f1Key, shift: false);
            Assert.Empty(GUILayout.LastLabels);
            ShiftKey(Keyboard.current.f1Key);
            Assert.Contains("isDataLoaded:True", GUILayout.LastLabels);
            // Shift+F2 sets timeScale to 3, and Shift+F3 sets it back to 1.
            ShiftKey(Keyboard.current.f2Key);
            Assert.Equal(3f, Time.timeScale);
            ShiftKey(Keyboard.current.f3Key);
            Assert.Equal(1f, Time.timeScale);

            var level = Engine.GetField<TextMeshProUGUI>(StatusUi.Instance, "shopLvText");
            Assert.Equal("Lv.1", level.text);
            // Adding 120 exp raises the shop from level 1 to 2. Exp0 sets exp to 0 and the level
            // back to 1.
            GUILayout.Press("Exp+120");
            Engine.Step();
            Assert.Equal("Lv.2", level.text);
            GUILayout.Press("Exp0");
            Engine.Step();
            Assert.Equal("Lv.1", level.text);
            Assert.Equal(0, (int)SaveDataBridge.CurrentExp);
            // Rate+0.5 adds 0.5 to both the save's rating, giving 2.5, and the day's rating
            // change. Shift+F1 again closes the panel.
            GUILayout.Press("Rate+0.5");
            Engine.Step();
            Assert.Equal(2.5f, (float)SaveDataBridge.CurrentRating);
            Assert.Equal(0.5f, (float)main.Game.ratingChangeInDay);
            ShiftKey(Keyboard.current.f1Key);
            Assert.Empty(GUILayout.LastLabels);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
