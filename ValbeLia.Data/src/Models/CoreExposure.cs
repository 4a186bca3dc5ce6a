/*
 * Exposure modes NodePort, LoadBalancer and HostNetwork; NodePort is the zero default.
 */
namespace ValbeLia.Models;

public enum CoreExposure
{
    NodePort = 0,
    LoadBalancer = 1,
    HostNetwork = 2,
}
