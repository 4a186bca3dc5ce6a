using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;
using DTTextMessaging = ValbeLia.Models.Enums.WebPanelKeyTextMessaging;

namespace ValbeLia.WebServer.DataTransferObjects;

// ---- Roles -----------------------------------------------------------------

public class WebPanelRoleDto
{
    /// <summary>
    /// The required modifier makes System.Text.Json reject a body that omits these properties.
    /// [Required] on a value type does not reject 0 or false.
    /// </summary>
    [Required] public required long   Id                  { get; set; }
    [Required] public required string Name                { get; set; }
    [Required] public required bool   IsAdmin             { get; set; }
    public bool IsConfigurationWide { get; set; }
    public bool IsGlobal            { get; set; }
    // Null for a core-configuration-wide role.
    public long? IntrameshClusterId { get; set; }
}

/// <summary>
/// Name is mandatory and at most 100 characters. The three scope ids are optional and may all be
/// null.
/// </summary>
public class WebPanelRoleCreateDto
{
    [Required, MaxLength(100)]
    public required string Name { get; set; }
    public long? QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }
    public long? AudioNetworkConfigurationModelId { get; set; }
    public long? IntrameshClusterModelId { get; set; }
}

// For create and rename - both take just the one name.
public class WebPanelRoleNameDto
{
    [Required, MaxLength(100)]
    public required string Name { get; set; }
}

public class WebPanelRoleMemberDto
{
    /// <summary>
    /// UserId and IsForced must be present. IsDefault is false when omitted.
    /// </summary>
    [Required] public required Guid UserId   { get; set; }
    [Required] public required bool IsForced { get; set; }
    public bool IsDefault { get; set; }
}

// Everything a role's detail page works from: its members, privileges and media profile, and
// - when the role has a panel - its RMK profile and video restrictions too.
public class WebPanelRoleDetailDto
{
    [Required] public required long                      Id              { get; set; }
    [Required] public required string                    Name            { get; set; }
    [Required] public required bool                      IsAdmin         { get; set; }
    /// <summary>
    /// [Required] on a list only rejects null, so an empty list passes.
    /// </summary>
    [Required] public required List<WebPanelRoleMemberDto> Members       { get; set; }
    [Required] public required List<long>                  PartyLineIds  { get; set; }
    /// <summary>
    /// Video, Rmk and Media start as empty objects, so a newly built detail never holds null for
    /// them. Only an explicit JSON null can make them null, and [Required] then rejects that for
    /// Rmk and Media.
    /// </summary>
    public WebPanelRoleVideoDto Video { get; set; } = new();
    [Required] public WebPanelRoleRmkDto Rmk { get; set; } = new();
    [Required] public PanelMediaProfileDto Media { get; set; } = new();
    /// <summary>
    /// When omitted, the encryption setting takes the enum's zero value.
    /// </summary>
    public WebPanelEncryption PanelEncryption { get; set; }
}

// Which target types may appear on a key's talk/listen side, by type token.
public class WebPanelAllowedKeyTargetTypesDto { public List<string> Types { get; set; } = []; }

public class WebPanelRoleRmkDto
{
    [Required] public WebPanelRmkPermission Permission { get; set; }
    [Required] public List<long> PartyLineIds { get; set; } = [];
    [Required] public List<Guid> PanelUserIds { get; set; } = [];
}

// A display/project source for video monitoring. Kind selects which capture is streamed.
public class WebPanelRoleVideoSourceDto
{
    /// <summary>
    /// Zero passes [Required] here, since the property is a non-nullable long.
    /// </summary>
    [Required] public long SessionId { get; set; }

    /// <summary>
    /// Label may be null, because MaxLength checks only a non-null value.
    /// </summary>
    [MaxLength(100)]
    public string? Label { get; set; }

    /// <summary>
    /// A body that omits Kind gets "Webcam".
    /// </summary>
    [Required]
    public string Kind { get; set; } = "Webcam";
}

// Per-role panel video settings: restrictions plus the available video sources.
public class WebPanelRoleVideoDto
{
    // Local camera transmit permission for panel keys/users assigned to this role.
    public bool AllowCameraShare { get; set; }

    // How many video windows can be shown at once.
    public int MaxVideoWindows { get; set; }

    // Maximum monitor/display video bitrate; zero means uncapped.
    public int MaxVideoKbps { get; set; }

    // Display and project sources available to this role.
    public List<WebPanelRoleVideoSourceDto> Sources { get; set; } = [];
}

public class WebPanelRoleSecurityUpdateDto
{
    [Required] public long RoleId { get; set; }
    [Required] public WebPanelEncryption PanelEncryption { get; set; }
}

public class WebPanelRoleVideoUpdateDto
{
    [Required] public long RoleId { get; set; }
    [Required] public WebPanelRoleVideoDto Video { get; set; } = new();
}

public class WebPanelRolePartyLineAssignDto
{
    [Required] public required long       RoleId       { get; set; }
    /// <summary>
    /// An empty list passes validation. Only a missing or null list is rejected.
    /// </summary>
    [Required] public required List<long> PartyLineIds { get; set; }
}

public class WebPanelRoleUserAssignDto
{
    [Required] public required long        RoleId  { get; set; }
    [Required] public required List<Guid>  UserIds { get; set; }
}

public class WebPanelRoleUserForcedDto
{
    [Required] public required long RoleId   { get; set; }
    [Required] public required Guid UserId   { get; set; }
    [Required] public required bool Forced   { get; set; }
}

