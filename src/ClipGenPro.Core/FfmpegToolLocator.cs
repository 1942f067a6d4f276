namespace ClipGenPro.Core;

/// <summary>
/// Finds FFmpeg and ffprobe: the copies bundled under tools/ffmpeg/bin beside the program first,
/// then the bare names, which the system's PATH resolves.
/// </summary>
public sealed class FfmpegToolLocator
{
    public string ResolveFfmpegPath() => Resolve("ffmpeg");

    public string ResolveFfprobePath() => Resolve("ffprobe");

    private static string Resolve(string tool)
    {
        var fileName = OperatingSystem.IsWindows() ? tool + ".exe" : tool;
        var bundled = Path.Combine(AppContext.BaseDirectory, "tools", "ffmpeg", "bin", fileName);
        return File.Exists(bundled) ? bundled : fileName;
    }
}
