/*
 * Immutable description of one clip cut from a source video; each status method returns a changed
 * copy through a with expression.
 */
namespace ClipGenPro.Video;

public sealed record ClipJob(
    string Id,
    string Title,
    TimeSpan Start,
    TimeSpan Duration,
    string? OutputPath = null,
    ClipJobStatus Status = ClipJobStatus.Pending,
    string? ErrorMessage = null,
    ViralScoreResult? ViralScore = null)
{
    /// <summary>
    /// Derived on each read: Start 1:30 plus Duration 0:45 gives 2:15.
    /// </summary>
    public TimeSpan End => Start + Duration;

    public ClipJob WithOutput(string outputPath) => this with { OutputPath = outputPath };
    public ClipJob MarkExporting() => this with { Status = ClipJobStatus.Exporting, ErrorMessage = null };
    public ClipJob MarkCompleted(string outputPath) => this with { Status = ClipJobStatus.Completed, OutputPath = outputPath, ErrorMessage = null };
    /// <summary>
    /// OutputPath is left as it was.
    /// </summary>
    public ClipJob MarkFailed(string errorMessage) => this with { Status = ClipJobStatus.Failed, ErrorMessage = errorMessage };
}
