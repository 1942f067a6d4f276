/*
 * Builds, ranks and exports a queue of clip jobs. Scoring attaches a ViralScoreService result to
 * each clip and sorts the clips by score, highest first, with ties going to the earlier start.
 * Export scores the request's clips and then cuts them one at a time, in that ranked order,
 * through FfmpegCutService. Each clip is recorded as completed or failed, and the result reports
 * how many of each there were.
 */
namespace ClipGenPro.Video;

public sealed class ClipQueueService
{
    private readonly FfmpegCutService _cutService;
    private readonly ViralScoreService _scoreService = new();

    public ClipQueueService(FfmpegCutService? cutService = null)
    {
        _cutService = cutService ?? new FfmpegCutService();
    }

    public IReadOnlyList<ClipJob> CreateDemoQueue(TimeSpan videoDuration)
    {
        var duration = TimeSpan.FromSeconds(3);
        // The later clips only move off zero when the video is long enough to hold them, so an 8s
        // video puts clip 3 at 5s–7s, while a 7s video starts it at zero.
        var secondStart = videoDuration > TimeSpan.FromSeconds(6) ? TimeSpan.FromSeconds(3) : TimeSpan.Zero;
        var thirdStart = videoDuration > TimeSpan.FromSeconds(7) ? TimeSpan.FromSeconds(5) : TimeSpan.Zero;

        return new[]
        {
            new ClipJob("clip-001", "Abertura forte", TimeSpan.Zero, duration),
            new ClipJob("clip-002", "Momento central", secondStart, duration),
            new ClipJob("clip-003", "Gancho final", thirdStart, TimeSpan.FromSeconds(2))
        };
    }

    public IReadOnlyList<ClipJob> ScoreQueue(IReadOnlyList<ClipJob> clips, TimeSpan? videoDuration = null)
    {
        return clips
            .Select(clip => clip with { ViralScore = _scoreService.Score(clip, videoDuration) })
            .OrderByDescending(clip => clip.ViralScore?.Score ?? 0)
            .ThenBy(clip => clip.Start)
            .ToList();
    }

    public async Task<ClipQueueExportResult> ExportAsync(
        ClipQueueExportRequest request,
        CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(request.OutputDirectory);

        var exported = new List<ClipJob>();
        // Export order follows the score ranking, not the order the request lists the clips in.
        var clips = ScoreQueue(request.Clips, request.VideoDuration);
        foreach (var clip in clips)
        {
            var fileName = MakeSafeFileName(clip.Title);
            var outputPath = Path.Combine(request.OutputDirectory, $"{clip.Id}-{fileName}.mp4");
            var current = clip.MarkExporting().WithOutput(outputPath);

            var cutRequest = new VideoCutRequest(
                InputPath: request.InputPath,
                OutputPath: outputPath,
                Start: clip.Start,
                Duration: clip.Duration,
                EncoderName: request.EncoderName,
                Preset: request.Preset,
                OutputFormat: request.OutputFormat,
                SubtitlePath: request.SubtitlePath);

            // Cancellation is not caught here, so it ends the whole loop and the clips collected
            // so far are not returned.
            try
            {
                var exitCode = await _cutService.CutAsync(cutRequest, cancellationToken);
                // A nonzero exit code triggers one retry with libx264, unless libx264 was already
                // the encoder, and the retry's exit code decides the clip's status.
                if (exitCode != 0 && request.EncoderName != "libx264")
                {
                    cutRequest = cutRequest with { EncoderName = "libx264" };
                    exitCode = await _cutService.CutAsync(cutRequest, cancellationToken);
                }

                exported.Add(exitCode == 0
                    ? current.MarkCompleted(outputPath)
                    : current.MarkFailed($"FFmpeg falhou com código {exitCode}."));
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                exported.Add(current.MarkFailed(ex.Message));
            }
        }

        return new ClipQueueExportResult(
            exported,
            exported.Count(clip => clip.Status == ClipJobStatus.Completed),
            exported.Count(clip => clip.Status == ClipJobStatus.Failed));
    }

    private static string MakeSafeFileName(string value)
    {
        var invalid = Path.GetInvalidFileNameChars().ToHashSet();
        // Invalid characters become dashes and runs of spaces collapse into one dash, so "A/B
        // test" becomes "A-B-test".
        var safe = new string(value.Select(ch => invalid.Contains(ch) ? '-' : ch).ToArray()).Trim();
        safe = string.Join('-', safe.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        // Only an empty or space-only title falls back to "clip"; a title made of invalid
        // characters stays as dashes.
        return string.IsNullOrWhiteSpace(safe) ? "clip" : safe;
    }
}
