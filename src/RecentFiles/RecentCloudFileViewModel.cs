/*
 * Wraps a cloud file model for the recent-files list. It pairs the model with a DriveFile built
 * for the given account and carrying the display path from CloudFilePath, and derives sharing
 * flags from the model.
 */
using System;

using QuareFen.RecentFiles.JsonSerialization;
using ModelCloudFile = QuareFen.RecentFiles.JsonSerialization.CloudFile;

using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;

using MiraLor.FileOpening;



namespace QuareFen.Presentation.RecentFiles
{
    public class RecentCloudFileViewModel : RecentFileViewModel
    {
        public RecentCloudFileViewModel(string account, bool isRecent, bool isFavourite, DateTime lastAccessDate, string shareOwnerName, ModelCloudFile cloudFile)
            : base(cloudFile.Name, isFavourite, lastAccessDate)
        {
            string path = CloudFilePath.GetCloudPath(cloudFile);

            // FullPath later reads back the display path passed in here.
            DriveFile = new DriveFile(account, cloudFile.Account, cloudFile.Key, cloudFile.Name, path, null);
            IsRecent = isRecent;
            ShareOwnerName = shareOwnerName;
            CloudFile = cloudFile;
        }

        public ModelCloudFile CloudFile { get; }
        public string FullPath => DriveFile.FilePath;
        public DriveFile DriveFile { get; }
        public bool IsRecent { get; }
        public string ShareOwnerName { get; }

        public string Access => CloudFile.Access;

        /// <summary>
        /// A missing ShareInfo counts as not shared, so only public sharing or a share-info flag
        /// makes this true.
        /// </summary>
        public bool IsShared => CloudFile.PubliclyShared || (CloudFile.ShareInfo?.IsShared ?? false);
        /// <summary>
        /// True only for shared files whose DriveFile account differs from the account in its file
        /// id.
        /// </summary>
        public bool IsSharedByOtherUser => IsShared && DriveFile.Account != DriveFile.FileId.Account;

        //if you need to save this data - use copy
        public ModelCloudFile GetCloudFile()
        {
            return CloudFile.Copy();
        }
    }
}
