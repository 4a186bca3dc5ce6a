namespace ValbeLia.Services.Licensing;

/// <summary>A per-core item assigned beyond what is licensed.</summary>
public sealed record LicenseItemOverage(string Item, int Assigned, int Licensed);
