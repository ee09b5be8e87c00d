/*
 * Recent entry for a local file, adding the file's key and full path to the shared name, favourite
 * flag and access date; key and path must not be null.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Presentation.RecentFiles;

public class RecentLocalFileViewModel : RecentLocalFileViewModelBase
{
    public RecentLocalFileViewModel(
        LocalFileKey key, string name, string fullPath, bool isFavourite, DateTime lastAccessDate)
        : base(name, isFavourite, lastAccessDate)
    {
        ArgumentNullException.ThrowIfNull(key);
        ArgumentNullException.ThrowIfNull(fullPath);
        Key = key;
        FullPath = fullPath;
    }

    public string FullPath { get; }
    public LocalFileKey Key { get; }
}
