/*
 * Simulated runs exercise the save layer. GameRun.Start on a data directory begins a run,
 * EngineHost.Quit ends it, and starting again on the same directory shows what was persisted. The
 * tests cover global keys, the session state and its version check, and round-trips of varied
 * value types through files chosen by extension. They also cover a value mutated in place after a
 * load, and SaveKey behaviour before any run exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Luminosity;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests that share the "Engine" collection one at a time, which these need because the
/// engine host and save system are static.
/// </summary>
[Collection("Engine")]
public class SaveTests
{
    [Fact]
    public void GlobalAndSessionValuesComeBackInTheNextRun()
    {
        // A fresh directory means the second Start reads only what this test wrote.
        string dir = GameRun.NewDataDir();
        GameRun.Start(dir);
        SaveKeyCollection.GlobalKeys.musicVolume.Value = 0.25f;
        SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, 3);
        EngineHost.Quit();

        // The assertions that follow pass only if both the global key and the session value
        // reached the directory before or during Quit.
        GameRun.Start(dir);
        Assert.Equal(0.25f, SaveKeyCollection.GlobalKeys.musicVolume.Value);
        Assert.Equal(3, SaveSystem.Session.Get(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0));
        // The session also carries the running game version, read with Version.Zero as the
        // fallback.
        Assert.Equal(ProjectSettings.GameVersion, SaveSystem.Session.Get(SaveKeyCollection.GAME_VERSION, Version.Zero));
    }

    [Fact]
    public void SessionOfAnotherVersionIsClearedWithAWarning()
    {
        string dir = GameRun.NewDataDir();
        GameRun.Start(dir);
        SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, 3);
        // Overwriting the stored version makes the next start see a session from another version.
        SaveSystem.Session.Set(SaveKeyCollection.GAME_VERSION, new Version(0, 9, 0));
        EngineHost.Quit();

        GameRun.Start(dir);
        // The -1 fallback would show an absent key, so expecting 0 means the cleared session still
        // reads the progress key as zero.
        Assert.Equal(0, SaveSystem.Session.Get(SaveKeyCollection.GAME_LEVEL_PROGRESS, -1));
        Assert.Contains(EngineHost.Log, line => line.Contains("Save file version did not match"));
    }

    /// <summary>
    /// The extension picks the file format, so each case round-trips the same values through a
    /// different format.
    /// </summary>
    [Theory]
    [InlineData("state.json")]
    [InlineData("state.dat")]
    public void StoredValuesSurviveAFile(string fileName)
    {
        GameRun.Start();
        string path = Path.Combine(GameRun.NewDataDir(), fileName);
        var state = new SaveState();
        state.Set("Vector", new Vector2(1.5f, -2f));
        // Infinity must survive the format as a float, and 0b1011 has three set bits, which
        // CountUnlockedStars is expected to report as 3.
        state.Set("Stats", new[] { new LevelStats(float.PositiveInfinity, 0), new LevelStats(12.5f, 0b1011) });
        state.Set("Set", new HashSet<string> { "a", "b" });
        state.Set("Version", new Version(1, 2, 3));
        SaveSystem.Save(path, state);

        SaveState loaded;
        SaveSystem.Load(path, out loaded);
        Assert.Equal(new Vector2(1.5f, -2f), loaded.Get("Vector", Vector2.zero));
        LevelStats[] stats = loaded.Get<LevelStats[]>("Stats", null);
        Assert.Equal(float.PositiveInfinity, stats[0].FastestTime);
        Assert.Equal(12.5f, stats[1].FastestTime);
        Assert.Equal(3, LevelStats.CountUnlockedStars(stats[1]));
        Assert.True(loaded.Get<HashSet<string>>("Set", null).SetEquals(new[] { "a", "b" }));
        // Comparing with == checks Version's equality operator rather than Equals.
        Assert.True(loaded.Get("Version", Version.Zero) == new Version(1, 2, 3));
    }

    [Fact]
    public void AValueChangedInPlaceAfterALoadIsSaved()
    {
        GameRun.Start();
        string path = Path.Combine(GameRun.NewDataDir(), "session.json");
        var state = new SaveState();
        state.Set("Game.LevelStats", new[] { new LevelStats(float.PositiveInfinity, 0) });
        SaveSystem.Save(path, state);
        SaveSystem.Load(path, out state);

        // The change goes through the array returned by Get, with no Set, so the test passes only
        // if the next Save writes that same array.
        state.Get<LevelStats[]>("Game.LevelStats", null)[0].FastestTime = 42f;
        SaveSystem.Save(path, state);
        SaveSystem.Load(path, out state);
        Assert.Equal(42f, state.Get<LevelStats[]>("Game.LevelStats", null)[0].FastestTime);
    }

    [Fact]
    public void AnUnknownExtensionLogsAnErrorAndWritesNothing()
    {
        GameRun.Start();
        string dir = GameRun.NewDataDir();
        SaveSystem.Save(Path.Combine(dir, "state.txt"), new SaveState());
        // Nothing may be written, so the directory stays empty.
        Assert.Empty(Directory.GetFiles(dir));
        Assert.Contains(EngineHost.Log, line => line.StartsWith("[Error]") && line.Contains("Save format not supported"));
    }

    [Fact]
    public void SaveKeyRaisesChangedAndDropsWritesWithoutASaveSystem()
    {
        // After Reset no run has started, so the write of 5 is expected to be dropped: the value
        // stays at its default of 7 and Changed never fires.
        EngineHost.Reset();
        var key = new SaveKey<int>("Test.Key", 7, false);
        int changed = 0;
        key.Changed += value => changed = value;
        key.Value = 5;
        Assert.Equal(7, key.Value);
        Assert.Equal(0, changed);

        // Once a run exists, the same write takes effect and Changed receives the new value.
        GameRun.Start();
        key.Value = 5;
        Assert.Equal(5, key.Value);
        Assert.Equal(5, changed);
    }
}
