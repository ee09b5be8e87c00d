namespace QuareFen.Docking.Shared;

/// <summary>
/// Why a tab's content is being loaded; the window factory hands it to the content it launches.
/// </summary>
public enum TabLoadPhase
{
    /// <summary>The user opens the document now.</summary>
    Open,

    /// <summary>A document kept from an earlier session is being restored.</summary>
    RestorePersisted
}
