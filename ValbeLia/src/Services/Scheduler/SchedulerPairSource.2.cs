/*
 * Names how a scheduler pair arose: duplex stream, party line, or manual entry.
 */
namespace ValbeLia.Services.Scheduler;

public enum SchedulerPairSource
{
    DuplexStream,

    PartyLine,

    Manual
}
