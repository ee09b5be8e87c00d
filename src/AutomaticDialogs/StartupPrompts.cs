using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Shows the startup dialogs once. The single <see cref="StartupOccasion"/> claim gates the whole sequence, the policy
/// picks which prompts are due, and every due prompt is shown in its order under one <see cref="IAutomaticDialogLock"/>,
/// so no other automatic dialog can open over a startup prompt.
/// </summary>
public sealed class StartupPrompts
{
    private readonly StartupOccasion occasion;
    private readonly IAutomaticDialogs automaticDialogs;
    private readonly Func<IEnumerable<IStartupPrompt>> prompts;
    private readonly IStartupPromptPolicy policy;
    private readonly ITestConfiguration testConfiguration;
    private readonly ILogger logger;

    public StartupPrompts(
        StartupOccasion occasion,
        IAutomaticDialogs automaticDialogs,
        Func<IEnumerable<IStartupPrompt>> prompts,
        IStartupPromptPolicy policy,
        ITestConfiguration testConfiguration,
        ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(occasion);
        ArgumentNullException.ThrowIfNull(automaticDialogs);
        ArgumentNullException.ThrowIfNull(prompts);
        ArgumentNullException.ThrowIfNull(policy);
        ArgumentNullException.ThrowIfNull(testConfiguration);
        ArgumentNullException.ThrowIfNull(logger);

        this.occasion = occasion;
        this.automaticDialogs = automaticDialogs;
        this.prompts = prompts;
        this.policy = policy;
        this.testConfiguration = testConfiguration;
        this.logger = logger;
    }

    /// <summary>
    /// Shows the startup dialogs once, or shows none. Losers of the claim, automation test mode, nothing due, a lock
    /// that is not granted, or a cancellation end without showing anything. A prompt that fails is logged and the next
    /// one is offered; a prompt that is canceled abandons the sequence.
    /// </summary>
    public async Task RunAsync(CancellationToken cancellation)
    {
        // Only the first caller to claim the occasion goes on, so a second window opening during
        // startup cannot show the prompts twice.
        if (!occasion.TryClaim())
        {
            logger.LogDebug("[StartupPrompts] The startup is claimed already; this window shows no startup prompts.");
            return;
        }

        // Test runs are checked after the claim, so a test launch still takes the claim and no
        // other window shows the prompts either.
        if (!testConfiguration.AutomationTestMode.PostLoadActionsEnabled)
        {
            logger.LogInfo("[StartupPrompts] Automation test mode has the post-load actions off; this launch shows no startup prompts.");
            return;
        }

        // The factory is enumerated once into a list, so the policy and the count in the log see
        // the same candidates.
        IReadOnlyList<IStartupPrompt> candidates = prompts().ToList();
        IReadOnlyList<IStartupPrompt> due;
        try
        {
            due = await policy.SelectAsync(candidates, cancellation);
        }
        catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
        {
            return;
        }

        logger.LogDebug($"[StartupPrompts] {due.Count} of {candidates.Count} startup prompts are due.");
        if (due.Count is 0)
        {
            return;
        }

        using IAutomaticDialogLock dialogLock = await automaticDialogs.LockAsync(cancellation, nameof(StartupPrompts));
        if (!dialogLock.IsGranted)
        {
            return;
        }

        foreach (IStartupPrompt prompt in due)
        {
            // Checked between prompts, so a cancellation ends the run without opening the next
            // dialog.
            if (cancellation.IsCancellationRequested)
            {
                return;
            }

            try
            {
                await prompt.ShowAsync(dialogLock, cancellation);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception exception)
            {
                logger.LogError($"[StartupPrompts] {prompt.GetType().Name} failed; the next startup prompt is shown.", exception);
            }
        }
    }
}
