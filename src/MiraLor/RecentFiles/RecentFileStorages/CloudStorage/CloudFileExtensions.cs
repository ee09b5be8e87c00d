/*
 * Builds copies of cloud file records for recent-file storage. The parent chain and share info get
 * new objects, while the other fields are assigned across as they stand.
 */
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.CloudStorage;

public static class CloudFileExtensions
{
    public static CloudFile Copy(this CloudFile original)
    {
        // A null input returns null, and each helper does the same for a null Parent or ShareInfo.
        if (original == null)
        {
            return null;
        }

        return new CloudFile
        {
            Parent = CreateCopy(original.Parent),
            Name = original.Name,
            Access = original.Access,
            PubliclyShared = original.PubliclyShared,
            Account = original.Account,
            Key = original.Key,
            ShareInfo = CreateCopy(original.ShareInfo),
        };
    }

    public static CloudRecentId CreateCopy(CloudRecentId original)
    {
        if (original == null)
        {
            return null;
        }

        return new CloudRecentId()
        {
            Parent = CreateCopy(original.Parent),
            Name = original.Name,
        };
    }

    public static ShareInfo CreateCopy(ShareInfo original)
    {
        if (original == null)
        {
            return null;
        }
        
        return new ShareInfo()
        {
            IsShared = original.IsShared,
        };
    }
}
