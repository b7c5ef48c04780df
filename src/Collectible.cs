/*
 * Serializable data for one collectible: an editable name, an ID set in the inspector, and a
 * runtime unlock flag that CollectibleSet fills in from saved data.
 */
using System;
using UnityEngine;

[Serializable]
public class Collectible
{
    [SerializeField]
    private string name;
    [SerializeField]
    private string id;

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }
    public string ID
    {
        get
        {
            return id;
        }
    }

    /// <summary>
    /// An auto-property is not serialized by Unity, so this flag is recomputed by
    /// CollectibleSet.Initialize.
    /// </summary>
    public bool IsUnlocked { get; set; }
}
