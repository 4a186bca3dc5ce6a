/*
 * Holds the web control panel settings as a protobuf message with explicit field presence, and
 * converts it to and from the protobuf binary wire format. Numeric and boolean fields record
 * presence in bits of _hasBits0, string fields by a non-null backing field, and the two profile
 * sub-messages by a non-null reference; Has, Clear, GetHashCode, CalculateSize, InternalWriteTo
 * and MergeFrom all test presence this way. Parsing enters through Parser or
 * MergeFrom(CodedInputStream), which reach InternalMergeFrom, and writing enters through WriteTo,
 * which reaches InternalWriteTo. CalculateSize must report exactly the byte count InternalWriteTo
 * produces, and fields with no matching case are kept in _unknownFields and written back after the
 * known ones.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Protos;

/// <summary>Web control panel settings message.</summary>
[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class WebPanelSettings : IMessage<WebPanelSettings>, IMessage, IEquatable<WebPanelSettings>, IDeepCloneable<WebPanelSettings>, IBufferMessage
{
    /// <summary>
    /// Stays null until parsing or merging meets a tag with no matching case; InternalWriteTo,
    /// CalculateSize, Equals and GetHashCode all include it, so such fields survive a parse and
    /// re-serialize round trip.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence bits for the non-string scalars: 1 Enabled, 2 WebPort, 4 WebrtcUdpPort, 8
    /// WebrtcAdvertiseLocalAddresses, 16 SessionIdleTimeoutS, 32 SessionHardTimeoutS, 64
    /// WebrtcAdvertiseConnectedAddress, 128 CallSignalingEnabled, 256 AllowAthertalkConnections,
    /// 512 AllowBrowserConnections, 1024 HttpRedirectPort.
    /// </summary>
    private int _hasBits0;

    /// <summary>
    /// Each wire tag used below is field number times 8 plus the wire type, e.g. BindAddress is
    /// field 4, length-delimited type 2, giving 4*8+2 = 34; changing a number here requires
    /// changing the matching tag literals in InternalWriteTo and InternalMergeFrom.
    /// </summary>
    public const int EnabledFieldNumber = 1;
    /// <summary>
    /// Meaningful only while bit 1 of _hasBits0 is set; when the bit is clear the getter ignores
    /// this value.
    /// </summary>
    private bool enabled_;
    public const int WebPortFieldNumber = 2;
    private long webPort_;
    public const int WebrtcUdpPortFieldNumber = 3;
    private long webrtcUdpPort_;
    public const int BindAddressFieldNumber = 4;
    /// <summary>
    /// Null means the field is unset; since the setter rejects null, a null here only comes from a
    /// fresh instance or ClearBindAddress.
    /// </summary>
    private string bindAddress_;
    public const int CertificateFileFieldNumber = 5;
    private string certificateFile_;
    public const int PrivateKeyFileFieldNumber = 6;
    private string privateKeyFile_;
    public const int WebrtcAdvertisedAddressesFieldNumber = 7;
    private string webrtcAdvertisedAddresses_;
    public const int WebrtcAdvertiseLocalAddressesFieldNumber = 8;
    private bool webrtcAdvertiseLocalAddresses_;
    public const int WebrtcStunServersFieldNumber = 9;
    private string webrtcStunServers_;
    public const int SessionIdleTimeoutSFieldNumber = 10;
    private long sessionIdleTimeoutS_;
    public const int SessionHardTimeoutSFieldNumber = 11;
    private long sessionHardTimeoutS_;
    public const int WebrtcAdvertiseConnectedAddressFieldNumber = 12;
    private bool webrtcAdvertiseConnectedAddress_;
    public const int CallSignalingEnabledFieldNumber = 13;
    private bool callSignalingEnabled_;
    public const int AllowAthertalkConnectionsFieldNumber = 14;
    private bool allowAthertalkConnections_;
    public const int AllowBrowserConnectionsFieldNumber = 15;
    private bool allowBrowserConnections_;
    public const int HttpRedirectPortFieldNumber = 16;
    private long httpRedirectPort_;
    public const int AudioProfileFieldNumber = 17;
    /// <summary>
    /// A null reference means the audio profile is absent; no presence bit is used for it.
    /// </summary>
    private PanelAudioProfile audioProfile_;
    public const int VideoProfileFieldNumber = 18;
    private PanelVideoProfile videoProfile_;

    /// <summary>
    /// The factory gives each parse its own fresh, empty instance to merge into.
    /// </summary>
    private static readonly MessageParser<WebPanelSettings> _parser = new(() => new WebPanelSettings());

    /// <summary>
    /// Getters return these values when a field is unset; they never reach the wire, because unset
    /// fields are not written.
    /// </summary>
    private static readonly bool EnabledDefaultValue = false;
    private static readonly long WebPortDefaultValue = 0L;
    private static readonly long WebrtcUdpPortDefaultValue = 0L;
    private static readonly string BindAddressDefaultValue = "";
    private static readonly string CertificateFileDefaultValue = "";
    private static readonly string PrivateKeyFileDefaultValue = "";
    private static readonly string WebrtcAdvertisedAddressesDefaultValue = "";
    private static readonly bool WebrtcAdvertiseLocalAddressesDefaultValue = false;
    private static readonly string WebrtcStunServersDefaultValue = "";
    private static readonly long SessionIdleTimeoutSDefaultValue = 0L;
    private static readonly long SessionHardTimeoutSDefaultValue = 0L;
    private static readonly bool WebrtcAdvertiseConnectedAddressDefaultValue = false;
    private static readonly bool CallSignalingEnabledDefaultValue = false;
    private static readonly bool AllowAthertalkConnectionsDefaultValue = false;
    private static readonly bool AllowBrowserConnectionsDefaultValue = false;
    private static readonly long HttpRedirectPortDefaultValue = 0L;

    public static MessageParser<WebPanelSettings> Parser => _parser;

    /// <summary>
    /// The index must match this message's position among the message types of SystemReflection's
    /// file descriptor.
    /// </summary>
    public static MessageDescriptor Descriptor => SystemReflection.Descriptor.MessageTypes[19];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public WebPanelSettings()
    {
    }

    /// <summary>
    /// Copies backing fields directly rather than through the setters, so presence is reproduced
    /// exactly instead of every field becoming set.
    /// </summary>
    public WebPanelSettings(WebPanelSettings other) : this()
    {
        // Copied together with the raw values: a cleared field keeps its stale backing value, and
        // copying the bit keeps it reading as unset in the copy.
        _hasBits0 = other._hasBits0;
        enabled_ = other.enabled_;
        webPort_ = other.webPort_;
        webrtcUdpPort_ = other.webrtcUdpPort_;
        bindAddress_ = other.bindAddress_;
        certificateFile_ = other.certificateFile_;
        privateKeyFile_ = other.privateKeyFile_;
        webrtcAdvertisedAddresses_ = other.webrtcAdvertisedAddresses_;
        webrtcAdvertiseLocalAddresses_ = other.webrtcAdvertiseLocalAddresses_;
        webrtcStunServers_ = other.webrtcStunServers_;
        sessionIdleTimeoutS_ = other.sessionIdleTimeoutS_;
        sessionHardTimeoutS_ = other.sessionHardTimeoutS_;
        webrtcAdvertiseConnectedAddress_ = other.webrtcAdvertiseConnectedAddress_;
        callSignalingEnabled_ = other.callSignalingEnabled_;
        allowAthertalkConnections_ = other.allowAthertalkConnections_;
        allowBrowserConnections_ = other.allowBrowserConnections_;
        httpRedirectPort_ = other.httpRedirectPort_;
        // Calls Clone on each non-null profile rather than copying the reference; a null profile
        // stays null.
        audioProfile_ = other.audioProfile_?.Clone();
        videoProfile_ = other.videoProfile_?.Clone();
        // UnknownFieldSet.Clone returns null for a null set, so a copy of a message without
        // unknown fields also has none.
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Delegates to the copy constructor, so the result has the same presence bits and unknown
    /// fields as this instance.
    /// </summary>
    public WebPanelSettings Clone() => new(this);

    public bool Enabled
    {
        // A new instance reads false here with HasEnabled false; after Enabled = false the value
        // is the same but HasEnabled becomes true and the field is written as tag 8 with value 0.
        get => (_hasBits0 & 1) != 0 ? enabled_ : EnabledDefaultValue;
        set
        {
            _hasBits0 |= 1;
            enabled_ = value;
        }
    }

    public bool HasEnabled => (_hasBits0 & 1) != 0;

    /// <summary>
    /// Only clears the bit; enabled_ keeps its old value, but the getter returns the default and
    /// the field is no longer written or merged.
    /// </summary>
    public void ClearEnabled() => _hasBits0 &= ~1;

    public long WebPort
    {
        get => (_hasBits0 & 2) != 0 ? webPort_ : WebPortDefaultValue;
        set
        {
            _hasBits0 |= 2;
            webPort_ = value;
        }
    }

    public bool HasWebPort => (_hasBits0 & 2) != 0;

    public void ClearWebPort() => _hasBits0 &= ~2;

    public long WebrtcUdpPort
    {
        get => (_hasBits0 & 4) != 0 ? webrtcUdpPort_ : WebrtcUdpPortDefaultValue;
        set
        {
            _hasBits0 |= 4;
            webrtcUdpPort_ = value;
        }
    }

    public bool HasWebrtcUdpPort => (_hasBits0 & 4) != 0;

    public void ClearWebrtcUdpPort() => _hasBits0 &= ~4;

    public string BindAddress
    {
        get => bindAddress_ ?? BindAddressDefaultValue;
        // CheckNotNull throws ArgumentNullException for null, so clearing must go through
        // ClearBindAddress; assigning "" counts as set and is written as an empty string.
        set => bindAddress_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public bool HasBindAddress => bindAddress_ != null;

    /// <summary>
    /// Setting the backing field to null is what makes HasBindAddress false and stops the field
    /// from being serialized.
    /// </summary>
    public void ClearBindAddress() => bindAddress_ = null;

    public string CertificateFile
    {
        get => certificateFile_ ?? CertificateFileDefaultValue;
        set => certificateFile_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public bool HasCertificateFile => certificateFile_ != null;

    public void ClearCertificateFile() => certificateFile_ = null;

    public string PrivateKeyFile
    {
        get => privateKeyFile_ ?? PrivateKeyFileDefaultValue;
        set => privateKeyFile_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public bool HasPrivateKeyFile => privateKeyFile_ != null;

    public void ClearPrivateKeyFile() => privateKeyFile_ = null;

    public string WebrtcAdvertisedAddresses
    {
        get => webrtcAdvertisedAddresses_ ?? WebrtcAdvertisedAddressesDefaultValue;
        set => webrtcAdvertisedAddresses_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public bool HasWebrtcAdvertisedAddresses => webrtcAdvertisedAddresses_ != null;

    public void ClearWebrtcAdvertisedAddresses() => webrtcAdvertisedAddresses_ = null;

    public bool WebrtcAdvertiseLocalAddresses
    {
        // Bit 8 belongs to field 8 only by coincidence: string fields take no bits, so bit
        // positions follow the order of the numeric and boolean fields, not their field numbers.
        get => (_hasBits0 & 8) != 0 ? webrtcAdvertiseLocalAddresses_ : WebrtcAdvertiseLocalAddressesDefaultValue;
        set
        {
            _hasBits0 |= 8;
            webrtcAdvertiseLocalAddresses_ = value;
        }
    }

    public bool HasWebrtcAdvertiseLocalAddresses => (_hasBits0 & 8) != 0;

    public void ClearWebrtcAdvertiseLocalAddresses() => _hasBits0 &= ~8;

    public string WebrtcStunServers
    {
        get => webrtcStunServers_ ?? WebrtcStunServersDefaultValue;
        set => webrtcStunServers_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public bool HasWebrtcStunServers => webrtcStunServers_ != null;

    public void ClearWebrtcStunServers() => webrtcStunServers_ = null;

    public long SessionIdleTimeoutS
    {
        get => (_hasBits0 & 16) != 0 ? sessionIdleTimeoutS_ : SessionIdleTimeoutSDefaultValue;
        set
        {
            _hasBits0 |= 16;
            sessionIdleTimeoutS_ = value;
        }
    }

    public bool HasSessionIdleTimeoutS => (_hasBits0 & 16) != 0;

    public void ClearSessionIdleTimeoutS() => _hasBits0 &= ~16;

    public long SessionHardTimeoutS
    {
        get => (_hasBits0 & 32) != 0 ? sessionHardTimeoutS_ : SessionHardTimeoutSDefaultValue;
        set
        {
            _hasBits0 |= 32;
            sessionHardTimeoutS_ = value;
        }
    }

    public bool HasSessionHardTimeoutS => (_hasBits0 & 32) != 0;

    public void ClearSessionHardTimeoutS() => _hasBits0 &= ~32;

    public bool WebrtcAdvertiseConnectedAddress
    {
        get => (_hasBits0 & 64) != 0 ? webrtcAdvertiseConnectedAddress_ : WebrtcAdvertiseConnectedAddressDefaultValue;
        set
        {
            _hasBits0 |= 64;
            webrtcAdvertiseConnectedAddress_ = value;
        }
    }

    public bool HasWebrtcAdvertiseConnectedAddress => (_hasBits0 & 64) != 0;

    public void ClearWebrtcAdvertiseConnectedAddress() => _hasBits0 &= ~64;

    public bool CallSignalingEnabled
    {
        get => (_hasBits0 & 128) != 0 ? callSignalingEnabled_ : CallSignalingEnabledDefaultValue;
        set
        {
            _hasBits0 |= 128;
            callSignalingEnabled_ = value;
        }
    }

    public bool HasCallSignalingEnabled => (_hasBits0 & 128) != 0;

    public void ClearCallSignalingEnabled() => _hasBits0 &= ~128;

    public bool AllowAthertalkConnections
    {
        get => (_hasBits0 & 256) != 0 ? allowAthertalkConnections_ : AllowAthertalkConnectionsDefaultValue;
        set
        {
            _hasBits0 |= 256;
            allowAthertalkConnections_ = value;
        }
    }

    public bool HasAllowAthertalkConnections => (_hasBits0 & 256) != 0;

    public void ClearAllowAthertalkConnections() => _hasBits0 &= ~256;

    public bool AllowBrowserConnections
    {
        get => (_hasBits0 & 512) != 0 ? allowBrowserConnections_ : AllowBrowserConnectionsDefaultValue;
        set
        {
            _hasBits0 |= 512;
            allowBrowserConnections_ = value;
        }
    }

    public bool HasAllowBrowserConnections => (_hasBits0 & 512) != 0;

    public void ClearAllowBrowserConnections() => _hasBits0 &= ~512;

    public long HttpRedirectPort
    {
        // Bit 1024 is the highest presence bit in use, so eleven bits of _hasBits0 are taken.
        get => (_hasBits0 & 1024) != 0 ? httpRedirectPort_ : HttpRedirectPortDefaultValue;
        set
        {
            _hasBits0 |= 1024;
            httpRedirectPort_ = value;
        }
    }

    public bool HasHttpRedirectPort => (_hasBits0 & 1024) != 0;

    public void ClearHttpRedirectPort() => _hasBits0 &= ~1024;

    /// <summary>
    /// Unlike the scalar getters, this returns null when absent instead of a default instance, and
    /// the setter accepts null, which removes the profile.
    /// </summary>
    public PanelAudioProfile AudioProfile
    {
        get => audioProfile_;
        set => audioProfile_ = value;
    }

    public PanelVideoProfile VideoProfile
    {
        get => videoProfile_;
        set => videoProfile_ = value;
    }

    /// <summary>
    /// The as-cast turns any object that is not a WebPanelSettings into null, which the typed
    /// overload answers with false.
    /// </summary>
    public override bool Equals(object other) => Equals(other as WebPanelSettings);

    public bool Equals(WebPanelSettings other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // Compares getter results, so an unset field and one explicitly set to its default compare
        // equal; the profiles use static object.Equals, which treats two nulls as equal and one
        // null as unequal.
        return Enabled == other.Enabled
            && WebPort == other.WebPort
            && WebrtcUdpPort == other.WebrtcUdpPort
            && BindAddress == other.BindAddress
            && CertificateFile == other.CertificateFile
            && PrivateKeyFile == other.PrivateKeyFile
            && WebrtcAdvertisedAddresses == other.WebrtcAdvertisedAddresses
            && WebrtcAdvertiseLocalAddresses == other.WebrtcAdvertiseLocalAddresses
            && WebrtcStunServers == other.WebrtcStunServers
            && SessionIdleTimeoutS == other.SessionIdleTimeoutS
            && SessionHardTimeoutS == other.SessionHardTimeoutS
            && WebrtcAdvertiseConnectedAddress == other.WebrtcAdvertiseConnectedAddress
            && CallSignalingEnabled == other.CallSignalingEnabled
            && AllowAthertalkConnections == other.AllowAthertalkConnections
            && AllowBrowserConnections == other.AllowBrowserConnections
            && HttpRedirectPort == other.HttpRedirectPort
            && Equals(AudioProfile, other.AudioProfile)
            && Equals(VideoProfile, other.VideoProfile)
            && Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each present field, so the order of the steps does not
    /// affect the result; e.g. with only Enabled = true set, 1 ^ true.GetHashCode() = 1 ^ 1 = 0.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = 1;
        if (HasEnabled) hash ^= Enabled.GetHashCode();
        if (HasWebPort) hash ^= WebPort.GetHashCode();
        if (HasWebrtcUdpPort) hash ^= WebrtcUdpPort.GetHashCode();
        if (HasBindAddress) hash ^= BindAddress.GetHashCode();
        if (HasCertificateFile) hash ^= CertificateFile.GetHashCode();
        if (HasPrivateKeyFile) hash ^= PrivateKeyFile.GetHashCode();
        if (HasWebrtcAdvertisedAddresses) hash ^= WebrtcAdvertisedAddresses.GetHashCode();
        if (HasWebrtcAdvertiseLocalAddresses) hash ^= WebrtcAdvertiseLocalAddresses.GetHashCode();
        if (HasWebrtcStunServers) hash ^= WebrtcStunServers.GetHashCode();
        if (HasSessionIdleTimeoutS) hash ^= SessionIdleTimeoutS.GetHashCode();
        if (HasSessionHardTimeoutS) hash ^= SessionHardTimeoutS.GetHashCode();
        if (HasWebrtcAdvertiseConnectedAddress) hash ^= WebrtcAdvertiseConnectedAddress.GetHashCode();
        if (HasCallSignalingEnabled) hash ^= CallSignalingEnabled.GetHashCode();
        if (HasAllowAthertalkConnections) hash ^= AllowAthertalkConnections.GetHashCode();
        if (HasAllowBrowserConnections) hash ^= AllowBrowserConnections.GetHashCode();
        if (HasHttpRedirectPort) hash ^= HttpRedirectPort.GetHashCode();
        if (audioProfile_ != null) hash ^= AudioProfile.GetHashCode();
        if (videoProfile_ != null) hash ^= VideoProfile.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Produces the JSON diagnostic form through JsonFormatter, which the DebuggerDisplay attribute
    /// also shows.
    /// </summary>
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    /// <summary>
    /// WriteRawMessage routes into InternalWriteTo below.
    /// </summary>
    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    /// <summary>
    /// Writes present fields in ascending field-number order, each as its tag followed by its
    /// value; absent fields produce no bytes at all.
    /// </summary>
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (HasEnabled)
        {
            output.WriteRawTag(8);
            output.WriteBool(Enabled);
        }
        if (HasWebPort)
        {
            output.WriteRawTag(16);
            output.WriteInt64(WebPort);
        }
        if (HasWebrtcUdpPort)
        {
            output.WriteRawTag(24);
            output.WriteInt64(WebrtcUdpPort);
        }
        if (HasBindAddress)
        {
            output.WriteRawTag(34);
            output.WriteString(BindAddress);
        }
        if (HasCertificateFile)
        {
            output.WriteRawTag(42);
            output.WriteString(CertificateFile);
        }
        if (HasPrivateKeyFile)
        {
            output.WriteRawTag(50);
            output.WriteString(PrivateKeyFile);
        }
        if (HasWebrtcAdvertisedAddresses)
        {
            output.WriteRawTag(58);
            output.WriteString(WebrtcAdvertisedAddresses);
        }
        if (HasWebrtcAdvertiseLocalAddresses)
        {
            output.WriteRawTag(64);
            output.WriteBool(WebrtcAdvertiseLocalAddresses);
        }
        if (HasWebrtcStunServers)
        {
            output.WriteRawTag(74);
            output.WriteString(WebrtcStunServers);
        }
        if (HasSessionIdleTimeoutS)
        {
            output.WriteRawTag(80);
            output.WriteInt64(SessionIdleTimeoutS);
        }
        if (HasSessionHardTimeoutS)
        {
            output.WriteRawTag(88);
            output.WriteInt64(SessionHardTimeoutS);
        }
        if (HasWebrtcAdvertiseConnectedAddress)
        {
            output.WriteRawTag(96);
            output.WriteBool(WebrtcAdvertiseConnectedAddress);
        }
        if (HasCallSignalingEnabled)
        {
            output.WriteRawTag(104);
            output.WriteBool(CallSignalingEnabled);
        }
        if (HasAllowAthertalkConnections)
        {
            output.WriteRawTag(112);
            output.WriteBool(AllowAthertalkConnections);
        }
        if (HasAllowBrowserConnections)
        {
            output.WriteRawTag(120);
            output.WriteBool(AllowBrowserConnections);
        }
        if (HasHttpRedirectPort)
        {
            // Field 16 as a varint gives tag 16*8+0 = 128, which needs two varint bytes: 128 (low
            // seven bits 0 plus the continuation bit) then 1.
            output.WriteRawTag(128, 1);
            output.WriteInt64(HttpRedirectPort);
        }
        if (audioProfile_ != null)
        {
            // Field 17, length-delimited, gives tag 17*8+2 = 138, encoded as 138 then 1;
            // WriteMessage then writes the profile's length prefix and body.
            output.WriteRawTag(138, 1);
            output.WriteMessage(AudioProfile);
        }
        if (videoProfile_ != null)
        {
            // Field 18, length-delimited, gives tag 18*8+2 = 146, encoded as 146 then 1.
            output.WriteRawTag(146, 1);
            output.WriteMessage(VideoProfile);
        }
        // Unknown fields go after every known field, in the order they were read.
        _unknownFields?.WriteTo(ref output);
    }

    /// <summary>
    /// Sums the same presence tests as InternalWriteTo, adding tag length plus value length for
    /// each present field.
    /// </summary>
    public int CalculateSize()
    {
        var size = 0;
        // A boolean takes one tag byte and one value byte, hence the constant 2.
        if (HasEnabled) size += 2;
        // One tag byte plus the varint length, e.g. WebPort = 8080 needs two varint bytes (8080 is
        // below 16384), giving 3; any negative value takes ten varint bytes.
        if (HasWebPort) size += 1 + CodedOutputStream.ComputeInt64Size(WebPort);
        if (HasWebrtcUdpPort) size += 1 + CodedOutputStream.ComputeInt64Size(WebrtcUdpPort);
        if (HasBindAddress) size += 1 + CodedOutputStream.ComputeStringSize(BindAddress);
        if (HasCertificateFile) size += 1 + CodedOutputStream.ComputeStringSize(CertificateFile);
        if (HasPrivateKeyFile) size += 1 + CodedOutputStream.ComputeStringSize(PrivateKeyFile);
        if (HasWebrtcAdvertisedAddresses) size += 1 + CodedOutputStream.ComputeStringSize(WebrtcAdvertisedAddresses);
        if (HasWebrtcAdvertiseLocalAddresses) size += 2;
        if (HasWebrtcStunServers) size += 1 + CodedOutputStream.ComputeStringSize(WebrtcStunServers);
        if (HasSessionIdleTimeoutS) size += 1 + CodedOutputStream.ComputeInt64Size(SessionIdleTimeoutS);
        if (HasSessionHardTimeoutS) size += 1 + CodedOutputStream.ComputeInt64Size(SessionHardTimeoutS);
        if (HasWebrtcAdvertiseConnectedAddress) size += 2;
        if (HasCallSignalingEnabled) size += 2;
        if (HasAllowAthertalkConnections) size += 2;
        if (HasAllowBrowserConnections) size += 2;
        // Fields 16 and up have two-byte tags, so the constant rises from 1 to 2.
        if (HasHttpRedirectPort) size += 2 + CodedOutputStream.ComputeInt64Size(HttpRedirectPort);
        // Two tag bytes plus ComputeMessageSize, which counts the length prefix and the profile's
        // own CalculateSize.
        if (audioProfile_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(AudioProfile);
        if (videoProfile_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(VideoProfile);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    /// <summary>
    /// A null source is ignored; otherwise only the fields present in other are applied.
    /// </summary>
    public void MergeFrom(WebPanelSettings other)
    {
        if (other == null)
        {
            return;
        }
        // Goes through the setters, so each copied field also becomes present here; fields unset
        // in other leave this instance's values untouched, e.g. merging a source with only WebPort
        // set changes nothing but WebPort.
        if (other.HasEnabled) Enabled = other.Enabled;
        if (other.HasWebPort) WebPort = other.WebPort;
        if (other.HasWebrtcUdpPort) WebrtcUdpPort = other.WebrtcUdpPort;
        if (other.HasBindAddress) BindAddress = other.BindAddress;
        if (other.HasCertificateFile) CertificateFile = other.CertificateFile;
        if (other.HasPrivateKeyFile) PrivateKeyFile = other.PrivateKeyFile;
        if (other.HasWebrtcAdvertisedAddresses) WebrtcAdvertisedAddresses = other.WebrtcAdvertisedAddresses;
        if (other.HasWebrtcAdvertiseLocalAddresses) WebrtcAdvertiseLocalAddresses = other.WebrtcAdvertiseLocalAddresses;
        if (other.HasWebrtcStunServers) WebrtcStunServers = other.WebrtcStunServers;
        if (other.HasSessionIdleTimeoutS) SessionIdleTimeoutS = other.SessionIdleTimeoutS;
        if (other.HasSessionHardTimeoutS) SessionHardTimeoutS = other.SessionHardTimeoutS;
        if (other.HasWebrtcAdvertiseConnectedAddress) WebrtcAdvertiseConnectedAddress = other.WebrtcAdvertiseConnectedAddress;
        if (other.HasCallSignalingEnabled) CallSignalingEnabled = other.CallSignalingEnabled;
        if (other.HasAllowAthertalkConnections) AllowAthertalkConnections = other.AllowAthertalkConnections;
        if (other.HasAllowBrowserConnections) AllowBrowserConnections = other.AllowBrowserConnections;
        if (other.HasHttpRedirectPort) HttpRedirectPort = other.HttpRedirectPort;
        // The profile is merged field by field instead of being replaced; an empty instance is
        // created first when this side has none, so merging into an empty message still yields its
        // own profile instance.
        if (other.audioProfile_ != null)
        {
            if (audioProfile_ == null)
            {
                AudioProfile = new PanelAudioProfile();
            }
            AudioProfile.MergeFrom(other.AudioProfile);
        }
        if (other.videoProfile_ != null)
        {
            if (videoProfile_ == null)
            {
                VideoProfile = new PanelVideoProfile();
            }
            VideoProfile.MergeFrom(other.VideoProfile);
        }
        // Combines both unknown-field sets into this instance's set.
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// ReadRawMessage routes into InternalMergeFrom, which merges over any values already present
    /// rather than starting from empty.
    /// </summary>
    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    /// <summary>
    /// Reads tag-value pairs until input ends; a scalar that appears more than once ends up with
    /// its last value, because each occurrence calls the setter again.
    /// </summary>
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of input or the current length limit, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 marks an end-group tag; returning here leaves it for the caller that
            // opened the group to check.
            if ((tag & 7) == 4)
            {
                return;
            }
            // Cases match the whole tag, so a known field number arriving with an unexpected wire
            // type falls to default and is kept as an unknown field.
            switch (tag)
            {
                case 8:
                    Enabled = input.ReadBool();
                    break;
                case 16:
                    WebPort = input.ReadInt64();
                    break;
                case 24:
                    WebrtcUdpPort = input.ReadInt64();
                    break;
                case 34:
                    BindAddress = input.ReadString();
                    break;
                case 42:
                    CertificateFile = input.ReadString();
                    break;
                case 50:
                    PrivateKeyFile = input.ReadString();
                    break;
                case 58:
                    WebrtcAdvertisedAddresses = input.ReadString();
                    break;
                case 64:
                    WebrtcAdvertiseLocalAddresses = input.ReadBool();
                    break;
                case 74:
                    WebrtcStunServers = input.ReadString();
                    break;
                case 80:
                    SessionIdleTimeoutS = input.ReadInt64();
                    break;
                case 88:
                    SessionHardTimeoutS = input.ReadInt64();
                    break;
                case 96:
                    WebrtcAdvertiseConnectedAddress = input.ReadBool();
                    break;
                case 104:
                    CallSignalingEnabled = input.ReadBool();
                    break;
                case 112:
                    AllowAthertalkConnections = input.ReadBool();
                    break;
                case 120:
                    AllowBrowserConnections = input.ReadBool();
                    break;
                // 128 is the decoded tag of field 16, which arrived as the two bytes 128, 1.
                case 128:
                    HttpRedirectPort = input.ReadInt64();
                    break;
                // A repeated occurrence of the profile merges into the existing instance instead
                // of replacing it.
                case 138:
                    if (audioProfile_ == null)
                    {
                        AudioProfile = new PanelAudioProfile();
                    }
                    input.ReadMessage(AudioProfile);
                    break;
                case 146:
                    if (videoProfile_ == null)
                    {
                        VideoProfile = new PanelVideoProfile();
                    }
                    input.ReadMessage(VideoProfile);
                    break;
                default:
                    // Preserves the field so it can be written back out and still counts toward
                    // Equals and GetHashCode.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}
