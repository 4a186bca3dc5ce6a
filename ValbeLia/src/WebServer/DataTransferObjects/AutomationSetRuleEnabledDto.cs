/*
 * Request that names an automation rule by id and gives its desired enabled state.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AutomationSetRuleEnabledDto
{
    public uint RuleId { get; set; }
    public bool Enabled { get; set; }
}
