using System;
using System.Collections.Generic;

#nullable disable
namespace QuareFen.Presentation.Dialogs
{
    /// <summary>
    /// The files a dialog was answered with, kept to their paths.
    /// </summary>
    public sealed record FileDialogAnswer(IReadOnlyList<string> Paths)
    {
        /// <summary>No file was given - after cancelling, or with nothing to show.</summary>
        public static FileDialogAnswer None { get; } =
            new FileDialogAnswer(Array.Empty<string>());
    }

    /// <summary>What an open dialog shows and carries: its wording, and whether it allows more than one file.</summary>
    public sealed record OpenFileContent(OpenFileText Text, bool AllowMultiple)
    {
        /// <summary>
        /// The wording is checked as soon as it is produced, so a bad request fails with its own
        /// name rather than inside the picker.
        /// </summary>
        internal static OpenFileContent For<TRequest>(
            IOpenFileWording<TRequest> wording, TRequest request, bool multiSelect)
        {
            var text = wording.Word(request);
            FileDialogChecks.ThrowIfUnshowable(
                text.FileTypes, text.DefaultFileType, typeof(TRequest), wording.GetType());
            return new OpenFileContent(text, multiSelect);
        }
    }

    /// <summary>What a save dialog shows and carries.</summary>
    public sealed record SaveFileContent(SaveFileText Text)
    {
        internal static SaveFileContent For<TRequest>(ISaveFileWording<TRequest> wording, TRequest request)
        {
            var text = wording.Word(request);
            // Save dialogs have no default type here, so index 0 is checked. This only requires
            // the list not to be empty.
            FileDialogChecks.ThrowIfUnshowable(text.FileTypes, 0, typeof(TRequest), wording.GetType());
            return new SaveFileContent(text);
        }
    }

    internal static class FileDialogChecks
    {
        /// <summary>
        /// Caught where the wording is asked, so the error names the request and says what
        /// it needs.
        /// </summary>
        internal static void ThrowIfUnshowable(
            IReadOnlyList<FileType> fileTypes,
            int defaultFileType,
            Type requestType,
            Type wordingType)
        {
            if (fileTypes.Count == 0)
                throw new InvalidOperationException(
                    requestType.Name + " would be asked with no file types. The wording " +
                    wordingType.Name + " gives it has to name at least one, or the dialog " +
                    "lists nothing to pick.");

            foreach (var fileType in fileTypes)
            {
                // Every type needs a name and at least one pattern, and no pattern may be blank.
                if (!string.IsNullOrWhiteSpace(fileType.Name) &&
                    fileType.Patterns.Count > 0 &&
                    fileType.Patterns.All(p => !string.IsNullOrWhiteSpace(p)))
                    continue;

                throw new InvalidOperationException(
                    requestType.Name + " has a file type with no name or no pattern. The " +
                    "wording " + wordingType.Name + " gives it has to give every file type " +
                    "both.");
            }

            // Must be a valid index: with 3 types, 0 to 2 pass and 3 fails.
            if (defaultFileType < 0 || defaultFileType >= fileTypes.Count)
                throw new InvalidOperationException(
                    $"{requestType.Name} names file type {defaultFileType} as its default, " +
                    $"and the wording {wordingType.Name} gives it has {fileTypes.Count}.");
        }
    }
}
