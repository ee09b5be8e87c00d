using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Docking.Shared;

namespace QuareFen.DockHost.Presentation;

/// <summary>
/// The application's windows, each a list of tabs, and the guests pinned to them. It follows the
/// exits of the content processes launched through its <see cref="IDockableWindowFactory"/>.
/// </summary>
public partial class WindowsListViewModelBase : ObservableObject, IDockDestination
{
    private readonly HashSet<Guid> pinnedGuests = new();

    /// <summary>Creates an empty windows list over the factory that launches the contents.</summary>
    public WindowsListViewModelBase(IDockableWindowFactory dockableWindowFactory, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(dockableWindowFactory);
        ArgumentNullException.ThrowIfNull(logger);
        DockableWindowFactory = dockableWindowFactory;
        Logger = logger;
        dockableWindowFactory.ContentProcessExited += (_, args) => OnContentProcessExited(args);
    }

    /// <summary>The windows' tab lists.</summary>
    public ObservableCollection<TabsListViewModelBase> Lists { get; } = new();

    /// <summary>The list of the focused window; a newly added window takes the focus.</summary>
    [ObservableProperty]
    public partial TabsListViewModelBase? FocusedList { get; set; }

    /// <summary>Launches the tabs' contents.</summary>
    protected IDockableWindowFactory DockableWindowFactory { get; }

    /// <summary>Where the list logs.</summary>
    protected ILogger Logger { get; }

    /// <summary>Adds the list of a window the application has opened.</summary>
    public TabsListViewModelBase AddWindow(IDockableWindowHost host)
    {
        ArgumentNullException.ThrowIfNull(host);
        return Add(CreateTabsListViewModel(host));
    }

    /// <summary>Opens the document in a tab of the focused window, or of a new one.</summary>
    public Task<bool> OpenWithCommandLineAsync(string commandLine, string title, TabLoadPhase phase, TabPlacement placement)
    {
        var list = FocusedList ?? Add(CreateTabsListViewModel());
        return list.OpenWithCommandLineAsync(commandLine, title, phase, TabPlacement.CurrentWindow);
    }

    /// <summary>
    /// Launches a guest that runs pinned to the windows list rather than in a tab; a crash of it
    /// reaches <see cref="HandlePinnedGuestCrashed"/>. True once its window has attached.
    /// </summary>
    public async Task<bool> PinGuestAsync(string commandLine)
    {
        ArgumentNullException.ThrowIfNull(commandLine);
        var token = Guid.NewGuid();
        pinnedGuests.Add(token);
        if (await DockableWindowFactory.LaunchAsync(token, commandLine, TabLoadPhase.Open) is null)
        {
            pinnedGuests.Remove(token);
            return false;
        }

        return true;
    }

    /// <summary>Creates the list of a window the windows list opens itself.</summary>
    protected virtual TabsListViewModelBase CreateTabsListViewModel() =>
        new(DockableWindowFactory, Logger);

    /// <summary>Creates the list of the given host window.</summary>
    protected virtual TabsListViewModelBase CreateTabsListViewModel(IDockableWindowHost host) =>
        new(DockableWindowFactory, Logger, host);

    /// <summary>Called when a tab's content process exits; the base removes the tab.</summary>
    protected virtual void HandleContentProcessExited(ContentProcessExitedEventArgs args)
    {
        FindTabByToken(args.Token)?.RemoveAfterContentExit();
    }

    /// <summary>Called when a pinned guest's process exits with a nonzero code.</summary>
    protected virtual void HandlePinnedGuestCrashed(int processId)
    {
        Logger.LogWarn($"[DockHost] The pinned guest process {processId} crashed.");
    }

    /// <summary>The tab whose latest launch has the token, in any window.</summary>
    protected TabContentViewModelBase? FindTabByToken(Guid token) =>
        Lists.Select(list => list.FindTabByToken(token)).FirstOrDefault(tab => tab is not null);

    /// <summary>Gives up waiting for the window of the launch under the token.</summary>
    protected void CancelPendingRegistration(Guid token) => DockableWindowFactory.CancelRegistration(token);

    private void OnContentProcessExited(ContentProcessExitedEventArgs args)
    {
        if (pinnedGuests.Remove(args.Token))
        {
            if (args.ExitCode != 0)
            {
                HandlePinnedGuestCrashed(args.ProcessId);
            }

            return;
        }

        HandleContentProcessExited(args);
    }

    private TabsListViewModelBase Add(TabsListViewModelBase list)
    {
        list.Owner = this;
        Lists.Add(list);
        FocusedList = list;
        return list;
    }
}
