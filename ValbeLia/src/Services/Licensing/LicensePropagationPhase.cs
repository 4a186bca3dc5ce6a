/*
 * Tracks a license propagation run; Idle is the default value.
 */
namespace ValbeLia.Services.Licensing;

public enum LicensePropagationPhase { Idle, Running, Completed, Failed }
