using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Linq;




/// <summary>
/// Use this class to load levels and other scenes.
/// Must be attached to a GameObject and placed in the first scene loaded.
/// Can load levels by a global level index, or by indices specifying the world number and level number.
/// Handles a lot of common scene transitions and parameters that levels need to know, so you don't have to remember to.
/// </summary>
public class SceneNavigator : MonoBehaviour {

	// ----------------

	#region Constants/Fields/Properties

	public const int NUMBER_OF_WORLDS = 8;
	public const int LEVELS_PER_WORLD = 10;
	public const int TOTAL_LEVELS = 80; // (NUMBER_OF_WORLDS * LEVELS_PER_WORLD).

	[SerializeField] private SceneRef intro;
	[SerializeField] private SceneRef mainMenu;
	[SerializeField] private SceneRef playerSetup;
	[SerializeField] private SceneRef loadingScreen;
	[SerializeField] private SceneRef cutsceneScreen;
	[SerializeField] private SceneRef creditsScreen;
	[SerializeField] private SceneRef[] levels; // One for each level in the game, ordered by world and level.
	[SerializeField] private SceneRef[] debugScenes; // Debug / test / utility levels.
	[SerializeField] private Cutscene[] cutscenes;
	[SerializeField] private BuildProfile[] buildProfiles; // Different profiles to use for different builds, like demos.
	[SerializeField] private int selectedBuildProfile;
	private int? globalLoadedLevelIndex = null;

	private static SceneNavigator instance;
	public static bool Exists { get { return (instance != null); } }

	[SerializeField] private bool dontDestroyOnLoad = true;

	private BuildProfile SelectedBuildProfile
	{
		get
		{
			BuildProfile profile = null;
			if(selectedBuildProfile >= 0 && selectedBuildProfile < buildProfiles.Length)
			{
				profile = buildProfiles[selectedBuildProfile];
			}
			// An out-of-range selection or an empty slot falls back to Default, which has every
			// world and level.
			return (profile != null) ? profile : BuildProfile.Default;
		}
	}
	public static int NumberOfPlayableWorlds { get { return instance.SelectedBuildProfile.numberOfWorlds; } }
	public static int NumberOfPlayableLevels { get { return (NumberOfPlayableWorlds * LEVELS_PER_WORLD); } }

	public static string LoadedLevelName { get { return SceneManager.GetActiveScene().name; } }

	public static int GlobalLoadedLevelIndex
	{
		get
		{
			// Worked out lazily from the active scene name and cached. It stays -1 on non-level
			// scenes, which parse to null.
			if(!instance.globalLoadedLevelIndex.HasValue)
			{
				instance.globalLoadedLevelIndex = LevelNameToGlobalLevelIndex(LoadedLevelName);
			}
			return (instance.globalLoadedLevelIndex.HasValue) ? instance.globalLoadedLevelIndex.Value : -1;
		}
		private set { instance.globalLoadedLevelIndex = value; }
	}

	public static int LoadedWorldIndex
	{
		get
		{
			int globalIndex = GlobalLoadedLevelIndex;
			// Zero-based: global index 26 is world 2, level 6.
			return (globalIndex >= 0) ? (globalIndex / LEVELS_PER_WORLD) : -1;
		}
	}

	public static int LoadedLevelIndex
	{
		get
		{
			int globalIndex = GlobalLoadedLevelIndex;
			return (globalIndex >= 0) ? (globalIndex % LEVELS_PER_WORLD) : -1;
		}
	}

	#endregion

	// ----------------

	#region Methods

	private void Awake()
	{
		if(instance == null)
		{
			instance = this;
			globalLoadedLevelIndex = null;
			if(dontDestroyOnLoad) { DontDestroyOnLoad(gameObject); }
		}
		else
		{
			// Only this component is removed, not its GameObject. Every static member reads
			// instance without a null check.
			Destroy(this);
		}
	}

	#region Loading Custom Main Scenes

	public static void LoadMainMenu()
	{
		SceneManager.LoadScene(instance.mainMenu.SceneName, LoadSceneMode.Single);
		instance.globalLoadedLevelIndex = null;
	}

	public static void LoadCreditsScreen()
	{
		SceneManager.LoadScene(instance.creditsScreen.SceneName, LoadSceneMode.Single);
		instance.globalLoadedLevelIndex = null;
	}

