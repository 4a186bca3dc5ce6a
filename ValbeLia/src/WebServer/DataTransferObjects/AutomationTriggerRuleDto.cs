/*
 * Request that names, by id, the automation rule to trigger.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AutomationTriggerRuleDto
{
    public uint RuleId { get; set; }
}
