// The start: registers the title scene, loads it and runs the player loop, printing the log, until
// the game calls Application.Quit.
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Engine.Echo = true;
        TitleScene.Register();
        Console.WriteLine("Loading scene Title");
        Engine.LoadScene(TitleScene.Name);
        // Ten simulated minutes at most; the title screen itself never ends.
        bool saveReady = false;
        for (int i = 0; i < (int)(600f / Engine.FrameTime) && !Engine.QuitRequested; i++)
        {
            Engine.Step();
            if (!saveReady && SaveDataBridge.isInitialized)
            {
                saveReady = true;
                Console.WriteLine($"SaveDataBridge initialised at {Time.time:0.00} s for player {PlatformManager.instance.playerName}");
            }
        }
        Console.WriteLine(Engine.QuitRequested
            ? $"The game quit after {Time.time:0.00} s of simulated time."
            : "The title screen is still open after ten simulated minutes.");
        return 0;
    }
}
