namespace QuareFen.Presentation.CloudFiles;

using MiraLor.Cloud;
using OfficeSuite.MSConnect.Data;

/// <summary>
/// Creates <see cref="CloudFileItem"/> rows from MSConnect file listings.
/// </summary>
public sealed class CloudFileItemFactory
{
    private readonly System.TimeProvider timeProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudFileItemFactory"/> class.
    /// </summary>
    /// <param name="timeProvider">The clock used to turn the dates the server lists into local time.</param>
    public CloudFileItemFactory(System.TimeProvider timeProvider)
    {
        System.ArgumentNullException.ThrowIfNull(timeProvider, nameof(timeProvider));
        this.timeProvider = timeProvider;
    }

    /// <summary>
    /// Creates the row for a file or directory the server listed.
    /// </summary>
    /// <remarks>The server lists directories with a trailing separator. It is taken off, so "Drawings/" shows as "Drawings".</remarks>
    public CloudFileItem Create(FileResult file)
    {
        System.ArgumentNullException.ThrowIfNull(file, nameof(file));
        System.DateTimeOffset? sharedOn = null;
        string? ownerName = null;

        // Only a share record carries a share date and an owner; any other listing leaves both
        // null.
        if (file is SharedFileResult shared)
        {
            if (shared.SharedWithMeDate.HasValue)
            {
                sharedOn = this.ToLocalTime(shared.SharedWithMeDate.Value);
            }

            // A name wins over an email; an owner with neither, or no owner, leaves the name null.
            ownerName = shared.Owner?.Name ?? shared.Owner?.Email;
        }

        // Only directories lose trailing slashes, and TrimEnd takes all of them, so "A//" shows as
        // "A".
        var name = file.IsDirectory ? file.Name.TrimEnd('/') : file.Name;
        // The identity pairs the account with the key, so equal keys under two accounts stay
        // apart.
        var fileId = new MiraLor.Cloud.FileId(file.Account, file.Key);
        return new CloudFileItem(fileId, name, file.IsDirectory, this.ToLocalTime(file.Modified), sharedOn, ownerName);
    }

    // Converts an instant to the time zone the device now shows.
    private System.DateTimeOffset ToLocalTime(long unixMilliseconds)
    {
        System.DateTimeOffset instant;
        try
        {
            // Throws for instants outside years 1 through 9999, which a long can easily hold.
            instant = System.DateTimeOffset.FromUnixTimeMilliseconds(unixMilliseconds);
        }
        catch (System.ArgumentOutOfRangeException)
        {
            // The server returned a timestamp no date can represent.
            return this.timeProvider.GetLocalNow();
        }

        // Converted through the provider's zone, so a test clock can pin the zone shown.
        return System.TimeZoneInfo.ConvertTime(instant, this.timeProvider.LocalTimeZone);
    }
}
