/*
 * Declares three small value sets: audio start and stop, configuration-load outcomes, and create,
 * update and destroy operations.
 */
namespace ValbeLia;

public enum AudioOperation
{
    Start,
    Stop
}

public enum LoadConfigurationOutcome
{
    Success,
    Failed,
    Unlicensed
}

public enum CrudOperation
{
    Create,
    Update,
    Destroy
}
