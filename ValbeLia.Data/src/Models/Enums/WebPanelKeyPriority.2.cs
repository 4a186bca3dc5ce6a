/*
 * Key priorities rising from Low to Critical, numbered 0 to 3; Low is the default.
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelKeyPriority
{
    Low,
    Normal,
    High,
    Critical,
}
