/*
 * Grades a license pool from Ok through Low to Exhausted.
 */
namespace ValbeLia.Services.Licensing;

public enum PoolPressure
{
    Ok,

    Low,

    Exhausted
}
