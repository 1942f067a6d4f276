/*
 * Records one video encoder candidate and its FFmpeg status.
 */
namespace ClipGenPro.Hardware;

public sealed record EncoderOption(
    VideoEncoder Encoder,
    string FfmpegName,
    string DisplayName,
    bool CompiledInFfmpeg,
    bool UsableNow,
    int Priority,
    string? FailureReason = null)
{
    /// <summary>
    /// Needs both build and runtime checks true.
    /// </summary>
    public bool Available => CompiledInFfmpeg && UsableNow;
}
