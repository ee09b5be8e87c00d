/*
 * Tests how tabs respond when their editor process exits. After a clean exit, the tab and its
 * recovery record go. A crash at or past the minimum uptime relaunches with a crash switch; a
 * sooner crash leaves the tab marked crashed. Crashes during attachment or closing are covered, as
 * are the crashed-tab close choices, crash reports, pinned guests and the open-document locator.
 * The last two theories pin down how CrashRelaunchArguments adds and removes the switch in a
 * command line string. TabsHost's editors record launches and let a test end a process with an
 * exit code and an uptime.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using QuareFen.Presentation.TabbedWindows;
using QuareFen.Windows.CommandLine;

namespace QuareFen.Presentation.Tests.TabbedWindows;

public sealed class CrashAwareTabsTests : IDisposable
{
    /// <summary>
    /// Uptimes in these tests are stated relative to this minimum.
    /// </summary>
    private static readonly TimeSpan Minimum = CrashAwareWindowsListViewModel.CrashRelaunchMinimumUptime;
    private readonly TabsHost host = new();

    public void Dispose() => host.Dispose();

    [Fact]
    public async Task A_clean_exit_removes_the_tab_and_its_recovery_record()
    {
        var tab = await host.OpenAsync("Report.docx");
        Assert.Same(tab.DockableWindow, Assert.Single(host.Window.Docked));
        Assert.Single(host.Records.GetRecoverableFiles());

        // Exit code 0 counts as a clean exit, whatever the uptime.
        host.Editors.Exit(tab.DockableWindow!.ProcessId, 0, Minimum * 3);

        Assert.Empty(host.List.Tabs);
        Assert.Empty(host.Records.GetRecoverableFiles());
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(-1, false)]
    public async Task A_crash_after_the_minimum_uptime_relaunches_the_tab_and_a_sooner_one_marks_it_crashed(int ticksPastMinimum, bool relaunched)
    {
        var tab = await host.OpenAsync("Report.docx");
        var crashed = tab.DockableWindow!.ProcessId;

        // Ticks 0 means exactly the minimum, which still relaunches; one tick short marks the tab
        // crashed instead.
        host.Editors.Exit(crashed, 3, Minimum + TimeSpan.FromTicks(ticksPastMinimum));

        // The switch names the crashed process id.
        var crashSwitch = $"/crashed-guest-pid={crashed}";
        Assert.Same(tab, Assert.Single(host.List.Tabs));
        Assert.Equal(crashed, tab.CrashProcessId);
        Assert.Equal(!relaunched, tab.IsContentCrashed);
        if (relaunched)
        {
            // The relaunch names the crashed process, and the tab drops the switch once attached.
            Assert.EndsWith(crashSwitch, host.Editors.Launched[1].CommandLine);
            Assert.Same(host.Editors.Launched[1], tab.DockableWindow);
            Assert.DoesNotContain(crashSwitch, tab.CommandLine);
        }
        else
        {
            // No second editor is launched, so the tab has no window, but its command line still
            // carries the switch.
            Assert.Single(host.Editors.Launched);
            Assert.Null(tab.DockableWindow);
            Assert.EndsWith(crashSwitch, tab.CommandLine);
        }
    }

    [Fact]
    public async Task A_crash_before_the_window_attached_is_recorded_and_cancels_the_registration()
    {
        // Editors hold their windows, so OpenAsync stays pending until the exit below.
        host.Editors.HoldsWindows = true;
        var opening = host.OpenAsync("Report.docx");
        // The editor is recorded at launch, before OpenAsync completes.
        var crashed = host.Editors.Launched[0].ProcessId;

        host.Editors.Exit(crashed, 9, TimeSpan.FromSeconds(2));

        var tab = await opening;
        Assert.True(tab.IsContentCrashed);
        Assert.Equal(crashed, tab.CrashProcessId);
        Assert.Null(tab.DockableWindow);
        Assert.True(tab.SendCrashReportCommand.CanExecute(null));
    }

    [Fact]
    public async Task A_crash_while_the_host_is_closing_the_tab_just_removes_it()
    {
        var tab = await host.OpenAsync("Report.docx");
        var editor = host.Editors.Launched[0];

        // TryClose succeeds and asks the editor to close, but the tab stays until the process
        // exits.
        Assert.True(await tab.TryClose());
        Assert.True(editor.IsCloseRequested);
        Assert.Single(host.List.Tabs);

        // A crash code with enough uptime is not relaunched here, because the tab was already
        // closing.
        host.Editors.Exit(editor.ProcessId, 3, Minimum * 2);

        Assert.Empty(host.List.Tabs);
        Assert.Single(host.Editors.Launched);
    }

    [Theory]
    [InlineData(CrashedContentCloseChoice.Restore)]
    [InlineData(CrashedContentCloseChoice.Close)]
    [InlineData(CrashedContentCloseChoice.Cancel)]
    public async Task Closing_a_crashed_tab_asks_whether_to_restore_close_or_keep_it(CrashedContentCloseChoice choice)
    {
        var tab = await host.OpenAsync("Report.docx");
        // This crash leaves the tab crashed, not relaunched, as the launch counts below expect.
        host.Editors.Exit(tab.DockableWindow!.ProcessId, 3, TimeSpan.FromSeconds(10));
        host.Asker.CloseChoice = choice;

        var closed = await tab.TryClose();

        // The asker is called once and names the tab's document.
        Assert.Equal(new CrashedTabClose("Report.docx"), Assert.Single(host.Asker.Asked));
        Assert.Equal(choice == CrashedContentCloseChoice.Close, closed);
        Assert.Equal(choice == CrashedContentCloseChoice.Close, host.List.Tabs.Count == 0);
        Assert.Equal(choice != CrashedContentCloseChoice.Restore, tab.IsContentCrashed);
        // Restoring reloads the tab: a second editor is launched and its window attached.
        Assert.Equal(choice == CrashedContentCloseChoice.Restore ? 2 : 1, host.Editors.Launched.Count);
        Assert.Equal(choice == CrashedContentCloseChoice.Restore, tab.DockableWindow is not null);
    }

    [Fact]
    public async Task A_crashed_tab_sends_or_exports_its_crash_report()
    {
        var tab = await host.OpenAsync("Report.docx");
        var crashed = tab.DockableWindow!.ProcessId;
        host.Editors.Exit(crashed, 3, TimeSpan.FromSeconds(10));
        var archive = Path.Combine(host.Folder, "crash.zip");

        // Declining the save dialog saves nothing and keeps the report with the tab.
        await tab.ExportCrashReportCommand.ExecuteAsync(null);
        host.Asker.SavePath = archive;
        await tab.ExportCrashReportCommand.ExecuteAsync(null);
        tab.SendCrashReportCommand.Execute(null);

        // Each export asks once for the crashed process's report.
        Assert.Equal([new CrashReportFile(crashed), new CrashReportFile(crashed)], host.Asker.Asked);
        Assert.Equal(["crash.txt"], TabsHost.Entries(archive));
        // Sending runs in the background; this waits until the report reaches the inbox as 1.zip.
        host.WaitUntilSent(crashed);
        Assert.Equal(["crash.txt"], TabsHost.Entries(Path.Combine(host.Folder, "inbox", "1.zip")));
        // A sent report clears the crash id and the switch, and sending cannot run a second time.
        Assert.Null(tab.CrashProcessId);
        Assert.DoesNotContain("/crashed-guest-pid=", tab.CommandLine);
        Assert.False(tab.SendCrashReportCommand.CanExecute(null));
    }

    [Fact]
    public async Task A_pinned_guest_that_crashes_sends_its_reports_and_one_that_exits_cleanly_does_not()
    {
        Assert.True(await host.Windows.PinGuestAsync("/pinned"));
        // Two pins launch two guests, Launched[0] and Launched[1].
        Assert.True(await host.Windows.PinGuestAsync("/pinned"));

        host.Editors.Exit(host.Editors.Launched[0].ProcessId, 0, Minimum);
        host.Editors.Exit(host.Editors.Launched[1].ProcessId, 7, Minimum);

        host.WaitUntilSent(host.Editors.Launched[1].ProcessId);
        Assert.Contains("kind=Crash", File.ReadAllLines(Path.Combine(host.Folder, "inbox", "1.txt")));
        // Only the guest that exited with code 7 produced a report; the clean exit wrote no 2.txt.
        Assert.False(File.Exists(Path.Combine(host.Folder, "inbox", "2.txt")));
        Assert.Empty(host.List.Tabs);
    }

    [Fact]
    public async Task The_locator_finds_the_process_that_has_a_launched_document_open()
    {
        var tab = await host.OpenAsync("Report.docx");
        // The locator finds processes through the recovery records, which the open tab wrote for
        // Report.docx.
        var locator = new OpenDocumentLocator(new CommandLineFileKeyExtractor(), host.Records, host.Logger);

        var open = CommandLineArguments.Split(ArgumentsBuilder.GetOpenLocalFileArguments(Path.Combine(host.Folder, "Report.docx")));
        var other = CommandLineArguments.Split(ArgumentsBuilder.GetOpenLocalFileArguments(Path.Combine(host.Folder, "Other.docx")));

        Assert.Equal(tab.DockableWindow!.ProcessId, locator.FindProcessId(open));
        Assert.Equal(OpenDocumentLocator.NoProcess, locator.FindProcessId(other));
        // Arguments that yield no file key also give NoProcess.
        Assert.Equal(OpenDocumentLocator.NoProcess, locator.FindProcessId(["/unknown"]));
    }

    [Theory]
    [InlineData("", 7, "/crashed-guest-pid=7")]
    [InlineData("/open=\"a b\"", 7, "/open=\"a b\" /crashed-guest-pid=7")]
    [InlineData("/open=x /crashed-guest-pid=3 /name=y", 7, "/open=x /name=y /crashed-guest-pid=7")]
    public void The_crash_switch_replaces_any_earlier_one(string commandLine, int processId, string expected)
    {
        // An empty line gets the switch with no leading space. An earlier switch is removed, and
        // the new one goes at the end with the new id.
        Assert.Equal(expected, CrashRelaunchArguments.AppendTo(commandLine, processId));
    }

    [Theory]
    [InlineData("/crashed-guest-pid=5", "")]
    [InlineData("a /crashed-guest-pid=5 b", "a b")]
    [InlineData("a /crashed-guest-pid=5", "a")]
    [InlineData("/name=x/crashed-guest-pid=5 b", "/name=x/crashed-guest-pid=5 b")]
    [InlineData("/name=x/crashed-guest-pid=5 /crashed-guest-pid=6", "/name=x/crashed-guest-pid=5")]
    public void The_crash_switch_is_removed_only_where_it_starts_an_argument(string commandLine, string expected)
    {
        // "/name=x/crashed-guest-pid=5" keeps its text because the switch does not start an
        // argument. A removed switch takes one separating space with it.
        Assert.Equal(expected, CrashRelaunchArguments.RemoveFrom(commandLine));
    }
}
