/*
 * Builds the audio objects a scene needs and gives a text command interface and a one-line status
 * over them. BuildAudio creates the shared AudioManager tree only when none exists, so a scene
 * built a second time keeps the first manager and adds only its own menu playlist, sound group,
 * theme action and button click handlers. BuildAudioManager wires the manager's music and
 * sound-effect players by setting their serialized fields by name, and Music and Sound make tracks
 * whose clips are blank clips of a given length. AudioCommands.Run turns words into AudioManager
 * calls and keeps the handle of the last sound played, which the pause, resume, stop and fade
 * commands then act on.
 */
using System;
using System.Globalization;
using System.Text;
using AudioMaster;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The audio objects of the scenes: the persistent AudioManager with its MusicPlayer,
/// SoundEffectPlayer (and the pooled SoundEffect prefab), a game-wide playlist and sound group;
/// the main menu's own playlist, sound group, the PlayMusicAction that starts its theme and a
/// PlaySoundEffectAction on each menu button that clicks.
/// Clips are blank, of set lengths.
/// </summary>
public static partial class Scenes
{
    private static void BuildAudio()
    {
        // The game playlist and game sounds are built inside BuildAudioManager, so they are made
        // once together with the manager and never duplicated by later scenes.
        if (!AudioManager.Exists)
        {
            BuildAudioManager();
        }
        // The menu playlist and sound group are left at the scene root, not parented to the
        // manager as the game playlist and sounds are.
        var menuPlaylist = new GameObject("MenuPlaylist").AddComponent<DynamicPlaylist>();
        EngineHost.SetField(menuPlaylist, "m_musicTracks", new[] { Music("MainMenu", 8f, 0.8f, true, true) });
        var menuSounds = new GameObject("MenuSounds").AddComponent<DynamicSoundGroup>();
        EngineHost.SetField(menuSounds, "m_audioTracks", new[] { Sound("Click", 0.25f, 1f, 0f) });
        var menuMusic = new GameObject("MenuMusic").AddComponent<PlayMusicAction>();
        // Actions find tracks only by name, so this must equal the "MainMenu" track name in the
        // menu playlist above.
        EngineHost.SetField(menuMusic, "musicTrackName", "MainMenu");
        EngineHost.SetField(menuMusic, "playOnStart", true);
        // When no active object named MenuCanvas exists, no button gets a click sound and nothing
        // is reported, so the menus must already be built when this runs.
        GameObject menuCanvas = GameObject.Find("MenuCanvas");
        if (menuCanvas != null)
        {
            // Passing true includes inactive buttons, so buttons on screens that start hidden also
            // get the click.
            foreach (Button button in menuCanvas.GetComponentsInChildren<Button>(true))
            {
                var clickSound = button.gameObject.AddComponent<PlaySoundEffectAction>();
                EngineHost.SetField(clickSound, "soundEffectTrackName", "Click");
                // Each click then plays the "Click" track from the menu sound group, besides
                // whatever the button already does.
                button.onClick.AddListener(clickSound.PlaySoundEffect);
            }
        }
    }

    private static void BuildAudioManager()
    {
        var managerObject = new GameObject("AudioManager");
        var manager = managerObject.AddComponent<AudioManager>();

        var musicObject = new GameObject("MusicPlayer");
        musicObject.transform.SetParent(managerObject.transform);
        var musicSource = musicObject.AddComponent<AudioSource>();
        var musicPlayer = musicObject.AddComponent<MusicPlayer>();
        // The player gets the AudioSource added on its own object; Status relies on this when it
        // reads the music through GetComponent on the MusicPlayer.
        EngineHost.SetField(musicPlayer, "m_audioSource", musicSource);
        EngineHost.SetField(musicPlayer, "m_volume", 1f);
        EngineHost.SetField(musicPlayer, "m_fadeTime", 1f);
        EngineHost.SetField(musicPlayer, "m_loopDelay", 2f);
        EngineHost.SetField(musicPlayer, "m_ignoreTimescale", true);

        // The prefab's SoundEffect is handed the prefab's own AudioSource; a spatialBlend of 1
        // makes that source fully 3D, so sounds played at a position or on a transform are heard
        // relative to the listener.
        var prefab = EngineHost.NewPrefab("SoundEffect");
        var prefabSource = prefab.AddComponent<AudioSource>();
        prefabSource.spatialBlend = 1f;
        EngineHost.SetField(prefab.AddComponent<SoundEffect>(), "m_audioSource", prefabSource);

        var soundObject = new GameObject("SoundEffectPlayer");
        soundObject.transform.SetParent(managerObject.transform);
        var soundPlayer = soundObject.AddComponent<SoundEffectPlayer>();
        EngineHost.SetField(soundPlayer, "m_soundEffectPrefab", prefab);
        EngineHost.SetField(soundPlayer, "m_volume", 1f);
        EngineHost.SetField(soundPlayer, "m_ignoreTimescale", true);

        EngineHost.SetField(manager, "m_musicPlayer", musicPlayer);
        EngineHost.SetField(manager, "m_soundEffectPlayer", soundPlayer);
        managerObject.AddComponent<AudioMaster.DontDestroyOnLoad>();

        var gamePlaylist = new GameObject("GamePlaylist").AddComponent<DynamicPlaylist>();
        gamePlaylist.transform.SetParent(managerObject.transform);
        // World1 loops without a seamless loop; Credits plays once.
        EngineHost.SetField(gamePlaylist, "m_musicTracks", new[] { Music("World1", 6f, 1f, true, false), Music("Credits", 5f, 1f, false, false) });
        var gameSounds = new GameObject("GameSounds").AddComponent<DynamicSoundGroup>();
        gameSounds.transform.SetParent(managerObject.transform);
        // Both game sounds vary their pitch by 0.1, while the menu's Click uses 0, so every click
        // sounds the same.
        EngineHost.SetField(gameSounds, "m_audioTracks", new[] { Sound("Chime", 2f, 0.5f, 0.1f), Sound("PaintBallFlight", 1f, 0.6f, 0.1f) });
    }

