/*
 * Checks the main menu's audio through the static AudioManager. Music is started by name, faded in
 * and out, and looped or ended according to its track. Sound effects are drawn from a pool of
 * SoundEffect objects and steered through handles. Each test starts a fresh game with
 * GameRun.Start and advances simulated time with EngineHost, so every assertion is timed against
 * the fade, loop-delay and clip lengths listed on the class. The "Engine" collection makes xUnit
 * run these tests one after another rather than in parallel.
 */
using System.Linq;
using AudioMaster;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The main menu's AudioManager as the example builds it: MusicPlayer (fade 1s, loop delay 2s),
/// tracks MainMenu (8s, seamless loop, volume 0.8), World1 (6s, loop), Credits (5s); sounds
/// Click (0.25s, menu scene) and Chime (2s, volume 0.5, persistent).
/// </summary>
[Collection("Engine")]
public class AudioTests
{
    /// <summary>
    /// Looked up on every use, so it always reflects the clip and volume the music player holds at
    /// that moment.
    /// </summary>
    private static AudioSource Music => AudioManager.MusicPlayer.GetComponent<AudioSource>();

    private static SoundEffect[] Playing()
    {
        // FindObjectsOfType skips inactive objects, and the IsPlaying filter drops stopped ones.
        // Pooled effects that are idle therefore never count, and Assert.Single(Playing()) means
        // exactly one effect is sounding.
        return Object.FindObjectsOfType<SoundEffect>().Where(e => e.IsPlaying).ToArray();
    }

    [Fact]
    public void MenuThemePlaysByNameAndFadesIn()
    {
        GameRun.Start();
        Assert.Equal("MainMenu", Music.clip.name);
        // Right after start the fade-in has only begun, so the volume is still far below the
        // track's 0.8.
        Assert.True(Music.volume < 0.5f);
        // 1.1 s is past the 1 s fade, so the volume has settled at the track volume, 0.8.
        EngineHost.RunFor(1.1f);
        Assert.Equal(0.8f, Music.volume, 3);
    }

    [Fact]
    public void NextTrackStartsWhenTheOldHasFadedOut()
    {
        GameRun.Start();
        EngineHost.RunFor(1.1f);
        // Switching fades the old track out over the 1 s fade first. Half a second in, MainMenu is
        // still the clip and its volume is about half of 0.8, hence the 0.3 to 0.5 range.
        AudioManager.PlayMusic("World1");
        EngineHost.RunFor(0.5f);
        Assert.Equal("MainMenu", Music.clip.name);
        Assert.InRange(Music.volume, 0.3f, 0.5f);
        // At 1.1 s after the switch the fade-out is over and World1 has replaced MainMenu.
        EngineHost.RunFor(0.6f);
        Assert.Equal("World1", Music.clip.name);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void SeamlessTrackLoopsOthersWaitTheLoopDelayOrEnd()
    {
        GameRun.Start();
        // 9 s is past the 8 s MainMenu clip, and a seamless loop restarts it with no gap.
        EngineHost.RunFor(9f);
        Assert.True(Music.isPlaying);
        AudioManager.PlayMusic("World1");
        // World1 starts about 1 s after the call and ends at about 7 s. The 2 s loop delay keeps
        // it silent until about 9 s, so it is quiet at 7.5 s and playing again at 9.5 s.
        EngineHost.RunFor(7.5f);
        Assert.False(Music.isPlaying);
        EngineHost.RunFor(2f);
        Assert.Equal("World1", Music.clip.name);
        Assert.True(Music.isPlaying);

        AudioManager.PlayMusic("Credits");
        // Credits does not loop: after the 1 s fade and its 5 s clip it stops, and 9 s is also
        // past any loop delay.
        EngineHost.RunFor(9f);
        Assert.False(Music.isPlaying);
    }

    [Fact]
    public void WorldThemePlaysWhenTheLevelHasLoaded()
    {
        GameRun.Start();
        SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, 1);
        SceneNavigator.LoadLevel(0);
        // Two seconds cover the level load and the 1 s music fade, after which the level's theme,
        // World1, is the clip.
        EngineHost.RunFor(2f);
        Assert.Equal("World1", Music.clip.name);
        Assert.Contains(EngineHost.Log, line => line.Contains("Playing world 1 music theme!"));
    }

