/*
 * Plays a named music track through AudioManager, on Start or on request; nothing happens when no
 * AudioManager exists.
 */
using AudioMaster;
using UnityEngine;

public class PlayMusicAction : MonoBehaviour
{
    [SerializeField]
    private string musicTrackName;

    [SerializeField]
    private bool playOnStart;

    private void Start()
    {
        if (playOnStart)
        {
            PlayMusic();
        }
    }

    public void PlayMusic()
    {
        PlayMusic(musicTrackName);
    }

    /// <summary>
    /// Lets callers pass a track name other than the serialized one.
    /// </summary>
    public void PlayMusic(string musicTrackName)
    {
        if (AudioManager.Exists)
        {
            AudioManager.PlayMusic(musicTrackName);
        }
    }
}
