/*
 * Asset holding a cutscene's background sprite and scale and its ordered dialogue entries, read by
 * CutsceneController.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Luminosity/Cutscene Data")]
public class CutsceneData : ScriptableObject
{
    [Header("Background")]
    public Sprite background;
    public Vector3 backgroundScale;

    [Header("Dialogue Lines")]
    public DialogueEntry[] entries;
}
