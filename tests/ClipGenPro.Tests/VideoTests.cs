/*
 * Tests the video services by running real ffmpeg and ffprobe on TestMedia's six-second source,
 * alongside plain checks of scoring, the demo queue and preset defaults. Probe tests read metadata
 * back from files. Cut and export tests write clips into new temp folders, then probe or
 * byte-compare what was written. Every awaited call gets the xUnit test context's cancellation
 * token, so a cancelled run can stop waiting on those processes.
 */
using ClipGenPro.Video;

namespace ClipGenPro.Tests;

public class VideoTests
{
    private static CancellationToken Token => TestContext.Current.CancellationToken;

    /// <summary>
    /// Passes the id as both of the first two arguments; start and duration are given in seconds.
    /// </summary>
    private static ClipJob Clip(string id, double start, double duration)
        => new(id, id, TimeSpan.FromSeconds(start), TimeSpan.FromSeconds(duration));

    [Fact]
    public async Task ProbeAsync_ReadsTheRealMetadata()
    {
        var info = await new FfprobeService().ProbeAsync(TestMedia.Video, Token);

        Assert.Equal(new FileInfo(TestMedia.Video).Length, info.FileSizeBytes);
        // Duration is compared to within 0.1 s of six seconds, not exactly.
        Assert.Equal(6, info.Duration.TotalSeconds, 0.1);
        Assert.Equal("320x240", info.Resolution);
        Assert.Equal(25, info.FramesPerSecond);
        Assert.Equal("h264", info.VideoCodec);
        Assert.Equal("aac", info.AudioCodec);
        Assert.True(info.HasAudio);
    }

