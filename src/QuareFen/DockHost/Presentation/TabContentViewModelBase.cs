using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Docking.Shared;

namespace QuareFen.DockHost.Presentation;

/// <summary>
/// One tab: its title, the command line its content is launched with, and the content's window
/// once it has attached.
/// </summary>
public partial class TabContentViewModelBase : ObservableObject, IDockedGuestInfo
{
    /// <summary>Creates a tab with a new id.</summary>
    public TabContentViewModelBase() : this(Guid.NewGuid())
    {
    }

    /// <summary>Creates a tab with the given id.</summary>
    public TabContentViewModelBase(Guid id)
    {
        Id = id;
        Title = string.Empty;
        CommandLine = string.Empty;
    }

    /// <summary>The tab's id.</summary>
    public Guid Id { get; }

    /// <summary>The title the tab shows.</summary>
    [ObservableProperty]
    public partial string Title { get; private set; }

    /// <summary>The command line the content is launched with.</summary>
    [ObservableProperty]
    public partial string CommandLine { get; protected internal set; }

    /// <summary>The content's window; null until it attaches and after it is detached.</summary>
    [ObservableProperty]
    public partial IDockableWindow? DockableWindow { get; private set; }

    /// <summary>The list that holds the tab; null once it has left it.</summary>
    public TabsListViewModelBase? Parent { get; internal set; }

    /// <summary>True once the host has asked the content to close and waits for it to exit.</summary>
    public bool IsHostCloseInFlight { get; private set; }

    /// <summary>False for a tab that launches no content process.</summary>
    public virtual bool HostsGuest => true;

    /// <summary>The token of the tab's latest launch; null before its first.</summary>
    internal Guid? RegistrationToken { get; set; }

    int IDockedGuestInfo.GuestProcessId => DockableWindow?.ProcessId ?? 0;

    /// <summary>Sets the title the tab shows first.</summary>
    protected internal void SeedTitle(string title) => Title = title;

    /// <summary>Called once the content's window has attached to the tab.</summary>
    protected virtual void OnDockableWindowAttached(IDockableWindow dockableWindow)
    {
    }

    /// <summary>Lets go of the content's window.</summary>
    protected internal void DetachDockableWindow() => DockableWindow = null;

    /// <summary>Removes the tab from its list once its content has exited.</summary>
    public void RemoveAfterContentExit()
    {
        DetachDockableWindow();
        Parent?.Remove(this);
    }

    /// <summary>
    /// Closes the tab. A tab whose content has a window asks the content to close and leaves its
    /// list when the content exits; any other leaves at once.
    /// </summary>
    public virtual Task<bool> TryClose()
    {
        if (HostsGuest && DockableWindow is { } window)
        {
            IsHostCloseInFlight = true;
            window.Close();
        }
        else
        {
            Parent?.Remove(this);
        }

        return Task.FromResult(true);
    }

    internal void AttachDockableWindow(IDockableWindow dockableWindow)
    {
        DockableWindow = dockableWindow;
        OnDockableWindowAttached(dockableWindow);
    }
}
