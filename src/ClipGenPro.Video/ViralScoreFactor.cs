/*
 * One named contribution of points to a viral score, with its explanation.
 */
namespace ClipGenPro.Video;

public sealed record ViralScoreFactor(
    string Name,
    int Points,
    string Explanation);
