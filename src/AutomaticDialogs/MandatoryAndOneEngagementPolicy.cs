using QuareFen.Core.Contracts.Interfaces;
using System.Runtime.CompilerServices;

namespace QuareFen.Presentation.AutomaticDialogs;
#pragma warning disable WMC10004

public sealed class MandatoryAndOneEngagementPolicy : IStartupPromptPolicy
{
	private readonly ILogger logger;

	public MandatoryAndOneEngagementPolicy
	(
		ILogger logger
	)
	{
		ArgumentNullException.ThrowIfNull(logger);
		this.logger = logger;
	}

	public async Task<IReadOnlyList<IStartupPrompt>> SelectAsync
	(
		IReadOnlyList<IStartupPrompt> candidates,
		CancellationToken cancellation
	)
	{
		ArgumentNullException.ThrowIfNull(candidates);

		var selected = new List<IStartupPrompt>();
		var engagementTaken = false;

		foreach (var candidate in candidates)
		{
			// Checked before each candidate because IsDueAsync may await.
			cancellation.ThrowIfCancellationRequested();

			// at most one additional dialog per occasion
			if (candidate.Kind == StartupPromptKind.Engagement && engagementTaken)
			{
				continue;
			}

			if (!await this.IsDueAsync(candidate, cancellation))
			{
				continue;
			}

			// A mandatory prompt ends the selection: later candidates are never asked, and earlier
			// engagement and other non-critical picks are dropped. Example: [Critical, Engagement,
			// Mandatory, Critical] gives [Critical, Mandatory].
			if (candidate.Kind == StartupPromptKind.Mandatory)
			{
				// a required dialog owns the occasion, next to the critical ones only
				selected.RemoveAll(prompt => prompt.Kind != StartupPromptKind.Critical);
				selected.Add(candidate);
				break;
			}

			selected.Add(candidate);
			// Only a due engagement prompt uses up the one slot; one that was not due lets the
			// next try.
			engagementTaken |= candidate.Kind == StartupPromptKind.Engagement;
		}

		return selected;
	}

	// A dialog whose decision fails must not decide against the others: the other eligible dialogs
	// still get their chance, exactly as they would if this one were absent.
	private async Task<bool> IsDueAsync(IStartupPrompt candidate, CancellationToken cancellation)
	{
		try
		{
			// Only the selection's cancellation passes through; any other exception, a cancellation
			// of the candidate's own included, counts as not due.
			return await candidate.IsDueAsync(cancellation);
		}
		catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
		{
			// the selection, not this dialog, has to propagate the cancellation
			throw;
		}
		catch (Exception ex)
		{
			this.logger.LogError($"[StartupPrompts] {candidate.GetType().Name} could not decide whether it is due; it is not shown.", ex);
			return false;
		}
	}
}
