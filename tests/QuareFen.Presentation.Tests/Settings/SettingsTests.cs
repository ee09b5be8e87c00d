/*
 * Tests change tracking of single settings, writing changed settings back through SourceUpdater,
 * and lazy page creation in a settings category. ChangeTracking holds a value and its last
 * accepted value. SourceUpdater calls a registered writer only for trackings that differ from
 * their accepted value, then accepts them. A failed write accepts nothing.
 */
using QuareFen.Presentation.Settings;

namespace QuareFen.Presentation.Tests.Settings;

public sealed class SettingsTests
{
    [Fact]
    public async Task OnlyChangedSettingsAreWrittenBackInOrderAndThenAccepted()
    {
        var language = new ChangeTracking<string?>(null);
        var zoom = new ChangeTracking<int>(100);
        var theme = new ChangeTracking<string>("Light");
        var written = new List<object>();
        var updater = new SourceUpdater();
        // Each writer receives the context object passed to UpdateSourceAsync, here "settings",
        // and records "context:value".
        updater.Add(language, (context, _) => Write(context, language.Value!));
        updater.Add(zoom, (context, _) => Write(context, zoom.Value));
        updater.Add(theme, (context, _) => Write(context, theme.Value));
        Task Write(object context, object value)
        {
            written.Add($"{context}:{value}");
            return Task.CompletedTask;
        }

        theme.Value = "Dark";
        zoom.Value = 120;
        // Setting zoom back to its accepted 100 leaves it unchanged, so its writer is never
        // called.
        zoom.Value = 100;
        Assert.True(updater.HasChanges());
        // Changed after HasChanges was checked, yet still written, so changes are read when
        // UpdateSourceAsync runs.
        language.Value = "de";
        await updater.UpdateSourceAsync("settings", CancellationToken.None);

        // Writes follow registration order (language before theme), not the order the values
        // changed in, where theme came first.
        Assert.Equal(["settings:de", "settings:Dark"], written);
        Assert.False(updater.HasChanges());
        theme.Value = "Light";
        // RejectChanges restores the last accepted value "Dark", written back above, not the
        // constructor's "Light".
        theme.RejectChanges();
        Assert.Equal("Dark", theme.Value);
    }

    [Fact]
    public async Task AFailedWriteLeavesItsSettingAndTheRestChanged()
    {
        // The initializer sets Value after construction with 1, so both trackings start out
        // changed.
        var first = new ChangeTracking<int>(1) { Value = 2 };
        var second = new ChangeTracking<int>(1) { Value = 2 };
        var trackings = new ChangeTrackingCollection { first, second };
        var updater = new SourceUpdater();
        // This writer throws synchronously rather than returning a faulted task; the exception
        // still reaches the caller.
        updater.Add(first, (_, _) => throw new IOException());
        updater.Add(second, (_, _) => Task.CompletedTask);

        await Assert.ThrowsAsync<IOException>(() => updater.UpdateSourceAsync(new object(), CancellationToken.None));

        // Neither tracking is accepted after the failure, so both stay in SelectOnlyChanged, in
        // collection order.
        Assert.Equal([first, second], trackings.SelectOnlyChanged());
    }

    [Fact]
    public async Task ACategoryCreatesAndLoadsItsPageOnceAndActivatesItEachTime()
    {
        var page = new Page();
        var created = 0;
        // The factory counts its calls, to show the page is created only once.
        var category = new SettingsCategoryDefinition<string>("General", () =>
        {
            created++;
            return page;
        });
        Assert.False(category.IsViewModelCreated);

        await category.ActivateAsync(CancellationToken.None);
        await category.DeactivateAsync(CancellationToken.None);
        await category.ActivateAsync(CancellationToken.None);

        Assert.Equal(1, created);
        // LoadAsync runs once, before the first activation; later activations skip it.
        Assert.Equal(["load", "activate", "deactivate", "activate"], page.Calls);
    }

    /// <summary>
    /// Records the lifecycle calls the category makes. ValidateAsync and UpdateSourceAsync throw so
    /// any call to them fails the test.
    /// </summary>
    private sealed class Page : ISettingsPageViewModel
    {
        public List<string> Calls { get; } = [];
        public Task LoadAsync(CancellationToken cancellationToken) => Call("load");
        public Task ActivateAsync(CancellationToken cancellationToken) => Call("activate");
        public Task DeactivateAsync(CancellationToken cancellationToken) => Call("deactivate");
        public Task<bool> ValidateAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task UpdateSourceAsync(object context, CancellationToken cancellationToken) => throw new NotSupportedException();
        private Task Call(string name) { Calls.Add(name); return Task.CompletedTask; }
    }
}
