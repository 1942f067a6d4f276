using System.Globalization;
using System.Text.RegularExpressions;
using ClipGenPro.Core;

namespace ClipGenPro.Video;

/// <summary>
/// Cuts one clip out of a video with FFmpeg, in the request's output format and export preset.
/// </summary>
public sealed class FfmpegCutService
{
    private readonly FfmpegToolLocator _toolLocator = new();

    /// <summary>
    /// Returns FFmpeg's exit code: 0 when the clip was written.
    /// </summary>
    public async Task<int> CutAsync(VideoCutRequest request, CancellationToken cancellationToken = default)
    {
        var preset = request.EffectivePreset;
        var quality = preset.VideoQualityArgument;
        var encoder = string.IsNullOrWhiteSpace(request.EncoderName) ? "libx264" : request.EncoderName;

        var filters = new List<string>();
        if (request.EffectiveOutputFormat.VideoFilter is { } formatFilter)
            filters.Add(formatFilter);
        if (request.SubtitlePath is { } subtitlePath)
        {
            // The seek before -i starts the clip at time zero, so the subtitles are drawn at the
            // video's own time and the clip's time is put back after them.
            filters.Add($"setpts=PTS+{Seconds(request.Start)}/TB,subtitles={EscapeFilterValue(subtitlePath)},setpts=PTS-STARTPTS");
        }

        var args = new List<string>
        {
            "-y", "-hide_banner", "-loglevel", "error",
            "-ss", Seconds(request.Start),
            "-i", request.InputPath,
            "-t", Seconds(request.Duration)
        };
        if (filters.Count > 0)
            args.AddRange(["-vf", string.Join(',', filters)]);

        args.AddRange(["-c:v", encoder]);
        args.AddRange(encoder switch
        {
            "libx264" => ["-crf", quality, "-preset", preset.VideoPresetArgument],
            "h264_nvenc" => ["-cq", quality],
            "h264_amf" => ["-rc", "cqp", "-qp_i", quality, "-qp_p", quality],
            "h264_qsv" => ["-global_quality", quality],
            _ => []
        });
        if (preset.ForceYuv420p)
            args.AddRange(["-pix_fmt", "yuv420p"]);
        args.AddRange(["-c:a", "aac", "-b:a", preset.AudioBitrate]);
        if (preset.FastStart)
            args.AddRange(["-movflags", "+faststart"]);
        args.Add(request.OutputPath);

        var result = await FfmpegProcess.RunAsync(_toolLocator.ResolveFfmpegPath(), args, cancellationToken);
        return result.ExitCode;
    }

    private static string Seconds(TimeSpan time) => time.TotalSeconds.ToString("0.###", CultureInfo.InvariantCulture);

    /// <summary>
    /// Escapes a value twice with backslashes: once for the filter's option, once for the
    /// filtergraph around it.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        var option = Regex.Replace(value, @"[\\':]", @"\$0");
        return Regex.Replace(option, @"[\\'\[\],;]", @"\$0");
    }
}
