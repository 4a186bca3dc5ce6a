/*
 * An immutable snapshot of why a core refuses this Admin: when it started, transport security,
 * auth mode, controller and trusted CAs.
 */
using System;
using System.Collections.Generic;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

public sealed record CoreAccessDenial(
    DateTimeOffset Since,
    bool CredentialsRefused,
    bool Tls,
    bool Verified,
    GrpcAuthMode Mode,
    CoreControllerDto Controller,
    IReadOnlyList<TrustedCaDto> TrustedCas);