// ---- Panel keys ------------------------------------------------------------

public class WebPanelRolePageDto
{
    /// <summary>
    /// Id and Position carry no validation; only Name must be present.
    /// </summary>
    public long    Id       { get; set; }
    public required string Name { get; set; }
    public int     Position { get; set; }
}

// One resolved talk or listen target on a panel key. OptionKey is the token that travels over
// the wire (see WebPanelKeyOptionService); Kind + RefId is its editor-side form.
public class WebPanelKeyTargetDto
{
    public long                      Id          { get; set; }
    public WebPanelKeyDirection      Direction   { get; set; }
    public WebPanelKeyTargetKind     Kind        { get; set; }
    public long                      RefId       { get; set; }
    public required string           OptionKey   { get; set; }
    public required string           Label       { get; set; }
    public required string           Group       { get; set; }
    // Core identity of a dialin option, so the panel can dial the trunk directly.
    public string?                   CoreName    { get; set; }
    public bool                      IsGlobal    { get; set; }
    public bool                      IsShared    { get; set; }
}

/// <summary>
/// Talk and Listen hold resolved targets, each with its own OptionKey and label. The save form
/// carries only Kind and RefId per target.
/// </summary>
public class WebPanelRoleKeyDto
{
    public long                       Id              { get; set; }
    public long                       PageId          { get; set; }
    public int                        Position        { get; set; }
    public required string            Label           { get; set; }
    public List<WebPanelKeyTargetDto> Talk            { get; set; } = [];
    public List<WebPanelKeyTargetDto> Listen          { get; set; } = [];
    public bool                       AllowCallSignal { get; set; }
    public DTTextMessaging            TextMessaging   { get; set; }
    public List<string>               Tags            { get; set; } = [];
    /// <summary>
    /// A body that omits Priority gets Normal, not the enum's zero value.
    /// </summary>
    public WebPanelKeyPriority        Priority        { get; set; } = WebPanelKeyPriority.Normal;
    public bool                       Rmk             { get; set; }
}

public class WebPanelRolePanelDto
{
    public long                       RoleId   { get; set; }
    public bool                       Editable { get; set; }
    public List<WebPanelRolePageDto>  Pages    { get; set; } = [];
    public List<WebPanelRoleKeyDto>   Keys     { get; set; } = [];
}

/// <summary>
/// Editor-side reference to a target, without the wire token or label.
/// </summary>
public class WebPanelKeyTargetRefDto
{
    public WebPanelKeyTargetKind Kind  { get; set; }
    public long                  RefId { get; set; }
}

public class WebPanelRoleKeySaveDto
{
    public long                        RoleId          { get; set; }
    /// <summary>
    /// Nullable, so a key can be saved without naming a page.
    /// </summary>
    public long?                       PageId          { get; set; }
    [Required, MaxLength(100)]
    public required string             Label           { get; set; }
    public List<WebPanelKeyTargetRefDto> Talk          { get; set; } = [];
    public List<WebPanelKeyTargetRefDto> Listen        { get; set; } = [];
    public bool                        AllowCallSignal { get; set; }
    public DTTextMessaging             TextMessaging   { get; set; }
    public List<string>                Tags            { get; set; } = [];
    public WebPanelKeyPriority         Priority        { get; set; } = WebPanelKeyPriority.Normal;
    public bool                        Rmk             { get; set; }
}

/// <summary>
/// Key ids grouped under the page they belong to, as sent for a role's layout.
/// </summary>
public class WebPanelRoleLayoutPageDto
{
    public long      PageId  { get; set; }
    public List<long> KeyIds { get; set; } = [];
}

public class WebPanelRoleLayoutDto
{
    public long                        RoleId { get; set; }
    public List<WebPanelRoleLayoutPageDto> Pages { get; set; } = [];
}

public class WebPanelRolePageCreateDto
{
    /// <summary>
    /// RoleId is not validated. Only Name is required, capped at 100 characters.
    /// </summary>
    public long   RoleId { get; set; }
    [Required, MaxLength(100)]
    public required string Name { get; set; }
}

public class WebPanelRolePageRenameDto
{
    [Required, MaxLength(100)]
    public required string Name { get; set; }
}

// One assignable target on a panel key's talk/listen button, as offered by the key editor.
public class WebPanelKeyTargetOptionDto
{
    // Wire token for this specific option.
    public required string           OptionKey   { get; set; }
    public WebPanelKeyTargetKind     Kind        { get; set; }
    public required string           Label       { get; set; }
    // Section header in the editor dropdown.
    public required string           Group       { get; set; }
    // The type token this option appears under.
    public required string           TypeToken   { get; set; }
    // Dial-target identity, or null when there is none.
    public string?                   CoreName    { get; set; }
    /// <summary>
    /// Either side is null when the option has no talk or listen reference.
    /// </summary>
    public long?                     TalkRefId   { get; set; }
    public long?                     ListenRefId { get; set; }
    // Kept off the wire.
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid?                     PanelUserId { get; set; }
    public bool                      IsGlobal    { get; set; }
    public bool                      IsShared    { get; set; }
    /// <summary>
    /// Both tag lists start empty, so they are never null after construction.
    /// </summary>
    public List<string>              SuggestedTags { get; set; } = [];
    public List<string>              Tags        { get; set; } = [];
}

// One selectable transmit type for a panel key. Token is the round-tripped value, never a
// display string; see WebPanelKeyOptionService.
public class WebPanelKeyTargetTypeDto
{
    public required string Token { get; set; }
    public required string Label { get; set; }
}
