/*
 * Converts four kinds of cloud file records into RecentCloudFileViewModel, turning each Unix
 * timestamp into a DateTime and passing the account through unchanged. The FavoriteFileResult and
 * RecentFileResult overloads first convert their nested file result with
 * RecentFileResultConverters.ToCloudFile. The CloudFavoriteFile and CloudRecentFile overloads
 * already carry a CloudFile and an owner name.
 */
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using MiraLor.Utils;
using QuareFen.RecentFiles.JsonSerialization;
using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.RecentFiles;

public static class RecentFileResultExtensions
{
    public static RecentCloudFileViewModel ToRecentCloudFileViewModel(this FavoriteFileResult favoriteFile, string account)
    {
        DateTime createdDate = UnixTimeConverter.FromUnixTimestamp(favoriteFile.Created);

        CloudFile file = RecentFileResultConverters.ToCloudFile(favoriteFile.FileResult);

        // A null Owner gives a null owner name instead of throwing.
        return new RecentCloudFileViewModel(account, false, true, createdDate, favoriteFile.Owner?.Name, file);
    }

    public static RecentCloudFileViewModel ToRecentCloudFileViewModel(this RecentFileResult recentFile, string account)
    {
        DateTime date = UnixTimeConverter.FromUnixTimestamp(recentFile.Date);

        CloudFile file = RecentFileResultConverters.ToCloudFile(recentFile.Result);

        return new RecentCloudFileViewModel(account, true, false, date, recentFile.Owner?.Name, file);
    }

    public static RecentCloudFileViewModel ToRecentCloudFileViewModel(this CloudFavoriteFile favoriteFile, string account)
    {
        DateTime createdDate = UnixTimeConverter.FromUnixTimestamp(favoriteFile.Created);

        return new RecentCloudFileViewModel(account, false, true,
                    createdDate, favoriteFile.OwnerName,
                    favoriteFile.File);
    }

    public static RecentCloudFileViewModel ToRecentCloudFileViewModel(this CloudRecentFile recentFile, string account)
    {
        DateTime date = UnixTimeConverter.FromUnixTimestamp(recentFile.Date);

        // Unlike the RecentFileResult overload, which always passes false as the third argument,
        // this overload passes the record's own Favorite value.
        return new RecentCloudFileViewModel(account, true, recentFile.Favorite,
                         date, recentFile.OwnerName,
                         recentFile.File);
    }
}
