/*
 * Lists the states a core update reports, with Preparing as the default value.
 */
using System.Collections.Concurrent;

namespace ValbeLia.Services.Updates;

public enum CoreUpdateState
{
    Preparing,

    Downloading,

    Uploading,

    Installing,

    Restarting,

    Succeeded,

    Failed,

    ManualUpdateRequired,

    DockerUpdateRequired
}
