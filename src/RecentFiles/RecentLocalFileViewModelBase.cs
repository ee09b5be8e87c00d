/*
 * Intermediate base shared by local file and shared link entries; it adds nothing and passes its
 * arguments straight to the recent file base.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Utils;

namespace QuareFen.Presentation.RecentFiles;

public class RecentLocalFileViewModelBase : RecentFileViewModel
{
    public RecentLocalFileViewModelBase(string name, bool isFavourite, DateTime date)
        : base(name, isFavourite, date)
    {
    }
}
