/*
 * Names the file a share dialog works on, as either a local path or a drive file ID. The private
 * constructor leaves the two factories as the only way to build one, and each sets exactly one of
 * the two.
 */
using OfficeSuite.MSConnect.Data;

namespace QuareFen.Presentation.Sharing;

public sealed record ShareFileRequest
{
    private readonly string? localFilePath;
    private readonly FileId? driveFileId;

    private ShareFileRequest(string? localFilePath, FileId? driveFileId)
    {
        this.localFilePath = localFilePath;
        this.driveFileId = driveFileId;
    }

    public string? LocalFilePath => localFilePath;

    public FileId? DriveFileId => driveFileId;

    public static ShareFileRequest ForLocalFile(string path)
    {
        // Empty and null paths throw here.
        ArgumentException.ThrowIfNullOrEmpty(path);
        return new ShareFileRequest(path, null);
    }

    public static ShareFileRequest ForDriveFile(FileId fileId)
    {
        ArgumentNullException.ThrowIfNull(fileId);
        return new ShareFileRequest(null, fileId);
    }
}
