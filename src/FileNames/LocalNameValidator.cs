namespace QuareFen.Presentation.FileNames
{
    /// <summary>
    /// Checks against the live file system under the root, so results can change between calls.
    /// </summary>
    public class LocalNameValidator : INameValidation
    {
        private readonly string rootFolder;
        private readonly string? extension;

        /// <summary>
        /// With an empty root, names resolve against the process's current directory.
        /// </summary>
        public LocalNameValidator()
            : this(string.Empty)
        {
        }

        public LocalNameValidator(string rootFolder)
            : this(rootFolder, null)
        {
        }

        /// <summary>
        /// Constructs a name validator for the names under a root folder.
        /// </summary>
        /// <param name="rootFolder">The root folder containing the existing names.</param>
        /// <param name="extension"> the file extension, if null or empty will be omitted from the check </param>
        public LocalNameValidator(string rootFolder, string? extension)
        {
            this.rootFolder = rootFolder;
            this.extension = extension;
        }

        /// <summary>
        /// Checks the existence of the name as a directory or file under the root folder.
        /// </summary>
        /// <param name="name">The name to check; the extension, if given, replaces its own</param>
        /// <returns>True if such a directory or file exists; false otherwise.</returns>
        public bool Exist(string name)
        {
            string path;
            if (string.IsNullOrWhiteSpace(extension))
                path = Path.Combine(rootFolder, name.Trim());
            else
                path = Path.ChangeExtension(Path.Combine(rootFolder, name.Trim()), extension);

            // A folder and a file with the same name both count as taken.
            if (Directory.Exists(path) || File.Exists(path))
                return true;
            return false;
        }

        /// <summary>
        /// Checks whether a dir name is legal by ensuring no illegal characters and length constraints.
        /// </summary>
        /// <param name="name">The directory name to check, should have no extension included</param>
        /// <returns>Legal or not</returns>
        public bool IsLegal(string name)
        {
            // The trimmed name is what gets checked, so surrounding spaces never fail it. An empty
            // name passes.
            name = name.Trim();
            // The set comes from the running platform, so the characters refused follow the OS
            // rather than a fixed list.
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            if (!name.Any(ch => invalidFileNameChars.Contains(ch)) &&
                name.Length <= 255)
                return true;

            return false;
        }
    }
}
