/*
 * One instance with its assigned licenses; in AssignedLicenseDto only CreatedAt and QUANTITIES are
 * non-nullable, and QUANTITIES starts as an empty dictionary.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InstanceLicenseDto
    {
        public long? InstanceId { get; set; }
        public string? Name { get; set; }
        public string? GrpcUri { get; set; }
        public List<AssignedLicenseDto>? AssignedLicenses { get; set; }
    }

    public class AssignedLicenseDto
    {
        public long? Id { get; set; }
        public string? LICENSE_ID { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public IReadOnlyDictionary<string, int> QUANTITIES { get; set; } = new Dictionary<string, int>();
    }
}
