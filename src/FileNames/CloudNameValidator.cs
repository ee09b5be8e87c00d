namespace QuareFen.Presentation.FileNames
{
    /// <summary>
    /// Checks names against a fixed set taken at construction; later changes to the source
    /// collection are not seen.
    /// </summary>
    public class CloudNameValidator : INameValidation
    {
        private readonly HashSet<string> existingNames;
        private readonly string? fileExtension;

        public CloudNameValidator()
            : this(new HashSet<string>())
        {
        }

        public CloudNameValidator(IEnumerable<string> existingNames)
            : this(existingNames, null)
        {
        }

        /// <summary>
        /// Constructs a name validator with a set of existing names.
        /// </summary>
        /// <param name="existingNames">The existing names used for existing checks.</param>
        /// <param name="fileExtension"> the file extension, if null or empty will be omitted from the check </param>
        public CloudNameValidator(IEnumerable<string> existingNames, string? fileExtension)
        {
            // Copied into a set with the default comparer, so matching is case-sensitive and
            // duplicates collapse.
            this.existingNames = existingNames.ToHashSet();
            this.fileExtension = fileExtension;
        }

        /// <summary>
        /// Checks the existence of the name by looking for an exact match in the name set.
        /// </summary>
        /// <param name="name">The directory name to check, should have no extension included </param>
        /// <returns>True if a match found; false otherwise.</returns>
        public bool Exist(string name)
        {
            string fullFileName;
            // A blank or whitespace-only extension counts as none. Otherwise it is appended as
            // given, so it has to carry its own dot: "Report" with ".docx" looks up "Report.docx".
            if (string.IsNullOrWhiteSpace(fileExtension))
                fullFileName = name.Trim();
            else
                fullFileName = name.Trim() + fileExtension;

            if (existingNames.Contains(fullFileName))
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
            return IsValidFileName(name);
        }

        private bool IsValidFileName(string name)
        {
            // Null and empty both fail here, so the later checks can assume at least one
            // character. The 255 limit counts UTF-16 chars, not bytes.
            if (string.IsNullOrEmpty(name) || name.Length == 0 || name.Length > 255)
                return false;

            // Only a literal space counts here; tabs and other whitespace are left to the
            // character check.
            if (name.StartsWith(" ") || name.EndsWith(" "))
                return false;

            // Rejects control characters 0 to 31, DEL (127), and the characters reserved in
            // Windows paths.
            if (name.Any(ch => !IsValidFileNameChar(ch)))
                return false;

            // Names starting with a dot or the hidden-folder prefix are refused, as are names made
            // only of dots such as "." or "..".
            return !IsHiddenFileName(name)
                && name.Any(ch => ch != '.');
        }

        private bool IsValidFileNameChar(char ch)
        {
            return ch > 31 && ch != 127
                                && ch != '\\'
                                && ch != '/'
                                && ch != '?'
                                && ch != '*'
                                && ch != '"'
                                && ch != ':'
                                && ch != '<'
                                && ch != '>'
                                && ch != '|';

        }
        private bool IsHiddenFileName(string fileName)
        {
            return DriveFileInfo.IsHiddenDirectory(fileName) ||
                        DriveFileInfo.IsHiddenFile(fileName);
        }
    }
}
