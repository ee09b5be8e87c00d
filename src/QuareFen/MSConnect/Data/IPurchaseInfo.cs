namespace QuareFen.MSConnect.Data;

/// <summary>
/// The details of the last purchase the account returned.
/// </summary>
public interface IPurchaseInfo
{
}
