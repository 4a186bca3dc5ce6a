/*
 * Declares licensing enums: where an entitlement came from, which sources to consult, and the
 * policy for virtual machines.
 */
using Microsoft.Extensions.Options;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

public enum EntitlementSource
{
    None,
    CustomField,
    Feature,
    Override
}

public enum EntitlementSourceMode
{
    Auto,
    FeaturesOnly,
    CustomFieldsOnly
}

public enum VmPolicy { Allow, Block, AllowWithFlag }
