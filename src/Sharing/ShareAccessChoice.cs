using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.Sharing;

/// <summary>
/// The access chosen for a shared document.
/// </summary>
public sealed class ShareAccessChoice
{
    /// <summary>
    /// The access is kept as given and never changes afterwards.
    /// </summary>
    public ShareAccessChoice(ShareAccess access)
    {
        Access = access;
    }

    public ShareAccess Access
    {
        get;
    }
}

/// <summary>
/// An item of the cloud that is about to be shared. It is a drive file or a drive folder, and
/// <see cref="IsFolder"/> tells which. <see cref="Name"/> is the item's name.
/// </summary>
public sealed record ShareCloudItemRequest(FileId DriveFileId, string Name, bool IsFolder);