	public static AsyncOperation LoadPlayerSetupScene()
	{
		// Loaded on top of the current scene, so the cached level index is kept.
		return SceneManager.LoadSceneAsync(instance.playerSetup.SceneName, LoadSceneMode.Additive);
	}

	#endregion

	#region Loading Levels

	public static void LoadNextLevel()
	{
		int nextPlayableLevel = GetNextPlayableLevel();
		if(nextPlayableLevel >= 0 && nextPlayableLevel < NumberOfPlayableLevels)
		{
			LoadLevel(nextPlayableLevel);
		}
		else if(nextPlayableLevel >= NumberOfPlayableLevels)
		{
			LoadCreditsScreen();
		}
		else
		{
			LoadMainMenu();
		}
	}

	private static int GetNextPlayableLevel()
	{
		// An index outside the playable range is passed through unchanged, so LoadNextLevel sends
		// -1 to the main menu and anything past the end to the credits.
		if(GlobalLoadedLevelIndex < 0 || GlobalLoadedLevelIndex >= NumberOfPlayableLevels)
		{
			return GlobalLoadedLevelIndex;
		}

		int nextLevel = GlobalLoadedLevelIndex + 1;
		// Can end at NumberOfPlayableLevels when no later level is included, which also leads to
		// the credits.
		while(nextLevel < NumberOfPlayableLevels && !DoesLevelExist(nextLevel)) { nextLevel++; }

		return nextLevel;
	}

	/// <summary>
	/// Returns the index of the next level after currentLevelIndex that exists in the build,
	/// skipping missing or excluded levels. Returns -1 if currentLevelIndex is out of range.
	/// </summary>
	public static int GetNextPlayableLevelIndex(int currentLevelIndex)
	{
		if(currentLevelIndex < 0 || currentLevelIndex >= NumberOfPlayableLevels)
		{
			return -1;
		}

		int nextLevel = currentLevelIndex + 1;
		while(nextLevel < NumberOfPlayableLevels && !DoesLevelExist(nextLevel)) { nextLevel++; }

		// Returns NumberOfPlayableLevels, not -1, when no later level exists.
		return Mathf.Min(nextLevel, NumberOfPlayableLevels);
	}

	public static void LoadLevel(int worldIndex, int levelIndex)
	{
		// Zero-based, and levelIndex is not range-checked on its own, so (0, 12) loads global
		// level 12, the same as (1, 2).
		LoadLevel(worldIndex * LEVELS_PER_WORLD + levelIndex);
	}

	public static void LoadLevel(int globalLevelIndex)
	{
		if(globalLevelIndex >= 0 && globalLevelIndex < NumberOfPlayableLevels)
		{
			SceneRef levelScene = instance.levels[globalLevelIndex];
			if(levelScene.IsValid)
			{
				Cutscene cutscene = instance.cutscenes.Where((scene) => (scene.LevelIndex == globalLevelIndex)).FirstOrDefault();
				int levelProgress = SaveSystem.Session.Get<int>(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);

				SaveSystem.TempState.Set("LevelToLoad", levelScene.SceneName);

				// Progress at or below the cutscene's level means no later level has been cleared,
				// so the cutscene plays again.
				if(cutscene != null && levelProgress <= cutscene.LevelIndex)
				{
					// The player hasn't previously cleared a level after this cutscene (the cutscene has probably been skipped before), so go to the cutscene.
					SaveSystem.TempState.Set("CutsceneData", cutscene.CutsceneData);
					SceneManager.LoadScene(instance.cutsceneScreen.SceneName);
				}
				else
				{
					// Either there is no cutscene for this level, or the player has previously cleared a level after this cutscene (so they've already seen it).
					SceneManager.LoadScene(instance.loadingScreen.SceneName);
				}

				// Set after the load call because the active scene is now the cutscene or loading
				// screen, whose name would not parse. The cached index keeps the level known until
				// a menu or credits load clears it.
				GlobalLoadedLevelIndex = globalLevelIndex;
			}
			else
			{
				Debug.LogWarningFormat("Level {0}-{1} is missing, going to main menu.", globalLevelIndex / LEVELS_PER_WORLD, globalLevelIndex % LEVELS_PER_WORLD);
				LoadMainMenu();
			}
		}
		else
		{
			Debug.LogWarningFormat("Level {0}-{1} is out of range, going to main menu.", globalLevelIndex / LEVELS_PER_WORLD, globalLevelIndex % LEVELS_PER_WORLD);
			LoadMainMenu();
		}
	}

