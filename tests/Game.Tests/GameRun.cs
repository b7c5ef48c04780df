using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>
/// Starts the game as the example does, in a fresh engine whose save folder is the given one.
/// </summary>
public static class GameRun
{
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static void Start(string dataDir = null)
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewDataDir());
        Scenes.Register();
        EngineHost.LoadFirstScene(Scenes.MainMenu);
        EngineHost.Step();
    }
}
