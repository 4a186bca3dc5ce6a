namespace ValbeLia.Services.Licensing;

/// <summary>How far a license push to the Quamenia instances has come.</summary>
public readonly record struct LicensePushProgress(int Processed, int Delivered, int Failed, int Skipped);
