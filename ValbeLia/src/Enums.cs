/*
 * Small enums naming CRUD operations, audio start and stop, and configuration load outcomes.
 */
namespace ValbeLia;

public enum CrudOperation
{
    Create,
    Update,
    Destroy
}

public enum AudioOperation
{
    Start,
    Stop
}

public enum LoadConfigurationOutcome { Success, Failed, Unlicensed }
