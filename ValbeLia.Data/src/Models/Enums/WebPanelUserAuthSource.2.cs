/*
 * User authentication sources: Local (0, the default), Directory or Entra.
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelUserAuthSource
{
    Local,
    Directory,
    Entra,
}
