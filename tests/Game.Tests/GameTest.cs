// Each test starts a fresh session: the engine stand-in reset, its own data folder, and the game's
// static state as at a new play. The engine is one per process, so tests run one at a time. The
// title's tests start its scene here, and the lookups all tests share stand here.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        public const string PlayerId = "76561190000000001";

        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest() => ResetSession();

        // A new start of the program on the same data folder.
        protected void ResetSession()
        {
            Engine.Reset();
            Application.persistentDataPath = DataPath;
            // Texts and numbers as on an English system, whatever this machine's language.
            Application.systemLanguage = SystemLanguage.English;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            GeneralGameManager.isLockControl = false;
            GeneralGameManager.isEventRunning = false;
            GeneralGameManager.isTitleMenuEnableDelayed = false;
            GeneralGameManager.currentFov = -1;
            SceneLoader.isAllowNextScene = false;
            MousePointerManager.isLock = false;
            MousePointerManager.isKeepUnlock = false;
            PlatformManager.instance = null;
        }

        // The objects of a type in the scene, and the text of a component's TMP field.
        protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);

        protected static string Text(object owner, string field) => Engine.GetField<TMPro.TextMeshProUGUI>(owner, field).text;

        // A marker in the scene, as the spawn and drop points are.
        protected static Transform Point(string name, Vector3 position)
        {
            var t = new GameObject(name).transform;
            t.position = position;
            return t;
        }

        protected static SaveSlotUiItem[] Slots() => Engine.GetField<SaveSlotUiItem[]>(SaveDataUi.Instance, "saveSlotItems");

        // The title scene behind the ownership check, with the player's ID set and the save data
        // initialised, and a small GameMain to switch to.
        protected static void StartTitle(string playerId = PlayerId)
        {
            TitleScene.Register(steam: false);
            Engine.RegisterScene("GameMain", () => new GameObject("GameMainRoot"));
            Engine.LoadScene(TitleScene.Name);
            PlatformManager.instance.playerID = playerId;
            SaveDataBridge.Initialize();
            Engine.Step();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
