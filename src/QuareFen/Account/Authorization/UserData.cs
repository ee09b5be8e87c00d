namespace QuareFen.Account.Authorization;

/// <summary>
/// What signs an account in on the drive's website.
/// </summary>
/// <param name="ExchangeCode">A one-time code the drive made for the account.</param>
/// <param name="Account">The account signed in.</param>
public sealed record UserData(string ExchangeCode, string Account);
