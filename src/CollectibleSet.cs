/*
 * Groups collectibles under one ID, tracks how many are unlocked and applies its perk when the
 * last one unlocks. Initialize reads the saved set of unlocked IDs from the session, marks each
 * collectible and builds the ID lookup. UnlockCollectible then adds IDs under that same session
 * key and raises the count. Before Initialize runs, lookups return false or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CollectibleSet
{
    [SerializeField]
    private string name;
    [SerializeField]
    private string id;
    [SerializeField]
    private Perk perk;
    [SerializeField]
    private List<Collectible> collectibles;

    /// <summary>
    /// Not serialized; built in Initialize.
    /// </summary>
    private Dictionary<string, Collectible> lookupTable;

    /// <summary>
    /// Cached count, kept in step by Initialize and UnlockCollectible rather than recounted on each
    /// read.
    /// </summary>
    private int numberOfUnlockedCollectibles;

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
    public Perk Perk
    {
        get
        {
            return perk;
        }
    }
    public List<Collectible> Collectibles
    {
        get
        {
            return collectibles;
        }
        set
        {
            collectibles = value;
        }
    }
    /// <summary>
    /// Also true for a set with no collectibles (0 == 0), so UnlockCollectible returns false for an
    /// empty set.
    /// </summary>
    public bool IsFullyUnlocked
    {
        get
        {
            return NumberOfUnlockedCollectibles == CollectibleCount;
        }
    }
    public int CollectibleCount
    {
        get
        {
            return collectibles.Count;
        }
    }
    public int NumberOfUnlockedCollectibles
    {
        get
        {
            return numberOfUnlockedCollectibles;
        }
        set
        {
            // Clamp keeps the count within 0..Count; for example, with 3 collectibles, assigning 5
            // stores 3.
            numberOfUnlockedCollectibles = Mathf.Clamp(value, 0, collectibles.Count);
        }
    }

    public void Initialize()
    {
        if (lookupTable == null)
        {
            lookupTable = new Dictionary<string, Collectible>();
        }
        else
        {
            lookupTable.Clear();
        }

        // Every set reads the same session key, so unlocked IDs from all sets share one hash set;
        // it is null when nothing has been saved yet.
        HashSet<string> unlockedCollectibles = SaveSystem.Session.Get<HashSet<string>>(SaveKeyCollection.GAME_COLLECTIBLES, null);

        NumberOfUnlockedCollectibles = 0;

        foreach (Collectible collectible in collectibles)
        {
            // With no saved data, every collectible starts locked.
            collectible.IsUnlocked = unlockedCollectibles != null && unlockedCollectibles.Contains(collectible.ID);

            if (collectible.IsUnlocked)
            {
                ++NumberOfUnlockedCollectibles;
            }

            // A duplicate ID is counted once for each entry that carries it, but only the first
            // entry can be looked up.
            if (!lookupTable.ContainsKey(collectible.ID))
            {
                lookupTable.Add(collectible.ID, collectible);
            }
        }
    }

    public bool UnlockCollectible(string id)
    {
        // Once the set is complete, any further unlock is refused.
        if (!IsFullyUnlocked)
        {
            Collectible collectible = GetCollectible(id);
            bool fullyUnlockedBeforeThis = IsFullyUnlocked;

            if (collectible != null && !collectible.IsUnlocked)
            {
                HashSet<string> unlockedCollectibles = SaveSystem.Session.Get<HashSet<string>>(SaveKeyCollection.GAME_COLLECTIBLES, null);

                // When nothing is saved yet, a new hash set is stored under the key before the ID
                // is added to it.
                if (unlockedCollectibles == null)
                {
                    unlockedCollectibles = new HashSet<string>();
                    SaveSystem.Session.Set(SaveKeyCollection.GAME_COLLECTIBLES, unlockedCollectibles);
                }

                unlockedCollectibles.Add(collectible.ID);

                collectible.IsUnlocked = true;
                ++NumberOfUnlockedCollectibles;

                // The perk applies only on the transition to fully unlocked. With 3 collectibles,
                // the third unlock raises the count from 2 to 3 and calls Apply once.
                if (!fullyUnlockedBeforeThis && IsFullyUnlocked)
                {
                    perk.Apply();
                }

                // True only when a new unlock happened; unknown or already unlocked IDs fall
                // through to false.
                return true;
            }
        }

        return false;
    }

    public bool IsCollectibleUnlocked(string id)
    {
        Collectible collectible = GetCollectible(id);

        return collectible != null && collectible.IsUnlocked;
    }

    public bool DoesCollectibleExist(string id)
    {
        // False before Initialize has built the lookup.
        return lookupTable != null && lookupTable.ContainsKey(id);
    }

    private Collectible GetCollectible(string id)
    {
        if (lookupTable != null)
        {
            Collectible collectible = null;

            if (lookupTable.TryGetValue(id, out collectible))
            {
                return collectible;
            }
        }

        return null;
    }
}
