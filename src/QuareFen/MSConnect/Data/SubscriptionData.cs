namespace QuareFen.MSConnect.Data;

/// <summary>A subscription the account holds.</summary>
public sealed record SubscriptionData;

/// <summary>A subscription of the account that is about to expire.</summary>
public sealed record ExpiringSubscriptionData;

/// <summary>A subscription of the account that has expired.</summary>
public sealed record ExpiredSubscriptionData;