    /// <summary>
    /// The player-setup scene's MusicSelector: plays the loaded world's theme when the level has loaded.
    /// </summary>
    private static void AddMusicSelector()
    {
        var selector = new GameObject("MusicSelector").AddComponent<MusicSelector>();
        // The single theme must name a track of the game playlist, here "World1".
        EngineHost.SetField(selector, "worldThemes", new[] { "World1" });
    }

    private static MusicTrack Music(string name, float length, float volume, bool loop, bool seamless)
    {
        return new MusicTrack { name = name, clip = EngineHost.NewAudioClip(name, length), volume = volume, loop = loop, seamlessLoop = seamless };
    }

    private static AudioTrack Sound(string name, float length, float volume, float pitchVariation)
    {
        return new AudioTrack { name = name, clip = EngineHost.NewAudioClip(name, length), volume = volume, pitchVariation = pitchVariation };
    }
}

/// <summary>
/// The start's audio commands, as game code calls the AudioManager:
/// music NAME; sfx NAME [at X Y | on OBJECT]; sfx pause|resume|stop|fade SECONDS (the last
/// sound's handle).
/// </summary>
public static class AudioCommands
{
    /// <summary>
    /// Holds only the most recent play result; it is null until a play succeeds and becomes null
    /// again when a play names no track, and the control commands then do nothing.
    /// </summary>
    private static SoundEffectHandle lastSound;

    public static bool Run(string[] words)
    {
        // Returning false means the words are not an audio command, so other command handlers can
        // try them.
        if (words.Length < 2)
        {
            return false;
        }
        if (words[0] == "music")
        {
            AudioManager.PlayMusic(words[1]);
            return true;
        }
        if (words[0] != "sfx")
        {
            return false;
        }
        // The control words are checked before any play form, so a track named "pause", "resume",
        // "stop" or "fade" can never be played by name here.
        switch (words[1])
        {
            case "pause":
                lastSound?.Pause();
                return true;
            case "resume":
                lastSound?.Resume();
                return true;
            case "stop":
                lastSound?.Stop();
                return true;
            case "fade":
                // The seconds are parsed with the invariant culture, so "sfx fade 1.5" fades the
                // last sound over 1.5 seconds.
                lastSound?.FadeOut(Number(words[2]));
                return true;
        }
        // Exactly five words: "sfx Chime at 3 4" plays Chime at (3, 4, 0); z is always 0.
        if (words.Length == 5 && words[2] == "at")
        {
            lastSound = AudioManager.PlaySoundAtPosition(words[1], new Vector3(Number(words[3]), Number(words[4]), 0f));
        }
        else if (words.Length >= 4 && words[2] == "on")
        {
            // All words after "on" are joined with spaces, so "sfx Chime on Main Camera" looks for
            // an active object named "Main Camera".
            GameObject target = GameObject.Find(string.Join(" ", words, 3, words.Length - 3));
            if (target == null)
            {
                Console.WriteLine("No object named " + string.Join(" ", words, 3, words.Length - 3));
                return true;
            }
            lastSound = AudioManager.PlaySoundAtTransform(words[1], target.transform, true);
        }
        else
        {
            lastSound = AudioManager.PlaySound(words[1]);
        }
        // A null handle means no track had that name; lastSound is overwritten with that null as
        // well.
        Console.WriteLine(lastSound == null ? "No sound effect named " + words[1] : "Sound effect " + words[1] + " plays");
        return true;
    }

    /// <summary>One line: the music clip and its volume, then each sound effect playing.</summary>
    public static string Status()
    {
        if (!AudioManager.Exists)
        {
            return "[Audio] none";
        }
        var line = new StringBuilder("[Audio] music: ");
        // The music source is found on the MusicPlayer object, where BuildAudioManager put it.
        var music = AudioManager.MusicPlayer.GetComponent<AudioSource>();
        line.Append(music.isPlaying ? music.clip.name + " vol " + music.volume.ToString("0.00", CultureInfo.InvariantCulture) : "-");
        line.Append(" | sfx:");
        // FindObjectsOfType returns only active objects, and only those still playing are listed,
        // paused ones marked; a sound at (3, 4.56) prints as "at (3,4.6)".
        foreach (SoundEffect effect in UnityEngine.Object.FindObjectsOfType<SoundEffect>())
        {
            if (effect.IsPlaying)
            {
                Vector3 p = effect.transform.position;
                line.Append(string.Format(CultureInfo.InvariantCulture, " {0}{1} vol {2:0.00} at ({3:0.#},{4:0.#})", effect.AudioTrack.name, effect.IsPaused ? " (paused)" : "", effect.Volume, p.x, p.y));
            }
        }
        return line.ToString();
    }

    private static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
