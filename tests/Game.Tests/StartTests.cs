// The title scene, built as host/ builds it, ends at SteamPlatform's ownership check.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TitleSceneQuitsAtTheOwnershipCheckAfterSaveDataInitialises()
        {
            TitleScene.Register();
            Engine.LoadScene(TitleScene.Name);

            int initFrame = -1;
            // Stops when the program asks to quit, or after 10 seconds of game time if it never
            // does.
            while (!Engine.QuitRequested && Time.time < 10f)
            {
                Engine.Step();
                // Records the first frame on which save data reports itself initialised.
                if (initFrame < 0 && SaveDataBridge.isInitialized) initFrame = Time.frameCount;
            }

            Assert.True(Engine.QuitRequested);
            // Save data was initialised on some frame from 1 on, before the frame on which
            // quitting was requested.
            Assert.InRange(initFrame, 1, Time.frameCount - 1);
            Assert.False(string.IsNullOrEmpty(PlatformManager.instance.playerID));
            Assert.Contains(Engine.Log, l => l.Contains("Entitlement Check Failed"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
