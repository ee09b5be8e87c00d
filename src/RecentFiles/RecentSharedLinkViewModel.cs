/*
 * Recent entry for a shared link. It stores the account, file key, owner name and access text as
 * given, and null is accepted for these four; only the name is checked, by the base.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Presentation.RecentFiles;

public class RecentSharedLinkViewModel : RecentLocalFileViewModelBase
{
    public RecentSharedLinkViewModel(
        string name,
        string account,
        string fileKey,
        string ownerName,
        bool isFavourite,
        DateTime lastAccessDate,
        string access) : base(name, isFavourite, lastAccessDate)
    {
        Account = account;
        FileKey = fileKey;
        OwnerName = ownerName;
        Access = access;
    }

    public string Account { get; }
    public string FileKey { get; }
    public string OwnerName { get; }
    public string Access { get; }
}
