/*
 * Drives the main window: it probes a chosen video, picks an FFmpeg encoder by running a hardware
 * diagnostic when the window opens, keeps a manually built clip queue and exports that queue to an
 * output folder. The queue lives in _clips. Every handler that edits it ends by calling ShowQueue,
 * which re-scores and redraws it. Clicking a queued clip loads its times into two timeline
 * sliders, and Apply writes them back into that clip by id. A local upload bridge can be started
 * on a fixed port and shown as a QR code.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using ClipGenPro.Core;
using ClipGenPro.Hardware;
using ClipGenPro.Video;
using QRCoder;

namespace ClipGenPro.App;

public partial class MainWindow
{
    /// <summary>
    /// Fixed port the bridge listens on; it also ends up in the URL shown and in the QR code.
    /// </summary>
    private const int BridgePort = 8765;
    private const string TimelineTitle = "Timeline magnética real";

    private readonly FfmpegHardwareDetector _detector = new();
    private readonly DriverProfileService _driverProfileService = new();
    private readonly FfprobeService _probeService = new();
    private readonly ClipQueueService _queueService = new();
    private readonly LocalBridgeServer _bridge = new();
    /// <summary>
    /// Where phone uploads land: a Recebidos folder under the user's Videos folder, computed once
    /// per window.
    /// </summary>
    private readonly string _bridgeFolder = VideosFolder("Recebidos");

    /// <summary>
    /// Null until a probe succeeds and again after a failed one; export refuses to run while it is
    /// null, and scoring then treats the video length as unknown.
    /// </summary>
    private VideoInfo? _video;
    private EncoderOption? _encoder;
    /// <summary>
    /// Reassigned, not only edited, by ShowQueue and by export, so keep no reference to the old
    /// list across those calls.
    /// </summary>
    private List<ClipJob> _clips = new();
    /// <summary>
    /// Feeds clip ids and only goes back to zero when the whole queue is cleared, so removing the
    /// last clip does not reuse its number.
    /// </summary>
    private int _clipCounter;
    /// <summary>
    /// Id of the clip last clicked in the queue; Apply looks it up again and only warns when that
    /// clip is gone.
    /// </summary>
    private string? _selectedClipId;
    private string _outputFolder = VideosFolder("Clips");
    /// <summary>
    /// Set after each export, so Open folder shows where the last export went even if the output
    /// folder changed since.
    /// </summary>
    private string? _lastExportFolder;
    private string? _subtitlePath;
    /// <summary>
    /// Running total of completed clips across all exports in this window; clearing the queue
    /// leaves it as is.
    /// </summary>
    private int _clipsMade;

    public MainWindow()
    {
        InitializeComponent();
        // Until this diagnostic finishes, _encoder stays null and an export passes no encoder
        // name.
        Opened += async (_, _) => await RunGpuDiagnosticAsync();
    }

    /// <summary>
    /// Each accessor looks its control up by name on every use, through Find, which assumes the
    /// control exists.
    /// </summary>
    private TextBlock SelectedFileText => Find<TextBlock>("SelectedFileText");
    private TextBlock ResolutionText => Find<TextBlock>("ResolutionText");
    private TextBlock DurationText => Find<TextBlock>("DurationText");
    private TextBlock FpsText => Find<TextBlock>("FpsText");
    private TextBlock CodecText => Find<TextBlock>("CodecText");
    private TextBlock EncoderText => Find<TextBlock>("EncoderText");
    private TextBlock GpuStatusText => Find<TextBlock>("GpuStatusText");
    private TextBlock DriverHintText => Find<TextBlock>("DriverHintText");
    private TextBlock OutputFolderText => Find<TextBlock>("OutputFolderText");
    private TextBlock SubtitleFileText => Find<TextBlock>("SubtitleFileText");
    private TextBlock OutputText => Find<TextBlock>("OutputText");
    private TextBlock ClipsText => Find<TextBlock>("ClipsText");
    private TextBlock ViralScoreText => Find<TextBlock>("ViralScoreText");
    private TextBox ClipTitleInput => Find<TextBox>("ClipTitleInput");
    private TextBox ClipStartInput => Find<TextBox>("ClipStartInput");
    private TextBox ClipDurationInput => Find<TextBox>("ClipDurationInput");
    private StackPanel ClipQueuePanel => Find<StackPanel>("ClipQueuePanel");
    private Slider TimelineStartSlider => Find<Slider>("TimelineStartSlider");
    private Slider TimelineDurationSlider => Find<Slider>("TimelineDurationSlider");
    private TextBlock TimelineTitleText => Find<TextBlock>("TimelineTitleText");
    private TextBlock TimelineSummaryText => Find<TextBlock>("TimelineSummaryText");
    private TextBlock TimelineStartText => Find<TextBlock>("TimelineStartText");
    private TextBlock TimelineDurationText => Find<TextBlock>("TimelineDurationText");
    private Border TimelineClipBar => Find<Border>("TimelineClipBar");
    private Image BridgeQrImage => Find<Image>("BridgeQrImage");
    private TextBlock BridgeUrlText => Find<TextBlock>("BridgeUrlText");
    private TextBlock BridgeFolderText => Find<TextBlock>("BridgeFolderText");
    private TextBlock BridgeStatusText => Find<TextBlock>("BridgeStatusText");

    // Input video

    private async void OnSelectVideoClick(object? sender, RoutedEventArgs e)
    {
        // A cancelled picker gives null and leaves the current video in place.
        if (await PickFileAsync("Selecionar vídeo", "Vídeos", "*.mp4", "*.mov", "*.mkv") is { } path)
            await LoadVideoAsync(path);
    }

    public async Task LoadVideoAsync(string path)
    {
        try
        {
            _video = await _probeService.ProbeAsync(path);
            SelectedFileText.Text = Path.GetFileName(path);
            // The start slider's range is the video length in whole seconds, at least 1: a 125.7 s
            // video gives 125 and a 0.4 s one gives 1, which keeps ShowTimeline's divisor above
            // zero.
            TimelineStartSlider.Maximum = Math.Max(1, Math.Floor(_video.Duration.TotalSeconds));
        }
        catch (Exception ex)
        {
            // Failure clears the video instead of keeping the previous one, so the labels below
            // fall back to the dash.
            _video = null;
            SelectedFileText.Text = $"Não foi possível ler o vídeo: {ex.Message}";
        }

        ResolutionText.Text = "Resolução: " + (_video?.Resolution ?? "—");
        DurationText.Text = "Duração: " + (_video is null ? "—" : FormatTime(_video.Duration));
        FpsText.Text = "FPS: " + (_video?.FramesPerSecond?.ToString("0.##") ?? "—");
        CodecText.Text = "Codec: " + (_video?.VideoCodec ?? "—");
        // Re-scores the queue against the new length, or against none after a failure.
        ShowQueue();
    }

    // GPU/driver diagnostic

    private async void OnRunGpuDiagnosticClick(object? sender, RoutedEventArgs e) => await RunGpuDiagnosticAsync();

    public async Task RunGpuDiagnosticAsync()
    {
        EncoderText.Text = "Detectando...";
        GpuStatusText.Text = "Testando NVIDIA, AMD, Intel e CPU...";
        // DetectAsync reports every encoder it tried and SelectBest picks one, which export later
        // passes on by its FFmpeg name.
        var options = await _detector.DetectAsync();
        _encoder = _detector.SelectBest(options);
        EncoderText.Text = _encoder.DisplayName;
        // One line per option: working, built into FFmpeg but failing with its reason, or not
        // built in at all.
        GpuStatusText.Text = string.Join(Environment.NewLine, options.Select(option =>
            option.Available ? $"✅ {option.DisplayName}: funcionando"
            : option.CompiledInFfmpeg ? $"❌ {option.DisplayName}: falhou — {option.FailureReason}"
            : $"➖ {option.DisplayName}: não compilado neste FFmpeg"));
        DriverHintText.Text = _driverProfileService.BuildProfile(options, _encoder).ToUserMessage();
    }

    // Output folder and subtitle

    private async void OnSelectOutputFolderClick(object? sender, RoutedEventArgs e)
    {
        var folders = await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = "Escolher pasta de saída" });
        // Only a folder with a local file-system path is used; anything else leaves the output
        // folder unchanged.
        if (folders.Count > 0 && folders[0].TryGetLocalPath() is { } path)
            SetOutputFolder(path);
    }

    public void SetOutputFolder(string path)
    {
        _outputFolder = path;
        OutputFolderText.Text = path;
    }

    private async void OnOpenOutputFolderClick(object? sender, RoutedEventArgs e) => await OpenFolderAsync(_lastExportFolder ?? _outputFolder);

    private async void OnSelectSubtitleClick(object? sender, RoutedEventArgs e)
    {
        if (await PickFileAsync("Selecionar legenda", "Legendas", "*.srt", "*.ass", "*.vtt") is { } path)
            SetSubtitle(path);
    }

    private void OnClearSubtitleClick(object? sender, RoutedEventArgs e) => SetSubtitle(null);

    public void SetSubtitle(string? path)
    {
        _subtitlePath = path;
        // Null clears the subtitle, and export then passes null on.
        SubtitleFileText.Text = path is null ? "Nenhuma legenda selecionada" : Path.GetFileName(path);
    }

    // Export

    private async void OnExportQueueClick(object? sender, RoutedEventArgs e) => await ExportQueueAsync();

    public async Task ExportQueueAsync()
    {
        // Both guards only report in the output text and leave the queue untouched.
        if (_video is null)
        {
            OutputText.Text = "Selecione um vídeo antes de exportar.";
            return;
        }

        if (_clips.Count == 0)
        {
            OutputText.Text = "A fila está vazia: adicione pelo menos um clip.";
            return;
        }

        // The folder is captured before the await, so the summary and _lastExportFolder name the
        // folder this export used even if another is picked meanwhile.
        var folder = _outputFolder;
        OutputText.Text = $"Exportando {_clips.Count} clip(s)...";
        var result = await _queueService.ExportAsync(new ClipQueueExportRequest(
            _video.Path,
            folder,
            _encoder?.FfmpegName,
            ExportPreset.Compatibility,
            OutputFormat.VerticalShortSafeBlur,
            _clips,
            _video.Duration,
            _subtitlePath));

        // The returned clips replace the queue and carry their new statuses into the list
        // ShowQueue draws.
        _clips = result.Clips.ToList();
        _lastExportFolder = folder;
        _clipsMade += result.CompletedCount;
        ClipsText.Text = _clipsMade.ToString();
        OutputText.Text = $"✅ {result.CompletedCount} clip(s) exportado(s), {result.FailedCount} com falha, em {folder}";
        ShowQueue();
    }

    // Manual clip queue

    private void OnAddClipClick(object? sender, RoutedEventArgs e)
    {
        // Both fields must parse as minutes:seconds; one bad field rejects the add and leaves the
        // queue as it was.
        if (!TryParseTime(ClipStartInput.Text, out var start) || !TryParseTime(ClipDurationInput.Text, out var duration))
        {
            OutputText.Text = "Tempo inválido: use mm:ss, por exemplo 01:30.";
            return;
        }

        // Ids are zero-padded to three digits: the third clip since the last clear is clip-003.
        // The start is not checked against the video here; scoring gives a clip that runs past the
        // end no position points.
        _clips.Add(new ClipJob($"clip-{++_clipCounter:000}", ClipTitleInput.Text?.Trim() ?? "", start, duration));
        ShowQueue();
    }

    private void OnDurationPresetClick(object? sender, RoutedEventArgs e)
    {
        // The button's Tag holds whole seconds as text: a Tag of 90 fills the field with 01:30.
        if (sender is Button { Tag: string seconds })
            ClipDurationInput.Text = FormatTime(TimeSpan.FromSeconds(int.Parse(seconds)));
    }

    private void OnRemoveLastClipClick(object? sender, RoutedEventArgs e)
    {
        if (_clips.Count > 0)
            _clips.RemoveAt(_clips.Count - 1);
        ShowQueue();
    }

    private void OnClearClipQueueClick(object? sender, RoutedEventArgs e)
    {
        _clips.Clear();
        _clipCounter = 0;
        ShowQueue();
    }

    private void ShowQueue()
    {
        // Scores are recomputed on every redraw, since a clip's times or the video length may have
        // changed.
        _clips = _queueService.ScoreQueue(_clips, _video?.Duration).ToList();
        ClipQueuePanel.Children.Clear();
        foreach (var clip in _clips)
        {
            var item = new Button
            {
                Content = $"{clip.Title}\n{FormatTime(clip.Start)} → {FormatTime(clip.End)} • score {clip.ViralScore?.Score} • {StatusText(clip.Status)}",
                Tag = clip.Id,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            item.Click += OnQueueClipClick;
            ClipQueuePanel.Children.Add(item);
        }

        // Mean score rounded to a whole number: scores 100 and 60 give 80; a clip without a score
        // counts as 0.
        ViralScoreText.Text = _clips.Count == 0 ? "—" : _clips.Average(clip => clip.ViralScore?.Score ?? 0).ToString("0");
    }

    // Magnetic timeline

    private void OnQueueClipClick(object? sender, RoutedEventArgs e)
    {
        // The button's Tag carries the clip id set in ShowQueue, which is how the click finds its
        // clip.
        var clip = _clips.First(clip => clip.Id == (string?)((Button)sender!).Tag);
        _selectedClipId = clip.Id;
        TimelineTitleText.Text = $"{TimelineTitle} — {clip.Title}";
        TimelineStartSlider.Value = clip.Start.TotalSeconds;
        TimelineDurationSlider.Value = clip.Duration.TotalSeconds;
        ShowTimeline();
    }

    private void OnTimelineSliderChanged(object? sender, RangeBaseValueChangedEventArgs e) => ShowTimeline();

    private void OnTimelineNudgeClick(object? sender, RoutedEventArgs e)
    {
        // The Tag has the form slider:step, such as start:-1 or duration:5; the first part picks
        // the slider and the second is the step in seconds.
        var parts = ((string)((Button)sender!).Tag!).Split(':');
        var slider = parts[0] == "start" ? TimelineStartSlider : TimelineDurationSlider;
        // Clamped to the slider's own range, so stepping past either end stops there.
        slider.Value = Math.Clamp(slider.Value + int.Parse(parts[1]), slider.Minimum, slider.Maximum);
    }

    private void OnApplyTimelineClick(object? sender, RoutedEventArgs e)
    {
        // Looking up by id rather than by position keeps the edit on the right clip after
        // ShowQueue rebuilt the list.
        var index = _clips.FindIndex(clip => clip.Id == _selectedClipId);
        if (index < 0)
        {
            TimelineTitleText.Text = $"{TimelineTitle} — selecione um clip na fila antes de aplicar";
            return;
        }

        // The with-copy keeps the clip's id, title and other fields and replaces only the two
        // times; ShowQueue then re-scores it.
        _clips[index] = _clips[index] with
        {
            Start = TimeSpan.FromSeconds(TimelineStartSlider.Value),
            Duration = TimeSpan.FromSeconds(TimelineDurationSlider.Value)
        };
        ShowQueue();
    }

    private void ShowTimeline()
    {
        var start = TimeSpan.FromSeconds(TimelineStartSlider.Value);
        var duration = TimeSpan.FromSeconds(TimelineDurationSlider.Value);
        TimelineStartText.Text = FormatTime(start);
        TimelineDurationText.Text = FormatTime(duration);
        TimelineSummaryText.Text = $"início: {FormatTime(start)} • duração: {FormatTime(duration)}";

        // Track width is the bar's parent width, or 0 without a parent, which gives a bar of no
        // width.
        var track = (TimelineClipBar.Parent as Control)?.Bounds.Width ?? 0;
        // Both values map to pixels against the start slider's maximum: on a 600 px track with a
        // maximum of 120, a start of 30 gives a left margin of 150 and a length of 20 gives a
        // width of 100. The width is also capped at the space left to the track's end.
        var left = track * TimelineStartSlider.Value / TimelineStartSlider.Maximum;
        TimelineClipBar.Margin = new Thickness(left, 0, 0, 0);
        TimelineClipBar.Width = Math.Min(track - left, track * TimelineDurationSlider.Value / TimelineStartSlider.Maximum);
    }

    // Local Bridge

    private void OnStartBridgeClick(object? sender, RoutedEventArgs e)
    {
        // A second Start while running is ignored, so the running listener and its QR code stay as
        // they are.
        if (_bridge.IsRunning)
            return;

        try
        {
            // Start can throw, for instance when the port cannot be bound; the message is shown
            // and the QR code and other labels are left as they were.
            _bridge.Start(_bridgeFolder, BridgePort);
        }
        catch (Exception ex)
        {
            BridgeUrlText.Text = $"Não foi possível iniciar o bridge: {ex.Message}";
            return;
        }

        // Encodes the bridge URL as a QR code with level Q error correction at 10 pixels per
        // module, as PNG bytes that are then decoded into a bitmap.
        var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(_bridge.Url, QRCodeGenerator.ECCLevel.Q)).GetGraphic(10);
        BridgeQrImage.Source = new Bitmap(new MemoryStream(png));
        BridgeUrlText.Text = _bridge.Url;
        BridgeFolderText.Text = "Pasta: " + _bridgeFolder;
        BridgeStatusText.Text = "Ativo";
    }

    private void OnStopBridgeClick(object? sender, RoutedEventArgs e)
    {
        // Runs whether or not the bridge was started, then resets every bridge label.
        _bridge.Stop();
        BridgeQrImage.Source = null;
        BridgeUrlText.Text = "Bridge parado";
        BridgeFolderText.Text = "Pasta: —";
        BridgeStatusText.Text = "QR";
    }

    private async void OnOpenBridgeFolderClick(object? sender, RoutedEventArgs e) => await OpenFolderAsync(_bridgeFolder);

    // Helpers

    private T Find<T>(string name) where T : Control => this.FindControl<T>(name)!;

    /// <summary>
    /// Returns the local path of the first picked file, or null when the picker is cancelled or the
    /// file has no local path.
    /// </summary>
    private async Task<string?> PickFileAsync(string title, string typeName, params string[] patterns)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = title,
            FileTypeFilter = [new FilePickerFileType(typeName) { Patterns = patterns }]
        });
        return files.Count > 0 ? files[0].TryGetLocalPath() : null;
    }

    private async Task OpenFolderAsync(string path)
    {
        // Creating the folder does nothing if it exists, and otherwise gives the launcher a real
        // folder to open.
        Directory.CreateDirectory(path);
        await Launcher.LaunchDirectoryInfoAsync(new DirectoryInfo(path));
    }

    /// <summary>
    /// DoNotVerify returns the Videos path even when that folder does not exist yet; the result is
    /// Videos/ClipGenPro/name.
    /// </summary>
    private static string VideosFolder(string name)
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.DoNotVerify), "ClipGenPro", name);

    /// <summary>
    /// Whole minutes include hours, so 3725 s shows as 62:05; fractions of a second are dropped.
    /// </summary>
    private static string FormatTime(TimeSpan time) => $"{(int)time.TotalMinutes:00}:{time.Seconds:00}";

    /// <summary>
    /// Accepts exactly two colon-separated parts of plain digits, with no sign or inner spaces.
    /// Minutes are unbounded, but seconds must be 0 to 59. 01:30 gives 90 s and 90:00 gives 90
    /// minutes, while 1:75, -1:30 and 1:30:00 fail.
    /// </summary>
    private static bool TryParseTime(string? text, out TimeSpan time)
    {
        time = TimeSpan.Zero;
        var parts = text?.Trim().Split(':');
        if (parts is not [var minutesText, var secondsText]
            || !int.TryParse(minutesText, NumberStyles.None, null, out var minutes)
            || !int.TryParse(secondsText, NumberStyles.None, null, out var seconds)
            || seconds > 59)
            return false;

        time = new TimeSpan(0, minutes, seconds);
        return true;
    }

    /// <summary>
    /// Any status without its own label, Pending included, shows as pendente.
    /// </summary>
    private static string StatusText(ClipJobStatus status) => status switch
    {
        ClipJobStatus.Exporting => "exportando",
        ClipJobStatus.Completed => "concluído",
        ClipJobStatus.Failed => "falhou",
        _ => "pendente"
    };
}
