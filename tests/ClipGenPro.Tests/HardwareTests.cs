/*
 * Tests encoder detection on the real machine, the rules SelectBest uses to choose an encoder, and
 * the hints DriverProfileService gives for each mix of GPU encoders.
 */
using ClipGenPro.Hardware;

namespace ClipGenPro.Tests;

public class HardwareTests
{
    /// <summary>
    /// Uses the enum name as both display and FFmpeg name, so a test that needs the real libx264
    /// name sets it with a with-copy.
    /// </summary>
    private static EncoderOption Option(VideoEncoder encoder, bool compiled, bool usable, int priority = 5, string? failure = null)
        => new(encoder, encoder.ToString(), encoder.ToString(), compiled, usable, priority, failure);

    /// <summary>
    /// Expects four encoders checked with only libx264 working, so it fails on a machine where a
    /// GPU encoder is available.
    /// </summary>
    [Fact]
    public async Task DetectAsync_OnThisMachine_Libx264IsUsableAndChosenWithoutGpu()
    {
        var detector = new FfmpegHardwareDetector();

        var options = await detector.DetectAsync(TestContext.Current.CancellationToken);
        var best = detector.SelectBest(options);

        Assert.Equal(4, options.Count);
        Assert.True(options.Single(option => option.FfmpegName == "libx264").UsableNow);
        Assert.DoesNotContain(options, option => option.Encoder != VideoEncoder.CpuX264 && option.Available);
        Assert.Equal("libx264", best.FfmpegName);
    }

    [Fact]
    public void SelectBest_TakesTheLowestPriorityAvailable_ElseLibx264_ElseANewCpuOption()
    {
        var detector = new FfmpegHardwareDetector();
        var nvidia = Option(VideoEncoder.NvidiaNvenc, true, true, 1);
        var intel = Option(VideoEncoder.IntelQuickSync, true, true, 3);
        // The with-copy gives this option the name libx264, under which the fallback case expects
        // it to be picked.
        var failedCpu = Option(VideoEncoder.CpuX264, true, false, 99) with { FfmpegName = "libx264" };

        Assert.Same(nvidia, detector.SelectBest([intel, nvidia, failedCpu]));
        Assert.Same(failedCpu, detector.SelectBest([Option(VideoEncoder.AmdAmf, true, false, 2), failedCpu]));
        Assert.False(detector.SelectBest([]).UsableNow);
    }

    [Fact]
    public void BuildProfile_FollowsTheVendorOrderAndExplainsGpuProblems()
    {
        var service = new DriverProfileService();
        var cpu = Option(VideoEncoder.CpuX264, true, true, 99);

        // AMD wins over NVIDIA even when NVIDIA has the better priority number.
        var both = service.BuildProfile([Option(VideoEncoder.NvidiaNvenc, true, true, 1), Option(VideoEncoder.AmdAmf, true, true, 2), cpu], cpu);
        Assert.Contains("AMD", both.Title);

        // Each hint case appends a working CPU option, so only the GPU options differ between
        // cases.
        string Hint(params EncoderOption[] gpus) => service.BuildProfile([.. gpus, cpu], cpu).RecommendedAction;
        // The cases set the hint order: AMD built in but failing, then NVIDIA, then Intel, then
        // AMD not built in, and a driver-update message when there is no GPU option.
        Assert.StartsWith("AMD AMF aparece", Hint(Option(VideoEncoder.AmdAmf, true, false), Option(VideoEncoder.NvidiaNvenc, true, false)));
        Assert.StartsWith("NVIDIA NVENC aparece", Hint(Option(VideoEncoder.AmdAmf, false, false), Option(VideoEncoder.NvidiaNvenc, true, false)));
        Assert.StartsWith("Intel Quick Sync aparece", Hint(Option(VideoEncoder.IntelQuickSync, true, false)));
        Assert.StartsWith("AMD AMF não apareceu", Hint(Option(VideoEncoder.AmdAmf, false, false)));
        Assert.StartsWith("Atualize o driver oficial", Hint());

        // When every option fails, the notes carry the chosen option's failure reason.
        var failed = Option(VideoEncoder.CpuX264, true, false, 99, "x264 falhou");
        var nothing = service.BuildProfile([failed], failed);
        Assert.Equal("x264 falhou", nothing.Notes);

        // The expected lines show that a blank Status is left out, leaving title, action, a driver
        // line and notes.
        var message = (nothing with { Status = " " }).ToUserMessage().Split(Environment.NewLine);
        Assert.Equal([nothing.Title, nothing.RecommendedAction, "Driver oficial: https://ffmpeg.org/", "x264 falhou"], message);
    }
}
