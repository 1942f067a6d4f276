/*
 * Describes one clip to cut from an input file, with its encoder and optional settings.
 */
namespace ClipGenPro.Video;

public sealed record VideoCutRequest(
    string InputPath,
    string OutputPath,
    TimeSpan Start,
    TimeSpan Duration,
    string EncoderName,
    ExportPreset? Preset = null,
    OutputFormat? OutputFormat = null,
    string? SubtitlePath = null)
{
    /// <summary>
    /// When Preset is null, the Compatibility preset is used.
    /// </summary>
    public ExportPreset EffectivePreset => Preset ?? ExportPreset.Compatibility;
    /// <summary>
    /// When no format is given, the safe-blur vertical layout is used, not Original.
    /// </summary>
    public OutputFormat EffectiveOutputFormat => OutputFormat ?? OutputFormat.VerticalShortSafeBlur;
}
