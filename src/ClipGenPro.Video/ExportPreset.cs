/*
 * Bundles fixed export settings into three named presets and maps a kind value back to one of
 * them. Each static preset property builds a new record on every read, and FromKind returns one of
 * those properties by switching on the kind.
 */
namespace ClipGenPro.Video;

/// <summary>
/// Being a record, two presets with the same field values compare equal even when they are separate
/// instances.
/// </summary>
public sealed record ExportPreset(
    ExportPresetKind Kind,
    string DisplayName,
    string Description,
    string VideoQualityArgument,
    string VideoPresetArgument,
    string AudioBitrate,
    bool ForceYuv420p,
    bool FastStart)
{
    /// <summary>
    /// A new instance is returned on each access, so changes made through with-expressions never
    /// alter the shared preset.
    /// </summary>
    public static ExportPreset Compatibility =>
        new(
            Kind: ExportPresetKind.Compatibility,
            DisplayName: "Compatibilidade",
            Description: "Mais seguro para WhatsApp, Instagram, TikTok, YouTube Shorts e PCs variados.",
            VideoQualityArgument: "23",
            VideoPresetArgument: "medium",
            AudioBitrate: "160k",
            ForceYuv420p: true,
            FastStart: true);

    public static ExportPreset Fast =>
        new(
            Kind: ExportPresetKind.Fast,
            DisplayName: "Rápido",
            Description: "Exporta mais rápido, com arquivo um pouco maior ou qualidade menor.",
            VideoQualityArgument: "26",
            VideoPresetArgument: "veryfast",
            AudioBitrate: "128k",
            ForceYuv420p: true,
            FastStart: true);

    public static ExportPreset Quality =>
        new(
            Kind: ExportPresetKind.Quality,
            DisplayName: "Qualidade",
            Description: "Prioriza qualidade visual, ideal para exportação final.",
            VideoQualityArgument: "20",
            VideoPresetArgument: "slow",
            AudioBitrate: "192k",
            ForceYuv420p: true,
            FastStart: true);

    public static ExportPreset FromKind(ExportPresetKind kind)
    {
        // Any kind other than Fast or Quality, including an undefined integer cast to the enum,
        // falls back to Compatibility.
        return kind switch
        {
            ExportPresetKind.Fast => Fast,
            ExportPresetKind.Quality => Quality,
            _ => Compatibility
        };
    }
}
