/*
 * Data for an encyclopedia page: a name, icon and text asset, plus a set ID that links the page to
 * its collectibles.
 */
using System;
using UnityEngine;

[Serializable]
public class EncyclopediaEntry
{
    [SerializeField]
    private string name;
    [SerializeField]
    private Sprite icon;
    [SerializeField]
    private TextAsset content;
    [SerializeField]
    private string collectibleSetID;

    public string Name
    {
        get
        {
            return name;
        }
    }
    public Sprite Icon
    {
        get
        {
            return icon;
        }
    }
    public TextAsset Content
    {
        get
        {
            return content;
        }
    }
    /// <summary>
    /// Looked up on every read; null when no CollectibleSystem exists or the ID matches no set.
    /// </summary>
    public CollectibleSet CollectibleSet
    {
        get
        {
            return CollectibleSystem.Exists ? CollectibleSystem.GetCollectibleSet(collectibleSetID) : null;
        }
    }
}
