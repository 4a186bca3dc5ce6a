/*
 * Passes autoscale alerts to SystemEventMonitor and tags raised conditions and one-off events with
 * the Autoscale category. A condition raised under an id is cleared later by that same id.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Autoscale;

public sealed class SystemEventAlerts : IAdminAlerts
{
    private readonly SystemEventMonitor _monitor;

    public SystemEventAlerts(SystemEventMonitor monitor)
    {
        _monitor = monitor;
    }

    public Task RaiseAsync(string conditionId, SystemEventSeverity severity, string title, string detail, CancellationToken ct)
    {
        return _monitor.RaiseAdminCondition(conditionId, severity, SystemEventCategory.Autoscale, title, detail, ct);
    }

    public Task ClearAsync(string conditionId, CancellationToken ct)
    {
        // Clears by id alone, without passing a category.
        return _monitor.ClearAdminCondition(conditionId, null, ct);
    }

    public Task EventAsync(SystemEventSeverity severity, string title, string detail, CancellationToken ct)
    {
        return _monitor.RecordAdminEvent(severity, SystemEventCategory.Autoscale, title, detail, ct);
    }
}
