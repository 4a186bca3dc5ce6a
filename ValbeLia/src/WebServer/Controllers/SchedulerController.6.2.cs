/*
 * Turns the scheduler event bindings stored for one event into transfer objects for the API.
 * ListBindingDtosAsync fetches the binding models from _serviceManager and converts each through
 * MapBindingDto. It then writes one diagnostic line to the console before returning the list.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.Models.Scheduler;

namespace ValbeLia.WebServer.Controllers;

[Route("api/[controller]/[Action]")]
public partial class SchedulerController : ControllerBase
{
    /// <summary>
    /// Builds a new DTO and copies each field across one-to-one, with no validation or conversion;
    /// the only renamed field is MaximalTotalValue, which appears as Max. A null binding would
    /// throw a NullReferenceException on the first property read.
    /// </summary>
    private static SchedulerEventBindingDto MapBindingDto(ValbeLia.Models.Scheduler.SchedulerEventBindingModel binding)
    {
        return new SchedulerEventBindingDto
        {
            Id = binding.Id,
            SchedulerEventModelId = binding.SchedulerEventModelId,
            SchedulerRecurrenceRuleModelId = binding.SchedulerRecurrenceRuleModelId,
            IntervalCount = binding.IntervalCount,
            OccurrenceMaterializeDayCount = binding.OccurrenceMaterializeDayCount,
            Max = binding.MaximalTotalValue,
            ParticipantMinimumCount = binding.ParticipantMinimumCount,
            ParticipantMaximumCount = binding.ParticipantMaximumCount,
            ExclusiveEventEnabled = binding.ExclusiveEventEnabled,
            LuckyRaffleEnabled = binding.LuckyRaffleEnabled,
            AutoSettlementEnabled = binding.AutoSettlementEnabled,
            AutoSettlementDayOfMonth = binding.AutoSettlementDayOfMonth,
            VisibleToNonParticipants = binding.VisibleToNonParticipants,
            OccurrencePreview = binding.OccurrencePreview,
            SwimlaneKey = binding.SwimlaneKey,
            ColorKey = binding.ColorKey,
            IconKey = binding.IconKey,
            ReminderEnabled = binding.ReminderEnabled,
            ReminderBeforeMinutesCsv = binding.ReminderBeforeMinutesCsv,
            ExtensionJson = binding.ExtensionJson
        };
    }

    private async Task<List<SchedulerEventBindingDto>> ListBindingDtosAsync(long eventId)
    {
        // The service decides which bindings belong to eventId; this method only converts them.
        List<ValbeLia.Models.Scheduler.SchedulerEventBindingModel> bindings = await _serviceManager.ListSchedulerEventBindingsAsync(eventId);
        List<SchedulerEventBindingDto> result = new List<SchedulerEventBindingDto>();
        // Converting in a loop keeps the order in which the service returned the bindings.
        foreach (ValbeLia.Models.Scheduler.SchedulerEventBindingModel binding in bindings)
        {
            result.Add(MapBindingDto(binding));
        }
        // The endpoint label is a fixed text, whoever calls this method. When the service returns
        // zero bindings, the line reads resultType=EmptyBindingList and the caller gets an empty
        // list, not null.
        Console.WriteLine($"[SchedulerBindingLoadDiagnostic] source=EventBindings endpoint=SchedulerController.DetailAsync eventId={eventId} bindingCount={result.Count} resultType={(bindings.Count > 0 ? "ExistingBinding" : "EmptyBindingList")}");
        return result;
    }
}
