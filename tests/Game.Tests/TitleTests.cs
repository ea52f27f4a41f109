// The title screen and the save slots, behind the ownership check.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class TitleTests : GameTest
    {
        /// <summary>
        /// Finds the difficulty button, active or not, whose difficulty field matches; Single
        /// throws unless exactly one does.
        /// </summary>
        private static DifficultySelectButton Button(GameDifficulty d) =>
            UnityEngine.Object.FindObjectsByType<DifficultySelectButton>(FindObjectsInactive.Include, FindObjectsSortMode.None)
                .Single(b => Engine.GetField<GameDifficulty>(b, "difficulty") == d);

        private static bool SaveUiInteractable() =>
            Engine.GetField<GameObject>(SaveDataUi.Instance, "canvasRoot").GetComponent<CanvasGroup>().interactable;

        /// <summary>
        /// One save file per slot, named after the product and slot number, e.g. slot 3 is
        /// "&lt;productName&gt;_3_Save.bin" in DataPath.
        /// </summary>
        private string SlotFile(int slot) => Path.Combine(DataPath, $"{Application.productName}_{slot}_Save.bin");

        // A game saved in the slot, as a day's end writes it.
        private static void Save(int slot, GameDifficulty d, int cash, int days)
        {
            ResourceManager.Instance.SetDifficulty(d);
            SaveDataBridge.CreateNewData(slot);
            SaveDataBridge.CurrentCash = cash;
            SaveDataBridge.CurrentDays = days;
            SaveDataBridge.SaveGame();
        }

        /// <summary>
        /// True once GameMain is the active scene, within RunUntil's limit of 300.
        /// </summary>
        private static bool InGameMain() => Engine.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain", 300);

        [Fact]
        public void NewGameInAnEmptySlotStartsGameMainWithTheChosenDifficulty()
        {
            StartTitle();
            TitleMenu.Instance.GameStart();
            var slots = Slots();
            Assert.Equal(6, slots.Length);
            for (int i = 0; i < slots.Length; i++)
            {
                // Slots are numbered from 1 on screen: index 0 reads "1.".
                Assert.Equal($"{i + 1}.", Text(slots[i], "slotNumText"));
                Assert.Equal("No data", Text(slots[i], "saveDateText"));
            }

            slots[2].OnSelectData();
            var ui = DifficultySelectUi.Instance;
            Assert.True(ui.isShow);
            Assert.Equal("Hard", Text(Button(GameDifficulty.Hard), "difficultyNameText"));
            // Before a difficulty is pressed the screen shows 100,000 starting cash; Hard shows
            // 60,000.
            Assert.Equal($"Starting cash: ￥{100000:N0}", Text(ui, "initCashText"));
            Button(GameDifficulty.Hard).OnPressed();
            Assert.Equal("Little starting cash, impatient customers and harsh ratings.", Text(ui, "difficultyDescText"));
            Assert.Equal($"Starting cash: ￥{60000:N0}", Text(ui, "initCashText"));

            ui.Close(false);
            Engine.Step();
            // One step after closing, the loader shows its text while the title is still the
            // active scene.
            Assert.Equal("Loading...", Text(SceneLoader.Instance, "loadingStateText"));
            Assert.Equal(TitleScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(InGameMain());
            Assert.Equal(60000, (int)SaveDataBridge.CurrentCash);
            Assert.Equal((int)GameDifficulty.Hard, (int)SaveDataBridge.CurrentDifficulty);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SavedSlotShowsItsHeaderAndLoadsThatSave()
        {
            StartTitle();
            Save(1, GameDifficulty.Easy, 4321, 6);
            // Makes a different active save, Normal in slot 5, so loading slot 1 must bring back
            // Easy, 4321 cash and 6 days from its file.
            ResourceManager.Instance.SetDifficulty(GameDifficulty.Normal);
            SaveDataBridge.CreateNewData(5);

            TitleMenu.Instance.GameStart();
            var slot = Slots()[1];
            Assert.Equal("2.", Text(slot, "slotNumText"));
            Assert.StartsWith(DateTime.Now.Year.ToString(), Text(slot, "saveDateText"));
            Assert.Equal("Difficulty: Easy", Text(slot, "difficultyText"));
            // The header counts days from 1: 6 saved days read "Day 7".
            Assert.Equal("Day 7", Text(slot, "daysText"));
            Assert.True(Engine.GetField<GameObject>(slot, "deleteButton").activeSelf);

            slot.OnSelectData();
            Assert.True(InGameMain());
            Assert.Equal(4321, (int)SaveDataBridge.CurrentCash);
            Assert.Equal(6, (int)SaveDataBridge.CurrentDays);
            Assert.Equal((int)GameDifficulty.Easy, (int)SaveDataBridge.CurrentDifficulty);
        }

        [Fact]
        public void DeleteAsksFirstAndOnlyYesRemovesTheSave()
        {
            StartTitle();
            Save(3, GameDifficulty.Normal, 1000, 2);
            TitleMenu.Instance.GameStart();
            var slot = Slots()[3];
            var dialog = DialogManager.Instance.yesNoDialog;

            slot.OnDeleteData();
            Assert.True(dialog.isShow);
            // The message numbers slots from 1: index 3 is slot 4. While the dialog is open the
            // save screen takes no input.
            Assert.Equal("Delete the data in slot 4?", Text(dialog, "msgText"));
            Assert.False(SaveUiInteractable());
            // No keeps the file and header; two steps let the dialog close and input return.
            dialog.Close(false);
            Engine.Step(2);
            Assert.True(File.Exists(SlotFile(3)));
            Assert.Equal("Day 3", Text(slot, "daysText"));
            Assert.True(SaveUiInteractable());

            slot.OnDeleteData();
            dialog.Close(true);
            Engine.Step(2);
            Assert.False(File.Exists(SlotFile(3)));
            Assert.Equal("No data", Text(slot, "saveDateText"));
            // Yes removes the file and blanks the header: "No data", no days and no delete button.
            Assert.Equal("", Text(slot, "daysText"));
            Assert.False(Engine.GetField<GameObject>(slot, "deleteButton").activeSelf);
            Assert.True(SaveUiInteractable());
        }

        [Fact]
        public void CancelMakesNoSaveOnTheTitleAndRestoresTheEarlierDifficultyInGame()
        {
            StartTitle();
            TitleMenu.Instance.GameStart();
            Slots()[0].OnSelectData();
            Button(GameDifficulty.Hard).OnPressed();
            GameEventCenter.TriggerCancel();
            // Cancelling after choosing Hard closes the difficulty screen, makes no save and
            // leaves the title in place.
            Engine.Step(3);
            Assert.False(DifficultySelectUi.Instance.isShow);
            Assert.False(SaveDataBridge.IsActiveSaveDataValid);
            Assert.False(File.Exists(SlotFile(0)));
            Assert.True(SaveUiInteractable());
            Assert.Equal(TitleScene.Name, SceneManager.GetActiveScene().name);

            // In the game (no title menu) the difficulty the save was loaded with comes back.
            Engine.RegisterScene("GameMain", () =>
            {
                Kit.EventSystemObject();
                TitleScene.Difficulty();
            });
            Engine.LoadScene("GameMain");
            ResourceManager.Instance.SetDifficulty(GameDifficulty.Easy);
            new GameObject("DifficultyButton").AddComponent<OpenDifficultyButton>().OnPressed();
            var ui = DifficultySelectUi.Instance;
            Assert.Equal("Current difficulty: Easy", Text(ui, "currentDifficultyText"));
            Button(GameDifficulty.Hard).OnPressed();
            Assert.Equal("Current difficulty: Hard", Text(ui, "currentDifficultyText"));
            GameEventCenter.TriggerCancel();
            // Cancel puts back Easy, the difficulty set before the screen was opened, not the Hard
            // shown a moment earlier.
            Assert.Equal((int)GameDifficulty.Easy, ResourceManager.Instance.GetCurrentDifficultyIndex());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CreditsIgnoreAnEarlyCloseAndQuitEndsTheProgram()
        {
            StartTitle();
            var menu = TitleMenu.Instance;
            var title = Engine.GetField<GameObject>(menu, "titleCanvasRoot");
            var credits = Engine.GetField<GameObject>(menu, "creditsCanvasRoot");

            menu.OpenCredits();
            Assert.True(credits.activeSelf);
            Assert.False(title.activeSelf);
            Engine.RunSeconds(0.1f);
            // At 0.1 seconds the close is ignored; at 0.25 seconds it works.
            menu.CloseCredits();
            Assert.True(credits.activeSelf);
            Engine.RunSeconds(0.15f);
            menu.CloseCredits();
            Assert.False(credits.activeSelf);
            Assert.True(title.activeSelf);

            menu.Quit();
            Engine.Step();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void SlotWrittenUnderAnotherPlayerReadsBlankAndLeavesTheActiveSave()
        {
            // Slot 0 is saved under one player ID; the ID then changes and save data is read
            // again.
            StartTitle("76561190000000001");
            Save(0, GameDifficulty.Normal, 5000, 4);

            PlatformManager.instance.playerID = "76561190000000002";
            SaveDataBridge.Initialize();
            ResourceManager.Instance.SetDifficulty(GameDifficulty.Hard);
            // An active save in slot 1 whose days and Hard difficulty must survive the failed load
            // below.
            SaveDataBridge.CreateNewData(1);
            SaveDataBridge.CurrentDays = 2;

            TitleMenu.Instance.GameStart();
            // The slot written under the other ID reads blank and offers no delete.
            Assert.Equal("No data", Text(Slots()[0], "saveDateText"));
            Assert.False(Engine.GetField<GameObject>(Slots()[0], "deleteButton").activeSelf);

            // Loading it fails and leaves the active save as it was; saving then writes slot 1.
            Assert.False(SaveDataBridge.LoadGame(0));
            Assert.Equal(2, (int)SaveDataBridge.CurrentDays);
            Assert.Equal((int)GameDifficulty.Hard, ResourceManager.Instance.GetCurrentDifficultyIndex());
            SaveDataBridge.SaveGame();
            Assert.True(File.Exists(SlotFile(1)));
        }
    }
}
