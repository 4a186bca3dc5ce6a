using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// Local panel password store, keyed by surface <c>UserName</c>. Set via the mobile API;
/// verified by the configurator's <c>panel_authenticate</c> handler. Standalone (no partition FK).
/// </summary>
public class PanelUserModel
{
    /// <summary>Primary key.</summary>
    [Key]
    public Guid Id { get; set; }

    /// <summary>Surface identity (panel <c>UserName</c>); unique index.</summary>
    [Required, MaxLength(64)]
    public required string Username { get; set; }

    /// <summary>Display name shown on the panel.</summary>
    [Required, MaxLength(128)]
    public required string DisplayName { get; set; }

    /// <summary>
    /// Operator-applied metadata bucket. JSON object stored verbatim;
    /// the server does not parse, interpret, or propagate values. Available
    /// to external policy layers reading the configuration via the
    /// shared configuration depot. Frontends present this as a key-value grid.
    /// </summary>
    [MaxLength(4000)]
    public string? Tags { get; set; }

    /// <summary>Credential source: local password row, LDAP, or directory manager.</summary>
    public WebPanelUserAuthSource AuthSource { get; set; }

    /// <summary>
    /// True = a blank password is a valid credential (server grants recover-mode
    /// read-only admin when a LOCAL record exists with a blank password). Also
    /// drives the small "*" hint on pick lists. False (default) = blank password
    /// is rejected; the user can only get in via admin recovery on another user.
    /// LOCAL source only; ignored/cleared for LDAP.
    /// </summary>
    public bool AllowEmptyPassword { get; set; }

    /// <summary>
    /// Legacy SHA-256 hex credential. Retained so pre-Argon2id rows remain valid;
    /// rewritten to <see cref="LocalPasswordEnvelopeProtector"/> when the password changes.
    /// </summary>
    [MaxLength(255)]
    public string? PasswordHash { get; set; }

    /// <summary>Stamp updated on every successful local credential mutation; invalidates recovery tokens.</summary>
    public long? PasswordChangedAt { get; set; }

    /// <summary>
    /// 6-digit number (stringified) emailed when the user taps "Forgot Password".
    /// Cleared on successful reset or consumption of this user's step-2 setup code.
    /// </summary>
    [MaxLength(500)]
    public string? ResetCode { get; set; }

    /// <summary>
    /// True after recovery mode issues an unconsumed visible setup code. Authentication
    /// stays rejected until one-step setup or recover-mode confirm stores a new password.
    /// Cleared by <see cref="UserStore.UpdatePassword"/>.
    /// </summary>
    public bool NeedsSetup { get; set; }

    /// <summary>Unix ms — creation audit timestamp.</summary>
    public long CreatedAt { get; set; }

    /// <summary>Unix ms — last successful login (0 if never).</summary>
    public long? LastLoginAt { get; set; }

    // ── Per-user media preferences (nullable; null = no stored value) ─────────
    /// <summary>Per-user audio codec / path preferences as compact JSON (null = unset).</summary>
    [MaxLength(1000)]
    public string? AudioProfileJson { get; set; }
    /// <summary>Per-user video codec / path preferences as compact JSON (null = unset).</summary>
    [MaxLength(1000)]
    public string? VideoProfileJson { get; set; }
}
