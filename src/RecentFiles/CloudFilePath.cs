using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Localization.Resources;
using QuareFen.RecentFiles.JsonSerialization;


namespace QuareFen.Presentation.RecentFiles
{
    /// <summary>
    /// Builds the display path of a cloud file from its parent folders and the virtual "Cloud Drives" root folder.
    /// </summary>
    public static class CloudFilePath
    {
        /// <summary>
        /// Used between folders in display paths, e.g. root " &gt; " Docs " &gt; " a.txt.
        /// </summary>
        private const string DirectorySeparator = " > ";

        /// <summary>
        /// Builds the path to a cloud file, including the virtual "Cloud Drives" root folder and the name of the file itself.
        /// </summary>
        /// <param name="file">The cloud file whose path to build.</param>
        public static string GetCloudPath(CloudFile file)
        {
            ArgumentNullException.ThrowIfNull(file);
            return Format(Build(file), DirectorySeparator);
        }

        /// <summary>
        /// Builds the path to the folder containing a cloud file, including the virtual "Cloud Drives" root folder.
        /// </summary>
        /// <param name="file">The cloud file whose containing folder's path to build.</param>
        /// <param name="separator">The character or string used to separate directories.</param>
        public static string GetDirectoryPath(CloudFile file, string separator = DirectorySeparator)
        {
            ArgumentNullException.ThrowIfNull(file);
            // Drops the file name, keeping the root and parent folders.
            return Format(Build(file).SkipLast(1), separator);
        }

        /// <summary>
        /// Builds the path of a list of cloud folders, including the virtual "Cloud Drives" root folder.
        /// </summary>
        /// <param name="folderNames">The names of the cloud folders in the list, from the root folder.</param>
        /// <param name="separator">The character or string used to separate directories.</param>
        public static string GetFolderPath(IEnumerable<string> folderNames, string separator = DirectorySeparator)
        {
            ArgumentNullException.ThrowIfNull(folderNames);
            // Names here are taken as given; only trailing "/" are trimmed.
            return Format(folderNames.Select(TrimTrailingSlashes), separator);
        }

        private static List<string> Build(CloudFile file)
        {
            // A file with no parent gets just the root and its own name.
            List<string> paths = file.Parent is not null ? BuildParents(file.Parent) : [];

            paths.Add(TrimTrailingSlashes(file.Name));

            return paths;
        }

        private static List<string> BuildParents(CloudRecentId fileId)
        {
            // The topmost id has no parent and is left out, as the root shown in its place is the
            // localized name.
            if (fileId.Parent is null)
            {
                return [];
            }

            // Recursion puts the farthest ancestor first, giving root-to-file order.
            List<string> parentPaths = BuildParents(fileId.Parent);

            parentPaths.Add(TrimTrailingSlashes(fileId.Name));

            return parentPaths;
        }

        // Removes a trailing "/" from cloud folder names.
        private static string TrimTrailingSlashes(string name)
        {
            // Removes every trailing "/", e.g. "Docs//" becomes "Docs".
            return name.TrimEnd('/');
        }

        private static string Format(IEnumerable<string> entries, string separator)
        {
            // The localized cloud root always comes first, even when entries is empty.
            var allEntries = new List<string>() { InternationalStrings.CloudName };
            allEntries.AddRange(entries);

            return string.Join(separator, allEntries);
        }
    }
}
