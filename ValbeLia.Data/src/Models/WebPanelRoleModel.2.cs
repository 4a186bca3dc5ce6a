/*
 * Names a web-panel role within an audio network configuration, with an optional instance-level
 * configuration link and an admin flag that defaults to false.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    public class WebPanelRoleModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long AudioNetworkConfigurationModelId { get; set; }

        public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        [Required]
        [MaxLength(100)]
        public required string Name { get; set; }

        [Required]
        public bool IsAdmin { get; set; } = false;
    }
}
