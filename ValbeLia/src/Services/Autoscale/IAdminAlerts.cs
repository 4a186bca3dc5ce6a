/*
 * Declares the alerts the autoscale services raise. RaiseAsync opens a condition under an id with
 * a severity, title and detail, and ClearAsync closes it by the same id. EventAsync records a
 * one-off event with no condition to clear.
 */
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using SystemEventSeverity = ValbeLia.Models.Enums.SystemEventSeverity;
using SystemEventCategory = ValbeLia.Models.Enums.SystemEventCategory;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Notifications;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.Autoscale;

public interface IAdminAlerts
{
    Task RaiseAsync(string conditionId, SystemEventSeverity severity, string title, string detail, CancellationToken ct);

    Task ClearAsync(string conditionId, CancellationToken ct);

    Task EventAsync(SystemEventSeverity severity, string title, string detail, CancellationToken ct);
}
