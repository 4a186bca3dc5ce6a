/*
 * Declares a callback through which an observer receives a system event.
 */
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

public interface ISystemEventObserver
{
    void OnSystemEvent(SystemEventDto systemEvent);
}
