/*
 * Finds which H.264 encoders the bundled FFmpeg offers and which of them really work. DetectAsync
 * runs `-encoders` once, then checks four fixed candidates in turn. A candidate that appears in
 * the listing gets a one-second test encode of a synthetic pattern into a temp file. The exit code
 * of that run sets UsableNow, and the last output lines become FailureReason. Each candidate
 * yields one EncoderOption, in candidate order. SelectBest then picks from that list. Every
 * process goes through RunProcessCaptureAsync, which turns any exception into exit code -1 instead
 * of throwing.
 */
using System.Diagnostics;
using ClipGenPro.Core;

namespace ClipGenPro.Hardware;

public sealed class FfmpegHardwareDetector
{
    public async Task<IReadOnlyList<EncoderOption>> DetectAsync(CancellationToken cancellationToken = default)
    {
        // Priority is used only by SelectBest, where the lowest value wins, and 99 keeps the CPU
        // encoder last. The array order fixes the order of the returned list.
        var candidates = new[]
        {
            new EncoderCandidate(VideoEncoder.NvidiaNvenc, "h264_nvenc", "NVIDIA NVENC", 1),
            new EncoderCandidate(VideoEncoder.AmdAmf, "h264_amf", "AMD AMF", 2),
            new EncoderCandidate(VideoEncoder.IntelQuickSync, "h264_qsv", "Intel Quick Sync", 3),
            new EncoderCandidate(VideoEncoder.CpuX264, "libx264", "CPU libx264", 99)
        };

        // Only the text of this run is searched. If FFmpeg cannot start, the text is the exception
        // message, and each candidate will normally be marked as not compiled.
        var encodersOutput = await RunProcessCaptureAsync(_toolLocator.ResolveFfmpegPath(), "-hide_banner -encoders", cancellationToken);
        var options = new List<EncoderOption>();

        foreach (var candidate in candidates)
        {
            var compiled = HasEncoder(encodersOutput.Output, candidate.FfmpegName);
            if (!compiled)
            {
                // Encoders absent from the listing get both flags false and skip the test encode.
                options.Add(new EncoderOption(candidate.Encoder, candidate.FfmpegName, candidate.DisplayName, false, false, candidate.Priority, "Encoder não está compilado/disponível neste FFmpeg."));
                continue;
            }

            // Each test is a separate FFmpeg process, and the tests run one after another.
            var usable = await TestEncoderUsabilityAsync(candidate.FfmpegName, cancellationToken);
            options.Add(new EncoderOption(candidate.Encoder, candidate.FfmpegName, candidate.DisplayName, true, usable.ExitCode == 0, candidate.Priority, usable.ExitCode == 0 ? null : SummarizeFailure(usable.Output)));
        }

        return options;
    }

    /// <summary>
    /// Take the lowest-priority option among the Available ones. For example, NVENC unavailable,
    /// AMF available (2) and CPU available (99) gives AMF. If none is available, the existing
    /// libx264 entry is returned even if it failed. An empty list gives a freshly built libx264
    /// option with both flags false.
    /// </summary>
    public EncoderOption SelectBest(IReadOnlyList<EncoderOption> options)
    {
        return options
            .Where(option => option.Available)
            .OrderBy(option => option.Priority)
            .FirstOrDefault()
            ?? options.FirstOrDefault(option => option.FfmpegName == "libx264")
            ?? new EncoderOption(VideoEncoder.CpuX264, "libx264", "CPU libx264", false, false, 99, "Nenhum encoder utilizável encontrado.");
    }

    private async Task<ProcessResult> TestEncoderUsabilityAsync(string encoderName, CancellationToken cancellationToken)
    {
        // The GUID keeps concurrent tests of the same encoder from sharing one file.
        var tempFile = Path.Combine(Path.GetTempPath(), $"clipgen-encoder-test-{encoderName}-{Guid.NewGuid():N}.mp4");
        // Encodes one second of a 320x180, 15 fps test pattern with no audio. `-y` overwrites the
        // file, and `-loglevel error` limits output to errors, which SummarizeFailure then
        // reports.
        var args = string.Join(' ', new[]
        {
            "-y",
            "-hide_banner",
            "-loglevel error",
            "-f lavfi",
            "-i testsrc=size=320x180:rate=15",
            "-t 1",
            "-an",
            "-c:v", encoderName,
            Quote(tempFile)
        });

        try
        {
            return await RunProcessCaptureAsync(_toolLocator.ResolveFfmpegPath(), args, cancellationToken);
        }
        finally
        {
            // The file is removed even when the run fails or is cancelled.
            TryDelete(tempFile);
        }
    }

    private readonly FfmpegToolLocator _toolLocator;

    public FfmpegHardwareDetector(FfmpegToolLocator? toolLocator = null)
    {
        _toolLocator = toolLocator ?? new FfmpegToolLocator();
    }

    private static bool HasEncoder(string output, string encoderName)
    {
        return output.Contains(encoderName, StringComparison.OrdinalIgnoreCase);
    }

    private static async Task<ProcessResult> RunProcessCaptureAsync(string fileName, string arguments, CancellationToken cancellationToken)
    {
        try
        {
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            process.Start();
            // Cancellation kills the started process. The registration is disposed when the method
            // returns.
            using var killOnCancel = cancellationToken.Register(() => process.Kill());
            // Both pipes are drained at the same time before waiting, so a full buffer on either
            // stream cannot stall FFmpeg.
            var stdoutTask = process.StandardOutput.ReadToEndAsync(cancellationToken);
            var stderrTask = process.StandardError.ReadToEndAsync(cancellationToken);
            await process.WaitForExitAsync(cancellationToken);
            return new ProcessResult(process.ExitCode, await stdoutTask + Environment.NewLine + await stderrTask);
        }
        catch (Exception ex)
        {
            // Any exception, cancellation included, becomes exit code -1 with its message, so
            // callers see a failed encoder rather than an exception.
            return new ProcessResult(-1, ex.Message);
        }
    }

    private static string SummarizeFailure(string output)
    {
        var lines = output
            .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(line => !string.IsNullOrWhiteSpace(line))
            .TakeLast(3)
            .ToArray();

        return lines.Length == 0
            ? "Encoder falhou no teste real, sem mensagem detalhada do FFmpeg."
            : string.Join(" | ", lines);
    }

    private static void TryDelete(string path)
    {
        try { if (File.Exists(path)) File.Delete(path); } catch { }
    }

    /// <summary>
    /// Wraps the value in double quotes and escapes embedded quotes with a backslash, so a temp
    /// path containing spaces stays a single argument.
    /// </summary>
    private static string Quote(string value) => "\"" + value.Replace("\"", "\\\"") + "\"";
    private sealed record EncoderCandidate(VideoEncoder Encoder, string FfmpegName, string DisplayName, int Priority);
    private sealed record ProcessResult(int ExitCode, string Output);
}
