// CoreStandIn: what the stand-in core holds in memory - the configuration it was last sent (and
// what add/remove calls changed since), its system settings and its licence. See Program.cs.
using System.Collections;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class CoreState
{
    /// <summary>Taken on every read and write of the state below.</summary>
    public object Gate { get; } = new();

    public DateTimeOffset StartedAt { get; } = DateTimeOffset.UtcNow;

    /// <summary>Stable for the life of the process, like a core's own id.</summary>
    public string CoreId { get; } = Guid.NewGuid().ToString("D");

    /// <summary>
    /// The running configuration: the last FullConfiguration or ApplyConfigurationChanges, with
    /// the add and remove calls applied to it since.
    /// </summary>
    public FullConfigurationRequest Configuration { get; set; } = new();

    /// <summary>Party line members sent with the last ApplyConfigurationChanges.</summary>
    public List<JoinPartyLineRequest> PartyLineMembers { get; } = new();

    public SystemSettings Settings { get; set; } = new();

    /// <summary>The web panel's settings as last set; Enabled says whether it runs.</summary>
    public WebPanelSettings WebPanel { get; } = new() { Enabled = false, WebPort = 8443 };

    /// <summary>The certificate chain the web panel serves (PEM) and where it came from; null serves none.</summary>
    public string? WebPanelCertificatePem { get; set; }

    public CertificateSource WebPanelCertificateSource { get; set; }

    /// <summary>The directory sign-in settings the web panel was last given; null before the first.</summary>
    public DirectoryConfig? WebPanelDirectory { get; set; }

    /// <summary>The remote mic kills asked of this core, in order.</summary>
    public List<RemoteMicKillRequest> RemoteMicKills { get; } = new();

    /// <summary>The last licence pushed, or null before the first push.</summary>
    public PushLicenseRequest? License { get; set; }

    /// <summary>The API keys created through AuthService.</summary>
    public List<ApiKeyInfo> ApiKeys { get; } = new();

    /// <summary>The restart asked for and not yet confirmed: its token and reason.</summary>
    public (string Token, string Reason)? PendingRestart { get; set; }

    /// <summary>The reasons of the confirmed restarts, which the stand-in records instead of restarting.</summary>
    public List<string> Restarts { get; } = new();

    /// <summary>The reset to defaults asked for and not yet confirmed: its token and whether it takes the licence too.</summary>
    public (string Token, bool IncludeLicense)? PendingReset { get; set; }

    /// <summary>
    /// Copies every field of <paramref name="from"/> into the field of the same name and type in
    /// <paramref name="to"/>. The running configuration is kept as a FullConfigurationRequest and
    /// read back as a GetFullConfigurationResponse: the two carry the same fields under other
    /// numbers.
    /// </summary>
    public static void CopyByName(IMessage from, IMessage to)
    {
        foreach (var target in to.Descriptor.Fields.InFieldNumberOrder())
        {
            var source = from.Descriptor.FindFieldByName(target.Name);
            if (source is null || source.FieldType != target.FieldType || source.IsRepeated != target.IsRepeated
                || (target.FieldType == FieldType.Message && source.MessageType.FullName != target.MessageType.FullName)
                || (target.FieldType == FieldType.Enum && source.EnumType.FullName != target.EnumType.FullName))
                continue;

            if (target.IsRepeated)
            {
                var into = (IList)target.Accessor.GetValue(to);
                foreach (var item in (IList)source.Accessor.GetValue(from))
                    into.Add(Clone(item));
            }
            else if (!source.HasPresence || source.Accessor.HasValue(from))
            {
                target.Accessor.SetValue(to, Clone(source.Accessor.GetValue(from)));
            }
        }
    }

    private static object Clone(object value) =>
        value is IMessage message ? message.Descriptor.Parser.ParseFrom(message.ToByteString()) : value;
}
