/*
 * Names the frame layouts: the source's own or four vertical variants.
 */
namespace ClipGenPro.Video;

public enum OutputFormatKind
{
    Original,
    VerticalShortCenter,
    VerticalShortTop,
    VerticalShortBottom,
    VerticalShortSafeBlur
}
