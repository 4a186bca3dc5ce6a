namespace ValbeLia.WebServer.DataTransferObjects;

// The panel media choices as the API carries them. The values mirror PanelAudioCodec,
// PanelOpusApplication and PanelVideoCodec of web_user.proto, which PanelMediaProfiles casts to.
public enum PanelAudioCodecDto
{
    Opus = 0,
    G711U = 1,
    G711A = 2
}

public enum PanelOpusApplicationDto
{
    LowDelay = 0,
    Voice = 1,
    Music = 2
}

public enum PanelVideoCodecDto
{
    Vp8 = 0,
    H264 = 1,
    Vp9 = 2,
    Av1 = 3
}

// Where a session's audio or video profile came from: the core's default, the role's or the user's own.
public enum PanelMediaSourceDto
{
    Core,
    Role,
    User
}
