/*
 * Names the export presets a cut can be made with.
 */
namespace ClipGenPro.Video;

public enum ExportPresetKind
{
    Compatibility,
    Fast,
    Quality
}