    [Fact]
    public void MenuButtonPlaysTheClickSound()
    {
        GameRun.Start();
        // Run returns true when the command found and clicked the button. The click must start
        // exactly one effect, the Click sound.
        Assert.True(MenuCommands.Run(new[] { "click", "OptionsButton" }));
        Assert.Equal("Click", Assert.Single(Playing()).AudioTrack.name);
    }

    [Fact]
    public void SoundReturnsToThePoolWhenItsClipEnds()
    {
        GameRun.Start();
        SoundEffectHandle handle = AudioManager.PlaySound("Click");
        SoundEffect effect = Assert.Single(Playing());
        // Click lasts 0.25 s, so by 0.4 s its clip has ended. The handle is then invalid and the
        // effect's object is deactivated, which puts it back in the pool.
        EngineHost.RunFor(0.4f);
        Assert.False(handle.IsValid);
        Assert.False(effect.gameObject.activeSelf);
        AudioManager.PlaySound("Click");
        // The next Click reuses that same pooled object instead of creating another.
        Assert.Same(effect, Assert.Single(Playing()));
    }

    [Fact]
    public void SoundPlaysAtAPointOrFollowsATransform()
    {
        GameRun.Start();
        AudioManager.PlaySoundAtPosition("Chime", new Vector3(3f, 4f, 0f));
        // The second Chime comes from a PlaySoundEffect3DAction whose serialized fields are set
        // through EngineHost, so that it plays on start and follows its own transform.
        var bell = new GameObject("Bell").AddComponent<PlaySoundEffect3DAction>();
        EngineHost.SetField(bell, "soundEffectTrackName", "Chime");
        EngineHost.SetField(bell, "playOnStart", true);
        EngineHost.SetField(bell, "followTransform", true);
        // The first Step runs the component's start and begins the sound. After the bell moves,
        // the second Step lets the following effect take the bell's new position.
        EngineHost.Step();
        bell.transform.position = new Vector3(-2f, 1f, 0f);
        EngineHost.Step();
        Vector3[] positions = Playing().Select(e => e.transform.position).ToArray();
        Assert.Contains(new Vector3(3f, 4f, 0f), positions);
        Assert.Contains(new Vector3(-2f, 1f, 0f), positions);
    }

    [Fact]
    public void ReusedFollowingEffectStaysAtItsNewPoint()
    {
        GameRun.Start();
        Transform target = new GameObject("Target").transform;
        // A following effect is stopped at once and returns to the pool. The next
        // PlaySoundAtPosition reuses it, and after a Step it must still sit at the new point
        // rather than track target.
        AudioManager.PlaySoundAtTransform("Chime", target, true).Stop();
        AudioManager.PlaySoundAtPosition("Chime", new Vector3(3f, 4f, 0f));
        EngineHost.Step();
        Assert.Equal(new Vector3(3f, 4f, 0f), Assert.Single(Playing()).transform.position);
    }

    [Fact]
    public void HandlePausesResumesAndFadesOut()
    {
        GameRun.Start();
        SoundEffectHandle handle = AudioManager.PlaySound("Chime");
        handle.Pause();
        // Chime lasts 2 s, so still being paused after 3 s shows that pausing also holds the
        // clip's playback time.
        EngineHost.RunFor(3f);
        Assert.True(handle.IsPaused);
        handle.Resume();
        // With a 0.5 s fade-out the handle is still playing at 0.3 s, and it is released, with
        // nothing sounding, by 0.6 s.
        handle.FadeOut(0.5f);
        EngineHost.RunFor(0.3f);
        Assert.True(handle.IsPlaying);
        EngineHost.RunFor(0.3f);
        Assert.False(handle.IsValid);
        Assert.Empty(Playing());
    }

