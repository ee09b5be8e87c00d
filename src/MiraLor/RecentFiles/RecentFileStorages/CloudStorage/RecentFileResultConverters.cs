using OfficeSuite.MSConnect.Data;
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.CloudStorage;

/// <summary>
/// Turns the drive's listed files into the records the recent files store keeps.
/// </summary>
public static class RecentFileResultConverters
{
    /// <summary>The store's record of <paramref name="result"/>, with its chain of folders.</summary>
    public static CloudFile ToCloudFile(ListedFileResult result)
    {
        ArgumentNullException.ThrowIfNull(result);
        return new CloudFile
        {
            Parent = ToId(result.Parent),
            Name = result.Name,
            Access = result.Access,
            PubliclyShared = ShareAccessFactory.FromMSConnectString(result.PublicAccess) != ShareAccess.None,
            Account = result.Account,
            Key = result.Key,
            ShareInfo = new ShareInfo { IsShared = result.IsShared },
        };
    }

    private static CloudRecentId? ToId(FolderResult? folder) =>
        folder is null ? null : new CloudRecentId { Parent = ToId(folder.Parent), Name = folder.Name };
}
