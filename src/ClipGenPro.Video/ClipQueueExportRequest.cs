/*
 * Bundles the inputs for exporting a batch of clips from one video, and the returned clips with
 * completed and failed counts.
 */
namespace ClipGenPro.Video;

public sealed record ClipQueueExportRequest(
    string InputPath,
    string OutputDirectory,
    string? EncoderName,
    ExportPreset Preset,
    OutputFormat OutputFormat,
    IReadOnlyList<ClipJob> Clips,
    TimeSpan? VideoDuration = null,
    string? SubtitlePath = null);

public sealed record ClipQueueExportResult(
    IReadOnlyList<ClipJob> Clips,
    int CompletedCount,
    int FailedCount);
