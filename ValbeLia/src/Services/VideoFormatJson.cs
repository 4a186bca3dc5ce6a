/*
 * Plain settable properties describing one video format in JSON.
 */
namespace ValbeLia.Services;

/// <summary>
/// JSON shape of one video format.
/// </summary>
public sealed class VideoFormatJson
{
    public int Width { get; set; }
    public int Height { get; set; }
    public int FpsNum { get; set; }
    /// <summary>
    /// Defaults to 1, so an absent denominator leaves FpsNum as the whole rate.
    /// </summary>
    public int FpsDen { get; set; } = 1;
    public string? Sampling { get; set; }
    public int BitDepth { get; set; }
    public string? Colorimetry { get; set; }
    public int BitrateKbps { get; set; }
    public int Gop { get; set; }
}
