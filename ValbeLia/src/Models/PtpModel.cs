/*
 * Holds a sync flag and a master name, and each assignment to either one broadcasts the whole
 * model on the PtpStatus channel, even when the value is unchanged.
 */
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Models;

public class PtpModel
{
    private readonly WebsocketsService _websockets;

    private bool _synced;
    private string _ptpMaster;

    public PtpModel(WebsocketsService websockets)
    {
        _websockets = websockets;
    }

    /// <summary>
    /// Being required, it is set in the object initializer, and so it broadcasts once while the
    /// model is being created.
    /// </summary>
    public required bool Synced
    {
        get => _synced;
        set
        {
            _synced = value;
            _websockets.BroadcastMessage<PtpModel>(WebSocketChannel.PtpStatus, this);
        }
    }

    public string PtpMaster
    {
        get => _ptpMaster;
        set
        {
            _ptpMaster = value;
            _websockets.BroadcastMessage<PtpModel>(WebSocketChannel.PtpStatus, this);
        }
    }
}
