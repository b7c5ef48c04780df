/*
 * Keeps three SaveState objects behind a single instance: a global state and a session state, each
 * loaded from and written to its own file, and a temporary state held only in memory. The first
 * instance to wake loads both files and wipes the session when its stored version differs from the
 * running game version. Static properties expose the states and return null while no instance
 * exists. Save and Load choose JSON text or BSON by file extension, and the folder comes from the
 * save location.
 */
using AudioMaster;
using Luminosity;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveSystem : MonoBehaviour
{
    [SerializeField]
    private bool autoSaveOnQuit = true;

    [SerializeField]
    private bool dontDestroyOnLoad = true;

    /// <summary>
    /// Ignored in the editor, where saves always go to the Profile folder beside the project's
    /// Assets folder.
    /// </summary>
    [SerializeField]
    private SaveLocation saveLocation;

    /// <summary>
    /// File names relative to the save folder. Awake replaces their extensions with .json, so
    /// "session.dat" becomes "session.json".
    /// </summary>
    [SerializeField]
    private string globalSavePath;

    [SerializeField]
    private string sessionSavePath;

    /// <summary>
    /// These dereference instance, so every caller here reads them only after an instance check or
    /// assignment.
    /// </summary>
    private static string FullGlobalSavePath { get { return GetSavePath(instance.globalSavePath, instance.saveLocation); } }
    private static string FullSessionSavePath { get { return GetSavePath(instance.sessionSavePath, instance.saveLocation); } }

    /// <summary>
    /// The temporary state is never written to a file by this class.
    /// </summary>
    private SaveState globalState;
    private SaveState temporaryState;
    private SaveState currentSession;

    private static SaveSystem instance = null;

    public static bool Exists { get { return instance != null; } }

    public static SaveState GlobalState
    {
        get { return (instance != null) ? instance.globalState : null; }
    }

    public static SaveState TempState
    {
        get { return (instance != null) ? instance.temporaryState : null; }
    }

    public static SaveState Session
    {
        get { return (instance != null) ? instance.currentSession : null; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            globalState = new SaveState();
            temporaryState = new SaveState();
            currentSession = new SaveState();

            // instance is assigned before loading because ClearSession, below, reaches the session
            // through the static Session property.
            instance = this;

            // Generate the file names from the current save format
            globalSavePath = System.IO.Path.ChangeExtension(globalSavePath, ".json");
            sessionSavePath = System.IO.Path.ChangeExtension(sessionSavePath, ".json");

            // Load replaces the empty states created above. A missing or unreadable file yields a
            // new empty state.
            Load(FullGlobalSavePath, out globalState);
            Load(FullSessionSavePath, out currentSession);

            // verify saved version and reset if mismatch
            Luminosity.Version savedVersion = currentSession.Get(SaveKeyCollection.GAME_VERSION, Luminosity.Version.Zero);
            if (savedVersion != ProjectSettings.GameVersion)
            {
                ClearSession();
                Debug.LogWarning("Save file version did not match current game version. The save data has been deleted.");
            }
            // The current version is written on every start, including after a reset.
            currentSession.Set(SaveKeyCollection.GAME_VERSION, ProjectSettings.GameVersion);

            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            // Destroy(this) removes only this duplicate component; its GameObject stays.
            Destroy(this);
        }
    }

    private void OnApplicationQuit()
    {
        // Save our global state
        if (autoSaveOnQuit)
        {
            SaveGlobalState();
            SaveSession();
        }
    }

    public static void SaveGlobalState()
    {
        if (instance != null)
        {
            Save(FullGlobalSavePath, instance.globalState);
        }
    }

    /// <summary>
    /// Replaces the session in memory only. The file changes only on the next SaveSession.
    /// </summary>
    public static void CreateNewSession()
    {
        if (instance != null)
        {
            // ClearSession then fills the new state with defaults, since Session now returns it.
            instance.currentSession = new SaveState();
            ClearSession();
        }
    }

    /// <summary>
    /// Empties the session and writes its defaults and the current version stamp, for a new session
    /// and a cleared one alike.
    /// </summary>
    public static void ClearSession()
    {
        // Needs an instance, since Session is null without one. Every one of the TOTAL_LEVELS stat
        // slots starts from LevelStats(PositiveInfinity, 0) before the session is emptied and
        // refilled.
        LevelStats[] levelStats = new LevelStats[SceneNavigator.TOTAL_LEVELS];
        levelStats.Populate (new LevelStats (float.PositiveInfinity, 0));
        SaveSystem.Session.DeleteAll ();
        SaveSystem.Session.Set (SaveKeyCollection.GAME_LEVEL_STATS, levelStats);
        SaveSystem.Session.Set (SaveKeyCollection.GAME_LEVEL_PROGRESS, 0);
        SaveSystem.Session.Set (SaveKeyCollection.GAME_TOTAL_STARS, 0);
        SaveSystem.Session.Set (SaveKeyCollection.GAME_VERSION, ProjectSettings.GameVersion);
    }

    public static void SaveSession()
    {
        if (instance != null)
        {
           Save(FullSessionSavePath, instance.currentSession);
        }
    }

    public static void SaveAll()
    {
        SaveGlobalState();
        SaveSession();
    }

    public static void Save(string filename, SaveState saveState)
    {
        // Extension matching ignores case, so ".JSON" counts. Anything other than .json or .dat is
        // logged, and nothing is written.
        SaveFormat? format = GetSaveFormatFromFileName(filename);

        if (format.HasValue)
        {
            if (format.Value == SaveFormat.Json)
            {
                SaveJson(filename, saveState);
            }
            else
            {
                SaveBinary(filename, saveState);
            }
        }
        else
        {
            Debug.LogError("Failed to load SaveState. Save format not supported.");
        }
    }

    /// <summary>
    /// saveState is always assigned: an unknown extension, a missing file or a failed read all give
    /// a new empty state.
    /// </summary>
    public static void Load(string filename, out SaveState saveState)
    {
        SaveFormat? format = GetSaveFormatFromFileName(filename);

        if (format.HasValue)
        {
            if (format.Value == SaveFormat.Json)
            {
                LoadJson(filename, out saveState);
            }
            else
            {
                LoadBinary(filename, out saveState);
            }
        }
        else
        {
            saveState = new SaveState();
            Debug.LogError("Failed to load SaveState. Save format not supported.");
        }
    }

    private static void SaveJson(string filename, SaveState saveState)
    {
        string directoryPath = System.IO.Path.GetDirectoryName(filename);

        // Exceptions are logged rather than thrown, so callers get no error. A missing directory
        // is created first.
        try
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // CreateText replaces any existing file at this path.
            using (StreamWriter stream = File.CreateText(filename))
            {
                JsonSerializer serializer = CreateJsonSerializer();
                JsonWriter writer = new JsonTextWriter(stream);

                serializer.Serialize(writer, saveState);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Failed to save SaveState.");
        }
    }

    private static void LoadJson(string filename, out SaveState saveState)
    {
        if (File.Exists(filename))
        {
            try
            {
                using (StreamReader stream = File.OpenText(filename))
                {
                    JsonSerializer serializer = CreateJsonSerializer();
                    // Type names written by Save are not used to choose types here. Values stored
                    // as object come back as plain JSON values, which SaveState.Get converts when
                    // read.
                    serializer.TypeNameHandling = TypeNameHandling.None;
                    JsonReader reader = new JsonTextReader(stream);

                    saveState = serializer.Deserialize<SaveState>(reader);

                    // A null result, such as from an empty file, is replaced by a new empty state.
                    if (saveState == null)
                    {
                        saveState = new SaveState();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("Failed to load SaveState.");

                saveState = new SaveState();
            }
        }
        else
        {
            Debug.LogWarning("There is no save state at path: " + filename);

            saveState = new SaveState();
        }
    }

    private static void SaveBinary(string filename, SaveState saveState)
    {
        string directoryPath = System.IO.Path.GetDirectoryName(filename);

        try
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            using (FileStream stream = File.OpenWrite(filename))
            {
                JsonSerializer serializer = CreateJsonSerializer();
                BsonWriter writer = new BsonWriter(stream);

                serializer.Serialize(writer, saveState);
                // The BSON writer is flushed while the file stream is still open.
                writer.Flush();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Failed to save SaveState.");
        }
    }

    private static void LoadBinary(string filename, out SaveState saveState)
    {
        if (File.Exists(filename))
        {
            try
            {
                using (FileStream stream = File.OpenRead(filename))
                {
                    JsonSerializer serializer = CreateJsonSerializer();
                    serializer.TypeNameHandling = TypeNameHandling.None;
                    BsonReader reader = new BsonReader(stream);

                    saveState = serializer.Deserialize<SaveState>(reader);

                    if (saveState == null)
                    {
                        saveState = new SaveState();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("Failed to load SaveState.");

                saveState = new SaveState();
            }
        }
        else
        {
            Debug.LogWarning("There is no save state at path: " + filename);

            saveState = new SaveState();
        }
    }

    /// <summary>
    /// Shared by every save and load. Auto adds type names only where a value's runtime type
    /// differs from its declared type, such as the object values of the state dictionary.
    /// </summary>
    private static JsonSerializer CreateJsonSerializer()
    {
        return new JsonSerializer
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
        };
    }

    private static string GetSaveFolder(SaveLocation saveLocation)
    {
        if (Application.isEditor || saveLocation == SaveLocation.GameFolder)
        {
            // In the editor, dataPath ends in "/Assets", which is seven characters, so
            // "C:/Game/Assets" becomes "C:/Game/Profile".
            string folderPath = Application.dataPath.Substring(0, Application.dataPath.Length - 7) + "/Profile";

            return folderPath;
        }
        else if (saveLocation == SaveLocation.MyDocuments)
        {
            string docPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // Backslashes become forward slashes to match the '/' joins used for the rest of the
            // path.
            docPath = docPath.Replace('\\', '/');

            return docPath + "/My Games/JalleRia/ThePaintersApprentice";
        }
        else
        {
            // Any other location uses Unity's persistent data folder.
            return Application.persistentDataPath;
        }
    }

    private static string GetSavePath(string filename, SaveLocation saveLocation)
    {
        string folder = GetSaveFolder(saveLocation);
        return folder + '/' + filename;
    }

    private static SaveFormat? GetSaveFormatFromFileName(string filename)
    {
        string extension = System.IO.Path.GetExtension(filename);

        if (String.Compare(extension, ".json", true) == 0)
        {
            return SaveFormat.Json;
        }
        else if (String.Compare(extension, ".dat", true) == 0)
        {
            return SaveFormat.Binary;
        }

        return null;
    }
}
