/*
 * Runs ffprobe for JSON format and stream data and fails with ffprobe's error text on a non-zero
 * exit. Otherwise it builds a VideoInfo from the first video stream, the first audio stream and
 * the container duration; missing fields become null or zero.
 */
using System.Globalization;
using System.Text.Json;
using ClipGenPro.Core;

namespace ClipGenPro.Video;

/// <summary>
/// Reads a video's real metadata with ffprobe.
/// </summary>
public sealed class FfprobeService
{
    private readonly FfmpegToolLocator _toolLocator = new();

    /// <summary>
    /// Throws with ffprobe's own message when the file cannot be read as a video.
    /// </summary>
    public async Task<VideoInfo> ProbeAsync(string path, CancellationToken cancellationToken = default)
    {
        // -v error keeps stderr down to real errors, which is the text the exception carries.
        var result = await FfmpegProcess.RunAsync(
            _toolLocator.ResolveFfprobePath(),
            ["-v", "error", "-print_format", "json", "-show_format", "-show_streams", path],
            cancellationToken);
        if (result.ExitCode != 0)
        {
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(result.Error)
                ? $"ffprobe falhou com código {result.ExitCode}."
                : result.Error.Trim());
        }

        using var json = JsonDocument.Parse(result.Output);
        var root = json.RootElement;
        // Streams are cast to nullable so FirstOrDefault gives null when no stream matches, which
        // the helpers below turn into null fields.
        var streams = root.TryGetProperty("streams", out var list) ? list.EnumerateArray().Cast<JsonElement?>().ToList() : [];
        var video = streams.FirstOrDefault(stream => Text(stream, "codec_type") == "video");
        var audio = streams.FirstOrDefault(stream => Text(stream, "codec_type") == "audio");

        // GetProperty throws when the output has no format object; a missing or unparsable
        // duration gives zero length.
        var seconds = Number(Text(root.GetProperty("format"), "duration")) ?? 0;
        // Width, height, rate and codecs stay null for a file without a video stream; the last
        // argument is true when any audio stream exists.
        return new VideoInfo(
            path,
            new FileInfo(path).Length,
            TimeSpan.FromSeconds(seconds),
            Integer(video, "width"),
            Integer(video, "height"),
            Rate(Text(video, "avg_frame_rate")) ?? Rate(Text(video, "r_frame_rate")),
            Text(video, "codec_name"),
            Text(audio, "codec_name"),
            audio is not null);
    }

    private static string? Text(JsonElement? element, string name)
        => element is { } value && value.TryGetProperty(name, out var property) ? property.GetString() : null;

    private static int? Integer(JsonElement? element, string name)
        => element is { } value && value.TryGetProperty(name, out var property) && property.TryGetInt32(out var number) ? number : null;

    /// <summary>
    /// Invariant culture, so 12.5 parses the same on a machine that writes decimals with a comma.
    /// </summary>
    private static double? Number(string? text)
        => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;

    /// <summary>
    /// ffprobe gives rates as "num/den", such as "30000/1001"; "0/0" means unknown.
    /// </summary>
    private static double? Rate(string? text)
    {
        // 25/1 gives 25; a zero denominator or anything but exactly one slash gives null, and
        // ProbeAsync then falls back to r_frame_rate.
        var parts = text?.Split('/');
        return parts is [var numerator, var denominator] && Number(numerator) is { } num && Number(denominator) is { } den && den > 0
            ? num / den
            : null;
    }
}
