/// <summary>
/// File format of a save, chosen by the file's extension: .json or .dat.
/// </summary>
public enum SaveFormat
{
    Json,
    Binary
}
