/*
 * Export states of a queued clip; the queue view labels each.
 */
namespace ClipGenPro.Video;

public enum ClipJobStatus
{
    Pending,
    Exporting,
    Completed,
    Failed
}
