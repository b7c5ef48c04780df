/*
 * Plays a named sound through AudioManager without a position, on Start or on request; nothing
 * happens when no AudioManager exists.
 */
using AudioMaster;
using UnityEngine;

public class PlaySoundEffectAction : MonoBehaviour
{
    [SerializeField]
    private string soundEffectTrackName;

    [SerializeField]
    private bool playOnStart;

    private void Start()
    {
        if (playOnStart)
        {
            PlaySoundEffect();
        }
    }

    public void PlaySoundEffect()
    {
        PlaySoundEffect(soundEffectTrackName);
    }

    /// <summary>
    /// Lets callers pass a track name other than the serialized one.
    /// </summary>
    public void PlaySoundEffect(string soundEffectTrackName)
    {
        if (AudioManager.Exists)
        {
            AudioManager.PlaySound(soundEffectTrackName);
        }
    }
}
