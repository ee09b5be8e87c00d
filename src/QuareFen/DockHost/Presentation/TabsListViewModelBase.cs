using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Docking.Shared;

namespace QuareFen.DockHost.Presentation;

/// <summary>
/// The tabs of one window and the selected one. Opening a command line adds a tab and launches
/// its content through the <see cref="IDockableWindowFactory"/>.
/// </summary>
public partial class TabsListViewModelBase : ObservableObject, IDockDestination
{
    /// <summary>Creates a list with no host window.</summary>
    public TabsListViewModelBase(IDockableWindowFactory dockableWindowFactory, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(dockableWindowFactory);
        ArgumentNullException.ThrowIfNull(logger);
        DockableWindowFactory = dockableWindowFactory;
        Logger = logger;
    }

    /// <summary>Creates the list of the given host window's tabs.</summary>
    public TabsListViewModelBase(IDockableWindowFactory dockableWindowFactory, ILogger logger, IDockableWindowHost hostWindow)
        : this(dockableWindowFactory, logger)
    {
        ArgumentNullException.ThrowIfNull(hostWindow);
        HostWindow = hostWindow;
    }

    /// <summary>The tabs, in their order.</summary>
    public ObservableCollection<TabContentViewModelBase> Tabs { get; } = new();

    /// <summary>The selected tab; null when the list is empty.</summary>
    [ObservableProperty]
    public partial TabContentViewModelBase? SelectedTab { get; set; }

    /// <summary>The window the content windows are docked in; null for a list with none.</summary>
    public IDockableWindowHost? HostWindow { get; }

    /// <summary>The windows list that holds this list.</summary>
    public WindowsListViewModelBase? Owner { get; internal set; }

    /// <summary>Launches the tabs' contents.</summary>
    protected IDockableWindowFactory DockableWindowFactory { get; }

    /// <summary>Where the list logs.</summary>
    protected ILogger Logger { get; }

    /// <summary>Adds a tab, such as one that hosts no guest, and selects it.</summary>
    public void AddTab(TabContentViewModelBase tab)
    {
        ArgumentNullException.ThrowIfNull(tab);
        tab.Parent = this;
        Tabs.Add(tab);
        SelectedTab = tab;
    }

    /// <inheritdoc />
    public async Task<bool> OpenWithCommandLineAsync(string commandLine, string title, TabLoadPhase phase, TabPlacement placement)
    {
        ArgumentNullException.ThrowIfNull(commandLine);
        if (placement == TabPlacement.NewOrFocusedWindow && Owner is { } owner)
        {
            return await owner.OpenWithCommandLineAsync(commandLine, title, phase, placement);
        }

        var tab = CreateTabViewModel(Guid.NewGuid());
        tab.CommandLine = commandLine;
        tab.SeedTitle(title);
        AddTab(tab);
        return await LaunchAsync(tab, phase);
    }

    /// <summary>Launches the tab's command line again, in place of its content.</summary>
    public Task RelaunchTabAsync(TabContentViewModelBase tab)
    {
        ArgumentNullException.ThrowIfNull(tab);
        tab.DetachDockableWindow();
        return LaunchAsync(tab, TabLoadPhase.Open);
    }

    /// <summary>Called when a tab's content failed to launch; the base removes the tab.</summary>
    public virtual void HandleContentLaunchFailed(TabContentViewModelBase tab)
    {
        ArgumentNullException.ThrowIfNull(tab);
        Logger.LogWarn($"[DockHost] The content of tab '{tab.Title}' failed to launch.");
        Remove(tab);
    }

    /// <summary>Creates the tab that <see cref="OpenWithCommandLineAsync"/> opens.</summary>
    protected virtual TabContentViewModelBase CreateTabViewModel(Guid id) => new(id);

    internal TabContentViewModelBase? FindTabByToken(Guid token) =>
        Tabs.FirstOrDefault(tab => tab.RegistrationToken == token);

    internal void Remove(TabContentViewModelBase tab)
    {
        var index = Tabs.IndexOf(tab);
        if (index < 0)
        {
            return;
        }

        Tabs.RemoveAt(index);
        tab.Parent = null;
        if (SelectedTab == tab)
        {
            // The neighbour that takes the removed tab's place is selected, or the last tab.
            SelectedTab = Tabs.Count == 0 ? null : Tabs[Math.Min(index, Tabs.Count - 1)];
        }
    }

    private async Task<bool> LaunchAsync(TabContentViewModelBase tab, TabLoadPhase phase)
    {
        var token = Guid.NewGuid();
        tab.RegistrationToken = token;

        IDockableWindow? window;
        try
        {
            window = await DockableWindowFactory.LaunchAsync(token, tab.CommandLine, phase);
        }
        catch (Exception exception)
        {
            Logger.LogError($"[DockHost] The content of tab '{tab.Title}' could not be launched.", exception);
            window = null;
        }

        // A later launch of the same tab has replaced this one.
        if (tab.RegistrationToken != token)
        {
            return false;
        }

        if (window is null)
        {
            HandleContentLaunchFailed(tab);
            return false;
        }

        tab.AttachDockableWindow(window);
        HostWindow?.Dock(window);
        return true;
    }
}
