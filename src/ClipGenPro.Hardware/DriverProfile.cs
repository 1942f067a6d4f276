/*
 * Holds driver guidance and renders its non-blank parts as one multi-line message.
 */
namespace ClipGenPro.Hardware;

public sealed record DriverProfile(
    string Title,
    string Status,
    string RecommendedAction,
    string DriverUrl,
    string Notes)
{
    public string ToUserMessage()
    {
        // The labelled driver line is never blank, so it survives an empty DriverUrl.
        var lines = new[]
        {
            Title,
            Status,
            RecommendedAction,
            $"Driver oficial: {DriverUrl}",
            Notes
        }.Where(line => !string.IsNullOrWhiteSpace(line));

        return string.Join(Environment.NewLine, lines);
    }
}
