using System.Diagnostics;
using Avalonia;
using Avalonia.Headless;
using ClipGenPro.Tests;

[assembly: AvaloniaTestApplication(typeof(TestMedia))]

namespace ClipGenPro.Tests;

/// <summary>
/// Starts the program's own App without a screen, and makes the short videos that the tests cut.
/// </summary>
public static class TestMedia
{
    private static readonly Lazy<string> SixSecondVideo = new(() =>
    {
        var path = Path.Combine(TempFolder(), "fonte.mp4");
        using var ffmpeg = Process.Start("ffmpeg",
            $"-y -loglevel error -f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine=frequency=440 -t 6 -c:v libx264 -pix_fmt yuv420p -c:a aac \"{path}\"");
        ffmpeg.WaitForExit();
        return path;
    });

    /// <summary>
    /// A 6 s, 320x240, 25 fps H.264 video with an AAC sine tone.
    /// </summary>
    public static string Video => SixSecondVideo.Value;

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<ClipGenPro.App.App>()
            .UseSkia()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public static string TempFolder()
    {
        var path = Path.Combine(Path.GetTempPath(), "clipgen-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
