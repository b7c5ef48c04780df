/*
 * Plays a named sound at this object's transform through AudioManager, on Start or on request,
 * passing along the follow flag; nothing happens when no AudioManager exists.
 */
using AudioMaster;
using UnityEngine;

public class PlaySoundEffect3DAction : MonoBehaviour
{
    [SerializeField]
    private string soundEffectTrackName;
    [SerializeField]
    private bool playOnStart;
    [SerializeField]
    private bool followTransform;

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
    /// Lets callers pass a track name other than the serialized one; the transform and follow flag
    /// still come from this component.
    /// </summary>
    public void PlaySoundEffect(string soundEffectTrackName)
    {
        if (AudioManager.Exists)
        {
            AudioManager.PlaySoundAtTransform(soundEffectTrackName, transform, followTransform);
        }
    }
}
