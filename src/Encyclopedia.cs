/*
 * Asset holding the ordered list of encyclopedia entries, exposed through a read-only property.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Luminosity/Encyclopedia")]
public class Encyclopedia : ScriptableObject
{
    [SerializeField]
    private List<EncyclopediaEntry> entries;

    public List<EncyclopediaEntry> Entries
    {
        get
        {
            return entries;
        }
    }
}
