/*
 * Defines the export layouts offered for clips as immutable records. Each one pairs a kind with
 * Portuguese display labels, a target size and an optional ffmpeg filter graph. Every static
 * property builds a fresh instance on each read, and FromKind turns a stored kind back into one of
 * them.
 */
namespace ClipGenPro.Video;

public sealed record OutputFormat(
    OutputFormatKind Kind,
    string DisplayName,
    string Description,
    int? Width,
    int? Height,
    string? VideoFilter)
{
    /// <summary>
    /// Width, Height and VideoFilter stay null, so the source size and aspect ratio pass through
    /// untouched.
    /// </summary>
    public static OutputFormat Original => new(
        OutputFormatKind.Original,
        "Original",
        "Mantém proporção/resolução original do vídeo de entrada.",
        null,
        null,
        null);

    /// <summary>
    /// Alias: the generic vertical choice yields the blurred-background layout.
    /// </summary>
    public static OutputFormat VerticalShort => VerticalShortSafeBlur;

    /// <summary>
    /// Scales up until both sides cover 1080x1920, then crops the middle. A 1920x1080 source
    /// becomes about 3413x1920 and loses roughly 1166 pixels on each side.
    /// </summary>
    public static OutputFormat VerticalShortCenter => new(
        OutputFormatKind.VerticalShortCenter,
        "Vertical 9:16 — centro",
        "Exporta em 1080x1920 cortando o excesso pelas laterais e mantendo o centro.",
        1080,
        1920,
        "scale=1080:1920:force_original_aspect_ratio=increase,crop=1080:1920:(iw-1080)/2:(ih-1920)/2,setsar=1");

    /// <summary>
    /// Same fill, but the crop's y offset of 0 keeps the top rows.
    /// </summary>
    public static OutputFormat VerticalShortTop => new(
        OutputFormatKind.VerticalShortTop,
        "Vertical 9:16 — topo",
        "Exporta em 1080x1920 priorizando a parte superior do quadro.",
        1080,
        1920,
        "scale=1080:1920:force_original_aspect_ratio=increase,crop=1080:1920:(iw-1080)/2:0,setsar=1");

    /// <summary>
    /// A y offset of ih-1920 keeps the bottom rows instead.
    /// </summary>
    public static OutputFormat VerticalShortBottom => new(
        OutputFormatKind.VerticalShortBottom,
        "Vertical 9:16 — baixo",
        "Exporta em 1080x1920 priorizando a parte inferior do quadro.",
        1080,
        1920,
        "scale=1080:1920:force_original_aspect_ratio=increase,crop=1080:1920:(iw-1080)/2:ih-1920,setsar=1");

    /// <summary>
    /// One copy is filled and blurred as the background, and the other is scaled to fit inside and
    /// centered over it. A 1920x1080 source ends up about 1080x608, roughly 656 pixels down.
    /// </summary>
    public static OutputFormat VerticalShortSafeBlur => new(
        OutputFormatKind.VerticalShortSafeBlur,
        "Vertical 9:16 — safe blur",
        "Mantém o vídeo inteiro centralizado e preenche o fundo com blur. Mais seguro para não cortar rosto/cabeça.",
        1080,
        1920,
        "split=2[bg][fg];[bg]scale=1080:1920:force_original_aspect_ratio=increase,crop=1080:1920,gblur=sigma=24[bg];[fg]scale=1080:1920:force_original_aspect_ratio=decrease[fg];[bg][fg]overlay=(W-w)/2:(H-h)/2,setsar=1");

    /// <summary>
    /// Any kind not listed here, including Original, yields Original.
    /// </summary>
    public static OutputFormat FromKind(OutputFormatKind kind)
    {
        return kind switch
        {
            OutputFormatKind.VerticalShortCenter => VerticalShortCenter,
            OutputFormatKind.VerticalShortTop => VerticalShortTop,
            OutputFormatKind.VerticalShortBottom => VerticalShortBottom,
            OutputFormatKind.VerticalShortSafeBlur => VerticalShortSafeBlur,
            _ => Original
        };
    }
}
