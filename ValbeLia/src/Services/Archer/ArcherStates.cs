namespace ValbeLia.Services.Archer;

/// <summary>The steps of an Archer firmware update, in the order they run, and how it ended.</summary>
public enum ArcherFirmwareState
{
    Preparing,
    Downloading,
    Uploading,
    Installing,
    Restarting,
    Succeeded,
    Failed
}

/// <summary>The steps of an Archer network change, and how it ended.</summary>
public enum ArcherNetworkChangePhase
{
    Applying,
    Reconnecting,
    Confirmed,
    Reverted,
    Failed
}
