namespace QuareFen.MSConnect.Data;

/// <summary>
/// Whether the account is in a win-back period, offered a return to a paid edition it left.
/// </summary>
public interface IWinbackStatus
{
    /// <summary>Whether the account is in a win-back period.</summary>
    bool IsInWinback { get; }
}