    [Fact]
    public void StoppedHandleDoesNotReachTheReusedEffect()
    {
        GameRun.Start();
        SoundEffectHandle first = AudioManager.PlaySound("Chime");
        // The second PlaySound reuses the effect the first handle stopped. Stopping the first
        // handle again must leave the second's sound playing, so a handle only reaches the use of
        // the effect it was made for.
        first.Stop();
        SoundEffectHandle second = AudioManager.PlaySound("Chime");
        first.Stop();
        Assert.True(second.IsPlaying);
    }

    [Fact]
    public void FadeOutRunsWhileTheGameIsPaused()
    {
        GameRun.Start();
        SoundEffectHandle handle = AudioManager.PlaySound("Chime");
        // With timeScale 0 scaled time stands still; the fade must still end within 0.6 s, so it
        // cannot depend on scaled time.
        Time.timeScale = 0f;
        handle.FadeOut(0.5f);
        EngineHost.RunFor(0.6f);
        Assert.False(handle.IsValid);
    }

    [Fact]
    public void VolumeOptionsAndMuteReachWhatIsPlaying()
    {
        GameRun.Start();
        EngineHost.RunFor(1.1f);
        AudioManager.PlaySound("Chime");
        // Option volumes multiply the track volumes: music 0.8 × 0.5 = 0.4, and Chime 0.5 × 0.2 =
        // 0.1, on sounds already playing.
        SaveKeyCollection.GlobalKeys.musicVolume.Value = 0.5f;
        SaveKeyCollection.GlobalKeys.sfxVolume.Value = 0.2f;
        Assert.Equal(0.4f, Music.volume, 3);
        Assert.Equal(0.1f, Playing()[0].Volume, 3);
        AudioManager.SoundEffectPlayer.Mute = true;
        Assert.Equal(0f, Playing()[0].Volume);
    }

    [Fact]
    public void SavedMusicVolumeIsUsedInTheNextRun()
    {
        // Both runs share one data directory, so the volume saved in the first run survives
        // EngineHost.Quit and is loaded by the second.
        string dir = GameRun.NewDataDir();
        GameRun.Start(dir);
        SaveKeyCollection.GlobalKeys.musicVolume.Value = 0.5f;
        EngineHost.Quit();
        GameRun.Start(dir);
        EngineHost.RunFor(1.1f);
        // The saved 0.5 applies to the fresh fade-in: 0.8 × 0.5 = 0.4.
        Assert.Equal(0.4f, Music.volume, 3);
    }

    [Fact]
    public void UnknownNamesPlayNothing()
    {
        GameRun.Start();
        // An unknown sound name returns no handle, and an unknown music name leaves MainMenu
        // playing.
        Assert.Null(AudioManager.PlaySound("Nope"));
        AudioManager.PlayMusic("Nope");
        EngineHost.RunFor(1.1f);
        Assert.Empty(Playing());
        Assert.Equal("MainMenu", Music.clip.name);
    }

    [Fact]
    public void SceneTracksComeAndGoWithTheirScene()
    {
        GameRun.Start();
        // The registered scene has no content. Leaving the menu drops its scene-bound Click, while
        // the persistent Chime remains. Coming back must re-add Click without logging that a track
        // "already exists".
        EngineHost.RegisterScene("Empty", () => { });
        SceneManager.LoadScene("Empty");
        EngineHost.Step();
        Assert.Null(AudioManager.PlaySound("Click"));
        Assert.NotNull(AudioManager.PlaySound("Chime"));
        SceneManager.LoadScene(Scenes.MainMenu);
        EngineHost.Step();
        Assert.NotNull(AudioManager.PlaySound("Click"));
        Assert.DoesNotContain(EngineHost.Log, line => line.Contains("already exists"));
    }
}
