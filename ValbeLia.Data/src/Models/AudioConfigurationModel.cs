/*
 * Names an audio configuration of an Ather instance, groups its four kinds of stream collections,
 * and derives a URL-style slug from the configuration name.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace ValbeLia.Models {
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

        public ICollection<InboundStreamModel> InboundStreamItems { get; set; }
        public ICollection<OutboundStreamModel> OutboundStreamItems { get; set; }
        public ICollection<InputDeviceAudioStreamModel> InputDeviceAudioStreamItems { get; set; }
        public ICollection<OutputDeviceAudioModel> OutputDeviceAudioItems { get; set; }

        [Required]
        public required InstanceType InstanceType { get; set; }

        public string GenerateSlug()
		{
			// An empty name throws rather than producing an empty slug.
			if(ConfigurationName.Length == 0) {
				throw new Exception("GenerateSlug requires ConfigurationName");
			}
			// Each run of non-word characters becomes one dash, then the result is lowercased:
			// "Main Stage 1" gives "main-stage-1", and "Mix!" gives "mix-".
			string str = Regex.Replace(ConfigurationName, "\\W+", "-").Replace("--", "-").ToLower();
			return str;
		}
    }
}
