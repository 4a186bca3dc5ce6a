/*
 * Update body for an HTTP auth profile: required JSON definition and optional Enabled flag.
 */
using ValbeLia.Core.Http;
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class HttpAuthProfileUpdateDto
    {
        public required string ProfileDefinitionJson { get; set; }
        public bool? Enabled { get; set; }
    }
}
