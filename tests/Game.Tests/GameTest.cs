// Each test starts a fresh session: the engine stand-in reset, its own data folder, and the game's
// static state as at a new play. The engine is one per process, so tests run one at a time.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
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
