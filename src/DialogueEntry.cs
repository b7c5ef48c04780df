/*
 * One dialogue line with its bust sprite, optional audio, audio volume and action images.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogueEntry
{
    public string text;
    public Sprite bust;
    public AudioClip audio;
    [Range(0.0f, 1.0f)]
    public float audioVolume;
    public DialogueAction[] actions;
}