    [Fact]
    public async Task ProbeAsync_NotAVideo_ThrowsFfprobesMessage()
    {
        var path = Path.Combine(TestMedia.TempFolder(), "notas.mp4");
        // A text file with an .mp4 name, so ffprobe rejects its contents rather than failing to
        // find the file.
        await File.WriteAllTextAsync(path, "isto não é um vídeo", Token);

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => new FfprobeService().ProbeAsync(path, Token));
        // The exception message carries ffprobe's own error text, which here reports invalid data.
        Assert.Contains("Invalid data", error.Message);
    }

    [Fact]
    public void ViralScore_DurationAndPositionBands_AndScoreQueueOrder()
    {
        var service = new ViralScoreService();
        // Scores a clip of the given length starting at 0, with an optional video length, and
        // returns the points of one named factor.
        int Points(double duration, double? video, string factor)
            => service.Score(Clip("c", 0, duration), video is null ? null : TimeSpan.FromSeconds(video.Value)).Factors.Single(f => f.Name == factor).Points;

        // Read in pairs: 15 and 60 s give 60 points, 10 and 90 s give 40, and 9 and 91 s give 20.
        // So 15 and 60 are both inside the top band, and 10 and 90 are the edges of the next one.
        Assert.Equal([60, 60, 40, 40, 20, 20], new[] { 15, 60, 10, 90, 9, 91 }.Select(seconds => Points(seconds, null, "Duração")));
        // With no video length the position factor gives 20. A 30 s clip at 0 in a 30 s video
        // gives 40, and in a 29 s video, where the clip runs past the end, it gives 0.
        Assert.Equal([20, 40, 0], new double?[] { null, 30, 29 }.Select(video => Points(30, video, "Posição")));
        Assert.Equal(100, service.Score(Clip("c", 0, 30), TimeSpan.FromSeconds(30)).Score);

        var queue = new ClipQueueService().ScoreQueue([Clip("curto", 0, 5), Clip("tarde", 20, 30), Clip("cedo", 10, 30)], TimeSpan.FromMinutes(1));
        // Both 30 s clips score 100, yet the output does not keep their input order: the clip
        // starting at 10 s comes before the one at 20 s. The 5 s clip comes last with 60.
        Assert.Equal(["cedo", "tarde", "curto"], queue.Select(clip => clip.Id));
        Assert.Equal([100, 100, 60], queue.Select(clip => clip.ViralScore!.Score));
    }

    [Fact]
    public void CreateDemoQueue_KeepsClipsInsideShortVideos()
    {
        var service = new ClipQueueService();

        // A 30 s video spreads the starts to 0, 3 and 5. A 6 s video pulls all three back to 0. A
        // zero-length video still yields three numbered clips.
        Assert.Equal([0, 3, 5], service.CreateDemoQueue(TimeSpan.FromSeconds(30)).Select(clip => clip.Start.TotalSeconds));
        Assert.Equal([0, 0, 0], service.CreateDemoQueue(TimeSpan.FromSeconds(6)).Select(clip => clip.Start.TotalSeconds));
        Assert.Equal(["clip-001", "clip-002", "clip-003"], service.CreateDemoQueue(TimeSpan.Zero).Select(clip => clip.Id));
    }

    [Fact]
    public void FromKind_AndTheCutRequestsDefaults()
    {
        Assert.Equal(ExportPreset.Fast, ExportPreset.FromKind(ExportPresetKind.Fast));
        Assert.Equal(ExportPreset.Quality, ExportPreset.FromKind(ExportPresetKind.Quality));
        Assert.Equal(ExportPreset.Compatibility, ExportPreset.FromKind((ExportPresetKind)42));
        Assert.All(Enum.GetValues<OutputFormatKind>(), kind => Assert.Equal(kind, OutputFormat.FromKind(kind).Kind));
        Assert.Equal(OutputFormat.Original, OutputFormat.FromKind((OutputFormatKind)42));

        // No preset or format is passed, so the checks below show the defaults the request falls
        // back to.
        var request = new VideoCutRequest("in.mp4", "out.mp4", TimeSpan.Zero, TimeSpan.FromSeconds(1), "libx264");
        Assert.Equal(ExportPreset.Compatibility, request.EffectivePreset);
        Assert.Equal(OutputFormat.VerticalShortSafeBlur, request.EffectiveOutputFormat);
    }

    [Fact]
    public async Task CutAsync_EachFormatGivesItsFrameSize()
    {
        var folder = TestMedia.TempFolder();
        foreach (var kind in Enum.GetValues<OutputFormatKind>())
        {
            var output = Path.Combine(folder, $"{kind}.mp4");
            // Cuts 0.5 s starting at 1 s, with an empty encoder string and the Fast preset.
            var request = new VideoCutRequest(TestMedia.Video, output, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5), "", ExportPreset.Fast, OutputFormat.FromKind(kind));

            // A result of 0 is expected for a successful cut.
            Assert.Equal(0, await new FfmpegCutService().CutAsync(request, Token));
            var info = await new FfprobeService().ProbeAsync(output, Token);
            // Only Original keeps the source's 320x240; every other kind yields a 1080x1920
            // portrait frame.
            Assert.Equal(kind == OutputFormatKind.Original ? "320x240" : "1080x1920", info.Resolution);
        }
    }

    [Fact]
    public async Task ExportAsync_CutsVerticalClips_AndBurnsTheSubtitleAtTheVideosTime()
    {
        // The name has a colon, an apostrophe, a comma and brackets, all of which have meaning
        // inside ffmpeg filter arguments, so the path must still reach the subtitle burn intact.
        var subtitle = Path.Combine(TestMedia.TempFolder(), "legenda: final's, [v1].srt");
        // The cue runs from 3 s to 5 s in the source video's time.
        await File.WriteAllTextAsync(subtitle, "1\n00:00:03,000 --> 00:00:05,000\nLEGENDA QUEIMADA\n", Token);
        var clips = new[] { Clip("clip-001", 0, 1), Clip("clip-002", 3, 1) };

        async Task<ClipQueueExportResult> Export(string? subtitlePath) => await new ClipQueueService().ExportAsync(
            new ClipQueueExportRequest(TestMedia.Video, TestMedia.TempFolder(), "libx264", ExportPreset.Compatibility,
                OutputFormat.VerticalShortSafeBlur, clips, TimeSpan.FromSeconds(6), subtitlePath),
            Token);

        var plain = await Export(null);
        var subtitled = await Export(subtitle);

        Assert.Equal(2, subtitled.CompletedCount);
        foreach (var clip in subtitled.Clips)
            Assert.Equal("1080x1920", (await new FfprobeService().ProbeAsync(clip.OutputPath!, Token)).Resolution);

        byte[] Bytes(ClipQueueExportResult result, string id) => File.ReadAllBytes(result.Clips.Single(clip => clip.Id == id).OutputPath!);
        // clip-001 covers 0–1 s, before the cue, so it is byte-identical to the plain export.
        // clip-002 covers 3–4 s, inside the cue, so it differs. This shows the cue is placed by
        // source time, not by time within each clip.
        Assert.Equal(Bytes(plain, "clip-001"), Bytes(subtitled, "clip-001"));
        Assert.NotEqual(Bytes(plain, "clip-002"), Bytes(subtitled, "clip-002"));
    }

    [Fact]
    public async Task ExportAsync_RetriesAFailedEncoderWithLibx264_AndMarksACutThatStillFailsAsFailed()
    {
        async Task<ClipJob> Export(string input) => (await new ClipQueueService().ExportAsync(
            new ClipQueueExportRequest(input, TestMedia.TempFolder(), "h264_nvenc", ExportPreset.Fast, OutputFormat.Original, [Clip("clip-001", 0, 1)]),
            Token)).Clips.Single();

        // Completed is expected whether or not h264_nvenc works on the machine.
        Assert.Equal(ClipJobStatus.Completed, (await Export(TestMedia.Video)).Status);

        // A missing input fails with both encoders, so the job is marked Failed with ffmpeg's
        // exit-code message instead of throwing.
        var failed = await Export(Path.Combine(TestMedia.TempFolder(), "sumiu.mp4"));
        Assert.Equal(ClipJobStatus.Failed, failed.Status);
        Assert.Equal("FFmpeg falhou com código 1.", failed.ErrorMessage);
    }
}
