/*
 * Lists an instance and its assigned licenses. Each license has a creation time and a per-name
 * quantity map, which is empty by default.
 */
using System;
using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects;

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
