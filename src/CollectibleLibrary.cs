/*
 * Asset that lists collectible sets and indexes them by ID. Initialize must run before
 * GetCollectibleSet, which returns null until then; Initialize also initializes each set, which
 * loads its unlock state.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Luminosity/Collectible Library")]
public class CollectibleLibrary : ScriptableObject
{
    [SerializeField]
    private List<CollectibleSet> collectibleSets;

    /// <summary>
    /// Built by Initialize; not serialized, so it is null on a fresh instance.
    /// </summary>
    private Dictionary<string, CollectibleSet> lookupTable;

    public List<CollectibleSet> CollectibleSets
    {
        get
        {
            return collectibleSets;
        }
        set
        {
            collectibleSets = value;
        }
    }

    public void Initialize()
    {
        if (lookupTable == null)
        {
            lookupTable = new Dictionary<string, CollectibleSet>();
        }
        else
        {
            lookupTable.Clear();
        }

        // With duplicate set IDs, the first set wins the lookup; later ones are still initialized
        // but cannot be found by ID.
        foreach (CollectibleSet set in collectibleSets)
        {
            set.Initialize();

            if (!lookupTable.ContainsKey(set.ID))
            {
                lookupTable.Add(set.ID, set);
            }
        }
    }

    /// <summary>
    /// Returns null when Initialize has not run or the ID is unknown.
    /// </summary>
    public CollectibleSet GetCollectibleSet(string id)
    {
        if (lookupTable != null)
        {
            CollectibleSet set = null;

            if (lookupTable.TryGetValue(id, out set))
            {
                return set;
            }
        }

        return null;
    }
}
