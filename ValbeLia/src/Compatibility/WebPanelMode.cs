namespace ValbeLia.Compatibility;

/// <summary>
/// How the Archer client behaves with respect to the web panel it is associated with.
/// </summary>
/// <remarks>
/// <para>
/// Archer systems ship a legacy panel (usually the QuameniaV3 desktop UI served from an
/// external host named <c>webPanelUrl</c>). Newer Archer derivatives (AI-Core) may also
/// host their own panel on the Core side. Modelling the two cases separately lets us
/// report "nothing to check" vs "something to check" for the client<->Core link in a
/// certification run.
/// </para>
/// <para>
/// <see cref="Unknown"/> is used for backwards compatibility with callers (including
/// pre-existing tests) that have not yet opted into panel awareness. Passing
/// <see cref="Unknown"/> through <see cref="ContractAssessment"/> must not change any
/// drift reports relative to the pre-panel behaviour.
/// </para>
/// </remarks>
public enum WebPanelMode
{
    /// <summary>
    /// No panel classification was made. This preserves the previous behaviour and is
    /// never set by the service's default <see cref="Client"/>.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Archer is served by an external <c>webPanelUrl</c> panel (the legacy QuameniaV3 UI).
    /// The Core implementing the gRPC interface has no panel and must not report drifts
    /// on the legacy panel channel because it never claims to host one.
    /// </summary>
    Legacy = 1,

    /// <summary>
    /// Archer has its own self-hosted panel (e.g. the AI-Core flavour). The compliance
    /// tooling must therefore flag drift on every panel-related channel, because the
    /// self-hosted panel contract is an additional channel that has to be implemented
    /// in lockstep with the gRPC contract.
    /// </summary>
    SelfHosted = 2
}
