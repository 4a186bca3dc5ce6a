/*
 * Response to adding automation rules: a list of statuses and the rule ids that were assigned.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AddAutomationRulesResponseDto
{
    public List<AutomationActionStatusDto> Statuses { get; set; } = new();
    public List<uint> AssignedRuleIds { get; set; } = new();
}
