/*
 * Enums for NMOS node origin, resource kinds and connection sides.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public enum NmosNodeSource { AtherInstance, Manual, Registry, Mdns }

public enum NmosResourceKind { Node, Device, Source, Flow, Sender, Receiver }

public enum NmosConnectionKind { Sender, Receiver }
