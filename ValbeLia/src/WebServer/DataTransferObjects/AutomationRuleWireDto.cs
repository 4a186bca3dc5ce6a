/*
 * Holds one automation rule as serialized JSON text, which defaults to empty.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AutomationRuleWireDto
{
    public string RuleJson { get; set; } = "";
}