	public static void LoadLevelAfterCutScene()
	{
		string levelSceneName = SaveSystem.TempState.Get<string>("LevelToLoad", null);
		// Relies on LoadLevel having stored the name in TempState before the cutscene was shown.
		if(!string.IsNullOrEmpty(levelSceneName))
		{
			SceneManager.LoadScene(instance.loadingScreen.SceneName);
		}
		else
		{
			Debug.LogWarning("Level after cutscene not specified, going to main menu");
			LoadMainMenu();
		}
	}

	/// <summary>
	/// Use this to restart the current level. Usually after a game over.
	/// </summary>
	public static void ReloadLevel()
	{
		if(GlobalLoadedLevelIndex >= 0)
		{
			LoadLevel(GlobalLoadedLevelIndex);
		}
		else
		{
			LoadMainMenu();
		}
	}

	#endregion

	#region Helper methods

	public static bool DoesLevelExist(int globalLevelIndex)
	{
		if(globalLevelIndex >= 0 && globalLevelIndex < NumberOfPlayableLevels)
		{
			// Both arrays are indexed by global level, so each must hold at least
			// NumberOfPlayableLevels entries.
			return instance.levels[globalLevelIndex].IsValid && instance.SelectedBuildProfile.levelsIncludedInBuild[globalLevelIndex];
		}
		return false;
	}

	public static int? LevelNameToGlobalLevelIndex(string levelName)
	{
		if(string.IsNullOrEmpty(levelName)) { return null; }

		int worldNumber = -1;
		int levelNumber = -1;

		// Level scenes are named World_<world>_Level_<level>.
		// Just make sure not to name other scenes using this format, so it doesn't get mistaken for a level scene.
		string[] parts = levelName.Split(new string[] { "World_", "_Level_" }, StringSplitOptions.RemoveEmptyEntries);
		if(parts.Length != 2) { return null; }

		if(!int.TryParse(parts[0], out worldNumber)) { return null; }
		if(!int.TryParse(parts[1], out levelNumber)) { return null; }

		// Scene names count from 1 and indices from 0: "World_3_Level_7" splits into "3" and "7",
		// giving (3-1)*10 + (7-1) = 26.
		worldNumber--;
		levelNumber--;

		int globalIndex = worldNumber * LEVELS_PER_WORLD + levelNumber;
		// Checked against TOTAL_LEVELS, not the build profile, so levels left out of a demo still
		// map to an index.
		if(globalIndex >= 0 && globalIndex < TOTAL_LEVELS)
		{
			return globalIndex;
		}

		return null;
	}

	#endregion

	#endregion

	// ----------------

	#region Subclasses

	[Serializable]
	private struct SceneRef
	{
		[SerializeField] private string sceneName;
		[SerializeField] private string scenePath; // Don't actually use this for loading. LoadScene only takes the scene name.

		public string ScenePath { get { return scenePath; } }
		public string SceneName { get { return sceneName; } }
		/// <summary>
		/// Both the path and the name must be set.
		/// </summary>
		public bool IsValid {  get { return (!string.IsNullOrEmpty(scenePath) && !string.IsNullOrEmpty(sceneName)); } }
	}

	[Serializable]
	private class Cutscene
	{
		[SerializeField] private string cutsceneData;
		[SerializeField] private int levelIndex;

		public string CutsceneData { get { return cutsceneData; } }
		public int LevelIndex { get { return levelIndex; } }
	}

	[Serializable]
	private class BuildProfile
	{
		public string name;
		public int numberOfWorlds;
		public bool allowDebugScenes;
		public bool[] levelsIncludedInBuild;

		public BuildProfile()
		{
			name = "New Build Profile";
			numberOfWorlds = NUMBER_OF_WORLDS;
			allowDebugScenes = false;
			levelsIncludedInBuild = new bool[TOTAL_LEVELS];
			// A new profile starts with no levels included. Only Default switches them all on.
			levelsIncludedInBuild.Populate(false);
		}

		public static BuildProfile Default { get; private set; }
		static BuildProfile()
		{
			Default = new BuildProfile();
			Default.name = "Default";
			Default.levelsIncludedInBuild.Populate(true);
		}
	}

	#endregion
}
