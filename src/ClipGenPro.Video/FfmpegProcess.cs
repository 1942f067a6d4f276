using System.Diagnostics;

namespace ClipGenPro.Video;

/// <summary>
/// Runs FFmpeg or ffprobe with an argument list and collects what they print.
/// </summary>
internal static class FfmpegProcess
{
    public static async Task<(int ExitCode, string Output, string Error)> RunAsync(
        string fileName,
        IEnumerable<string> arguments,
        CancellationToken cancellationToken)
    {
        var startInfo = new ProcessStartInfo(fileName, arguments)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        using var process = Process.Start(startInfo)!;
        using var killOnCancel = cancellationToken.Register(() => process.Kill());
        // Both streams are drained while waiting, so a full pipe cannot block the tool.
        var output = process.StandardOutput.ReadToEndAsync(cancellationToken);
        var error = process.StandardError.ReadToEndAsync(cancellationToken);
        await process.WaitForExitAsync(cancellationToken);
        return (process.ExitCode, await output, await error);
    }
}
