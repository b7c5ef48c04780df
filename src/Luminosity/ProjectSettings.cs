namespace Luminosity
{
    /// <summary>
    /// Settings of the project as a whole. A session saved under another GameVersion is cleared on load.
    /// </summary>
    public static class ProjectSettings
    {
        public static readonly Version GameVersion = new Version(1, 0, 0);
    }
}
