namespace QuareFen.Presentation.CloudFiles;

using OfficeSuite.MSConnect.Data;

/// <summary>
/// A failed cloud file load: what failed, and for server failures the error code the server
/// sent back.
/// </summary>
public sealed record CloudFilesFailure(CloudFailureKind Kind, ApiErrorCode? Code = null);
