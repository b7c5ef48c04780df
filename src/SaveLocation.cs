/// <summary>
/// Where SaveSystem keeps its files.
/// </summary>
public enum SaveLocation
{
    GameFolder,
    MyDocuments,
    PersistentDataPath
}
