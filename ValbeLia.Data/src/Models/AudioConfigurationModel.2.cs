/*
 * Describes a named audio configuration tied to one instance through AtherInstanceModelId. It
 * carries its inbound, outbound, input-device and output-device stream collections, and can derive
 * a lowercase dash-separated slug from ConfigurationName.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;
using System.Text.RegularExpressions;

namespace ValbeLia.Models;

public class AudioConfigurationModel
{
    [JsonRequired]
    public required long? Id { get; set; }
    [Required]
    [MaxLength(100)]
    public required string ConfigurationName { get; set; }
    [Required]
    public required long AtherInstanceModelId { get; set; }

    public string Slug { get; set; }
    //navigation
    public ICollection<InboundStreamModel> InboundStreamItems { get; set; }
    public ICollection<OutboundStreamModel> OutboundStreamItems { get; set; }
    public ICollection<InputDeviceAudioStreamModel> InputDeviceAudioStreamItems { get; set; }
    public ICollection<OutputDeviceAudioModel> OutputDeviceAudioItems { get; set; }
   
    [Required]
    public required InstanceType InstanceType { get; set; }

    /// <summary>
    /// Returns the slug without assigning it to Slug, so callers must store it themselves; an empty
    /// ConfigurationName throws.
    /// </summary>
    public string? GenerateSlug()
    {
        //Strip out punctuation
         if (this.ConfigurationName.Length == 0)
        {
            throw new Exception("GenerateSlug requires ConfigurationName");
        }
        // Each non-word character or '+' becomes '-', one pass halves doubled dashes, then the
        // text is lowercased; e.g. "Main Stage!" gives "main-stage-", keeping the trailing dash.
        return Regex.Replace(ConfigurationName, @"[\W+]", "-").Replace("--", "-").ToLower();
        

    }

   

}
