/*
 * Holds facts read about a source video.
 */
namespace ClipGenPro.Video;

public sealed record VideoInfo(
    string Path,
    long FileSizeBytes,
    TimeSpan Duration,
    int? Width,
    int? Height,
    double? FramesPerSecond,
    string? VideoCodec,
    string? AudioCodec,
    bool HasAudio)
{
    /// <summary>
    /// Shows "desconhecida" unless both dimensions are known.
    /// </summary>
    public string Resolution => Width.HasValue && Height.HasValue ? $"{Width}x{Height}" : "desconhecida";
}
