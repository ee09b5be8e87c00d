namespace QuareFen.Presentation.CloudFiles;

/// <summary>
/// The orders a cloud screen sorts its listing by.
/// </summary>
/// <remarks>
/// Directories always come before files, whatever the order, so a sort never hides a
/// directory among the files. Stateless: give the same instance to any number of screens.
/// </remarks>
public sealed class CloudFileOrder
{
    /// <summary>
    /// Name orders do not depend on the date rule, so they are shared by every instance.
    /// </summary>
    private static readonly System.Collections.Generic.IComparer<FileItem> NameAscending = new FoldersFirst(CompareNames);
    /// <summary>
    /// Descending swaps the arguments of the name comparison only, so folders still come first;
    /// swapping rather than negating the result avoids overflow when a comparison returns
    /// int.MinValue.
    /// </summary>
    private static readonly System.Collections.Generic.IComparer<FileItem> NameDescending =
        new FoldersFirst((first, second) => CompareNames(second, first));
    private readonly System.Collections.Generic.IComparer<FileItem> dateAscending;
    private readonly System.Collections.Generic.IComparer<FileItem> dateDescending;

    private CloudFileOrder(System.Comparison<FileItem> compareDates)
    {
        this.dateAscending = new FoldersFirst(compareDates);
        // The reversed date order likewise keeps folders before files.
        this.dateDescending = new FoldersFirst((first, second) => compareDates(second, first));
    }

    /// <summary>
    /// Gets an order by when each file was last changed.
    /// </summary>
    public static CloudFileOrder ByModified { get; } = new(CompareModified);

    /// <summary>
    /// Gets an order by when each file was shared, for the Shared with me list.
    /// </summary>
    /// <remarks>Rows that carry no share date are taken by their change date.</remarks>
    public static CloudFileOrder BySharedOn { get; } = new(CompareSharedOn);

    /// <summary>
    /// Gets the ordering for the given sort choice.
    /// </summary>
    public System.Collections.Generic.IComparer<FileItem> For(CloudFilesSort sort)
    {
        return sort switch
        {
            CloudFilesSort.NameAscending => NameAscending,
            CloudFilesSort.NameDescending => NameDescending,
            CloudFilesSort.DateAscending => this.dateAscending,
            CloudFilesSort.DateDescending => this.dateDescending,
            _ => throw new System.ArgumentOutOfRangeException(nameof(sort), sort, null),
        };
    }

    // Ordinal ranks would put every upper case title ahead of every lower case one; culture
    // aware reading order keeps "apple" and "Banana" beside each other.
    private static int CompareNames(FileItem first, FileItem second)
    {
        return System.String.Compare(first.Name, second.Name, System.StringComparison.CurrentCulture);
    }

    private static int CompareModified(FileItem first, FileItem second)
    {
        return first.Modified.CompareTo(second.Modified);
    }

    private static int CompareSharedOn(FileItem first, FileItem second)
    {
        // Rows with and without a share date are compared on one timeline, so a row with no share
        // date sits by its change date, for example a date of 3 May beside a share on 2 May.
        return SharedOrModified(first).CompareTo(SharedOrModified(second));
    }

    private static System.DateTimeOffset SharedOrModified(FileItem item)
    {
        // Only cloud rows carry a share date; local rows always fall back to their change date.
        return (item as CloudFileItem)?.SharedOn ?? item.Modified;
    }

    // Folders always come first.
    private sealed class FoldersFirst : System.Collections.Generic.IComparer<FileItem>
    {
        private readonly System.Comparison<FileItem> compareSameKind;

        public FoldersFirst(System.Comparison<FileItem> compareSameKind)
        {
            this.compareSameKind = compareSameKind;
        }

        public int Compare(FileItem first, FileItem second)
        {
            System.ArgumentNullException.ThrowIfNull(first, nameof(first));
            System.ArgumentNullException.ThrowIfNull(second, nameof(second));
            // Folder kind decides first; the inner comparison only breaks ties within a kind.
            if (first.IsFolder != second.IsFolder)
            {
                return first.IsFolder ? -1 : 1;
            }

            return this.compareSameKind(first, second);
        }
    }
}
