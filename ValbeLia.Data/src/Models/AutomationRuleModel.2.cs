using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

//Modelling the core automation rules, stored as a JSON definition.
public class AutomationRuleModel
{
    /// <summary>
    /// Unlike most models here, Id lacks the required modifier. JSON must still contain the key.
    /// </summary>
    [JsonRequired]
    public long? Id { get; set; }
    public bool Enabled { get; set; } = true;
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    /// <summary>
    /// Stored as raw JSON text. Nothing in the model checks that it parses.
    /// </summary>
    [Required]
    public required string RuleDefinitionJson { get; set; }
}
