/*
 * Scene singleton that gives static access to a runtime copy of a collectible library. The first
 * instance to wake clones and initializes the library asset; later instances remove their own
 * component. Every static call forwards to that instance and falls back to false or null when
 * there is no instance, library or matching set.
 */
using UnityEngine;

public class CollectibleSystem : MonoBehaviour
{
    [SerializeField]
    private CollectibleLibrary collectibleLibrary;

    /// <summary>
    /// When set, the host object survives scene loads, keeping the library copy and its unlock
    /// counts.
    /// </summary>
    [SerializeField]
    private bool dontDestroyOnLoad;

    private CollectibleLibrary collectibleLibraryInstance;

    private static CollectibleSystem instance;

    /// <summary>
    /// Uses Unity's object-to-bool conversion, so a destroyed instance reads as absent.
    /// </summary>
    public static bool Exists { get { return instance; } }

    public static bool UnlockCollectible(string collectibleSetID, string collectibleID)
    {
        if (instance != null)
        {
            return instance.UnlockCollectibleInternal(collectibleSetID, collectibleID);
        }

        return false;
    }

    public static bool IsCollectibleUnlocked(string collectibleSetID, string collectibleID)
    {
        if (instance != null)
        {
            return instance.IsCollectibleUnlockedInternal(collectibleSetID, collectibleID);
        }

        return false;
    }

    public static bool DoesCollectibleExist(string collectibleSetID, string collectibleID)
    {
        if (instance != null)
        {
            return instance.DoesCollectibleExistInternal(collectibleSetID, collectibleID);
        }

        return false;
    }

    public static CollectibleSet GetCollectibleSet(string collectibleSetID)
    {
        if (instance != null)
        {
            return instance.GetCollectibleSetInternal(collectibleSetID);
        }

        return null;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            if (collectibleLibrary != null)
            {
                // Working on a clone keeps runtime unlock flags and counts off the library asset
                // itself.
                collectibleLibraryInstance = Instantiate(collectibleLibrary);
                collectibleLibraryInstance.Initialize();
            }

            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            // Removes only this component, not its GameObject; the first instance stays
            // registered.
            Destroy(this);
        }
    }

    /// <summary>
    /// An unknown set ID returns false, the same as a refused unlock.
    /// </summary>
    private bool UnlockCollectibleInternal(string collectibleSetID, string collectibleID)
    {
        if (collectibleLibraryInstance != null)
        {
            CollectibleSet collectibleSet = collectibleLibraryInstance.GetCollectibleSet(collectibleSetID);

            if (collectibleSet != null)
            {
                return collectibleSet.UnlockCollectible(collectibleID);
            }
        }

        return false;
    }

    private bool IsCollectibleUnlockedInternal(string collectibleSetID, string collectibleID)
    {
        if (collectibleLibraryInstance != null)
        {
            CollectibleSet collectibleSet = collectibleLibraryInstance.GetCollectibleSet(collectibleSetID);

            return collectibleSet != null && collectibleSet.IsCollectibleUnlocked(collectibleID);
        }

        return false;
    }

    private bool DoesCollectibleExistInternal(string collectibleSetID, string collectibleID)
    {
        if (collectibleLibraryInstance != null)
        {
            CollectibleSet collectibleSet = collectibleLibraryInstance.GetCollectibleSet(collectibleSetID);

            return collectibleSet != null && collectibleSet.DoesCollectibleExist(collectibleID);
        }

        return false;
    }

    private CollectibleSet GetCollectibleSetInternal(string collectibleSetID)
    {
        if (collectibleLibraryInstance != null)
        {
            return collectibleLibraryInstance.GetCollectibleSet(collectibleSetID);
        }

        return null;
    }
}
