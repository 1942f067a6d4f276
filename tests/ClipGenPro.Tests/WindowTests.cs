/*
 * Each test builds its own MainWindow and works it only through named controls: reading
 * TextBlocks, setting TextBox text and raising Click on buttons found by their label. The
 * assertions check the texts the window writes after the GPU diagnostic, video loading, queue
 * edits, timeline adjustments, export, and bridge start and stop. Loading and export are awaited
 * directly. The diagnostic that starts when the window is shown is polled instead.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using ClipGenPro.App;

namespace ClipGenPro.Tests;

/// <summary>
/// Drives the program's own window: its buttons are clicked through their Click events.
/// </summary>
public class WindowTests
{
    private static string Text(Window window, string name)
        => window.FindControl<TextBlock>(name)!.Text ?? "";

    private static void Type(Window window, string name, string text)
        => window.FindControl<TextBox>(name)!.Text = text;

    private static void Click(Control root, string content, int index = 0)
        => root.GetLogicalDescendants().OfType<Button>().Where(button => Equals(button.Content, content)).ElementAt(index)
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static List<Button> Queue(Window window)
        => window.FindControl<StackPanel>("ClipQueuePanel")!.Children.Cast<Button>().ToList();

    [AvaloniaFact]
    public async Task Opening_RunsTheGpuDiagnosticByItself_AndFillsTheThreeTiles()
    {
        var window = new MainWindow();
        window.Show();

        // Waits at most 600 × 100 ms = 60 s, for as long as the hint still shows its initial
        // message, which means until the diagnostic started by Show finishes.
        for (var i = 0; i < 600 && Text(window, "DriverHintText").StartsWith("O app vai testar"); i++)
            await Task.Delay(100);

        Assert.Equal("CPU libx264", Text(window, "EncoderText"));
        Assert.Contains("✅ CPU libx264: funcionando", Text(window, "GpuStatusText"));
        Assert.StartsWith("Perfil seguro — CPU/libx264", Text(window, "DriverHintText"));
    }

    [AvaloniaFact]
    public async Task LoadVideo_ShowsItsData_AndAnUnreadableFileShowsTheError()
    {
        var window = new MainWindow();

        await window.LoadVideoAsync(TestMedia.Video);
        Assert.Equal("fonte.mp4", Text(window, "SelectedFileText"));
        Assert.Equal("Resolução: 320x240", Text(window, "ResolutionText"));
        Assert.Equal("Duração: 00:06", Text(window, "DurationText"));
        Assert.Equal("FPS: 25", Text(window, "FpsText"));
        Assert.Equal("Codec: h264", Text(window, "CodecText"));
        // The timeline slider's maximum equals the video's length in seconds.
        Assert.Equal(6, window.FindControl<Slider>("TimelineStartSlider")!.Maximum);

        // A failed load puts the error where the file name goes and resets the metadata tiles to a
        // dash.
        await window.LoadVideoAsync(Path.Combine(TestMedia.TempFolder(), "sumiu.mp4"));
        Assert.StartsWith("Não foi possível ler o vídeo: ", Text(window, "SelectedFileText"));
        Assert.Equal("Resolução: —", Text(window, "ResolutionText"));
    }

    [AvaloniaFact]
    public void ClipQueue_AddsScoresRemovesAndClears()
    {
        var window = new MainWindow();

        Type(window, "ClipTitleInput", "Gancho");
        Click(window, "Adicionar clip");
        Type(window, "ClipTitleInput", "Longo");
        // The 240s preset writes 04:00 into the duration box.
        Click(window, "240s");
        Assert.Equal("04:00", window.FindControl<TextBox>("ClipDurationInput")!.Text);
        Click(window, "Adicionar clip");
        Assert.Equal(["clip-001", "clip-002"], Queue(window).Select(item => item.Tag));
        Assert.StartsWith("Gancho\n00:00 → 00:30 • score 80 • pendente", (string)Queue(window)[0].Content!);
        // The tile shows 60, not the first clip's 80. That equals the average of 80 and 40, the 20
        // + 20 a 240 s clip with no loaded video gets from the duration and position bands.
        Assert.Equal("60", Text(window, "ViralScoreText"));

        // 75 seconds is not valid, so no clip is added and the error shows in OutputText.
        Type(window, "ClipStartInput", "1:75");
        Click(window, "Adicionar clip");
        Assert.Equal(2, Queue(window).Count);
        Assert.StartsWith("Tempo inválido", Text(window, "OutputText"));

        Click(window, "Remover último");
        Assert.Equal(["clip-001"], Queue(window).Select(item => item.Tag));
        Click(window, "Limpar fila");
        Assert.Empty(Queue(window));
        Assert.Equal("—", Text(window, "ViralScoreText"));
    }

    [AvaloniaFact]
    public void Timeline_AdjustsTheSelectedClip_AndApplyingWithoutOneChangesNothing()
    {
        var window = new MainWindow();
        // Start 00:10 with the default 30 s duration gives 00:10 → 00:40.
        Type(window, "ClipStartInput", "00:10");
        Click(window, "Adicionar clip");

        // With no clip selected, Aplicar only sets a hint in the title and leaves the queue entry
        // unchanged.
        Click(window, "Aplicar");
        Assert.EndsWith("selecione um clip na fila antes de aplicar", Text(window, "TimelineTitleText"));
        Assert.StartsWith("Novo corte\n00:10 → 00:40", (string)Queue(window)[0].Content!);

        // Clicking a queue entry selects it for the timeline.
        Queue(window)[0].RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal("Timeline magnética real — Novo corte", Text(window, "TimelineTitleText"));
        Click(window, "◀ -5s");
        Click(window, "+1s ▶");
        Click(window, "Duração +1s");
        // −5 s then +1 s moves the start from 10 to 6, and +1 s makes the duration 31, so applying
        // gives 00:06 → 00:37.
        Assert.Equal("início: 00:06 • duração: 00:31", Text(window, "TimelineSummaryText"));
        var clipBar = window.FindControl<Border>("TimelineClipBar")!;
        Assert.Equal(Color.FromArgb(0x99, 0x22, 0xD3, 0xEE), ((ISolidColorBrush)clipBar.Background!).Color);
        Click(window, "Aplicar agora");

        Assert.StartsWith("Novo corte\n00:06 → 00:37", (string)Queue(window)[0].Content!);
    }

    [AvaloniaFact]
    public async Task Export_CutsTheQueueIntoTheChosenFolder_OrSaysWhatIsMissing()
    {
        var window = new MainWindow();
        var folder = TestMedia.TempFolder();
        window.SetOutputFolder(folder);
        Assert.Equal(folder, Text(window, "OutputFolderText"));
        window.SetSubtitle("legenda.srt");
        // Clearing the subtitle means the export below runs without a burn-in.
        Click(window, "Limpar legenda");
        Assert.Equal("Nenhuma legenda selecionada", Text(window, "SubtitleFileText"));

        // The missing-video check comes before the empty-queue check, so each message appears only
        // in this order.
        await window.ExportQueueAsync();
        Assert.Equal("Selecione um vídeo antes de exportar.", Text(window, "OutputText"));
        await window.LoadVideoAsync(TestMedia.Video);
        await window.ExportQueueAsync();
        Assert.Equal("A fila está vazia: adicione pelo menos um clip.", Text(window, "OutputText"));

        Type(window, "ClipDurationInput", "00:01");
        Click(window, "Adicionar clip");
        await window.ExportQueueAsync();

        Assert.Equal($"✅ 1 clip(s) exportado(s), 0 com falha, em {folder}", Text(window, "OutputText"));
        Assert.Equal("1", Text(window, "ClipsText"));
        Assert.EndsWith("concluído", (string)Queue(window)[0].Content!);
        Assert.True(File.Exists(Path.Combine(folder, "clip-001-Novo-corte.mp4")));
    }

    [AvaloniaFact]
    public void Bridge_StartShowsUrlQrAndFolder_AndStopPutsThemBack()
    {
        var window = new MainWindow();

        Click(window, "Iniciar bridge");
        // The URL is any host on port 8765.
        Assert.Matches(@"^http://[^/]+:8765/$", Text(window, "BridgeUrlText"));
        Assert.NotNull(window.FindControl<Image>("BridgeQrImage")!.Source);
        // Strips the "Pasta: " label to get the bare path.
        var folder = Text(window, "BridgeFolderText")["Pasta: ".Length..];
        Assert.True(Path.IsPathRooted(folder));
        Assert.EndsWith(Path.Combine("ClipGenPro", "Recebidos"), folder);
        Assert.Equal("Ativo", Text(window, "BridgeStatusText"));

        // Parar restores all four texts and clears the QR image.
        Click(window, "Parar");
        Assert.Equal("Bridge parado", Text(window, "BridgeUrlText"));
        Assert.Null(window.FindControl<Image>("BridgeQrImage")!.Source);
        Assert.Equal("Pasta: —", Text(window, "BridgeFolderText"));
        Assert.Equal("QR", Text(window, "BridgeStatusText"));
    }
}
