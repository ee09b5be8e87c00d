/*
 * Shared base for entries in the recent files list. It holds a required name, a favourite flag, a
 * date kept in local time, and the group and owning list the entry belongs to; date, favourite and
 * group raise change notifications when set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace QuareFen.Presentation.RecentFiles;

public abstract partial class RecentFileViewModel : ObservableObject
{
    public RecentFileViewModel(string name, bool isFavourite, DateTime date)
    {
        ArgumentNullException.ThrowIfNull(name);
        Name = name;
        IsFavourite = isFavourite;
        // A date whose kind is Unspecified is treated as UTC by ToLocalTime, so callers should
        // pass UTC or local values.
        Date = date.ToLocalTime();
    }

    public string Name { get; }


    [ObservableProperty]
    public partial DateTime Date { get; internal set; }

    [ObservableProperty]
    private bool isFavourite;

    [ObservableProperty]
    public partial RecentFilesGroup Group { get; internal set; }

    public RecentFilesViewModel Owner { get; internal set; }
}
