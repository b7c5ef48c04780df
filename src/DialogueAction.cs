/*
 * One image placed during a dialogue entry: its sprite, which of three slots it uses, and its
 * anchored offset and scale.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogueAction
{
    public enum Anchor
    {
        Left,
        Center,
        Right
    }

    public string name;

    public Sprite sprite;

    public Anchor anchor;

    public Vector2 offset;
    public Vector3 scale;
}
