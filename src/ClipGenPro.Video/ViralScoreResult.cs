namespace ClipGenPro.Video;

/// <summary>
/// A clip's virality score: the sum of its factors' points.
/// </summary>
public sealed record ViralScoreResult(
    int Score,
    IReadOnlyList<ViralScoreFactor> Factors);
