namespace QuareFen.Presentation.FileNames
{
    /// <summary>
    /// Decides by prefix alone, with a culture-sensitive StartsWith, so no name is looked up in storage.
    /// </summary>
    public static class DriveFileInfo
    {
        private const string HiddenFileInfoPrefix = ".";
        private const string HiddenFileInfoDirectoryPrefix = "_FileCommanderFolder_";

        public static bool IsHiddenFile(string fileName)
        {
            if (fileName.StartsWith(HiddenFileInfoPrefix))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Directories are hidden by either prefix; files only by the leading dot.
        /// </summary>
        public static bool IsHiddenDirectory(string directoryName)
        {
            if (directoryName.StartsWith(HiddenFileInfoPrefix) ||
                directoryName.StartsWith(HiddenFileInfoDirectoryPrefix))
            {
                return true;
            }

            return false;
        }
    }
}
