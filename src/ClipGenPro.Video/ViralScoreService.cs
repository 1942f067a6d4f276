/*
 * Adds a length factor worth 60, 40 or 20 points to a position factor worth 40, 20 or 0, and keeps
 * both factors with their explanations.
 */
namespace ClipGenPro.Video;

/// <summary>
/// Scores a clip from 20 to 100 by its length and by where it sits in the video.
/// </summary>
public sealed class ViralScoreService
{
    public ViralScoreResult Score(ClipJob clip, TimeSpan? videoDuration)
    {
        var seconds = clip.Duration.TotalSeconds;
        // 30 s is in the ideal band (60), 75 s only in the wider one (40), and 5 s or 120 s in
        // neither (20).
        var duration = seconds is >= 15 and <= 60
            ? new ViralScoreFactor("Duração", 60, "Entre 15 e 60 s: o tamanho que Shorts, Reels e TikTok favorecem.")
            : seconds is >= 10 and <= 90
                ? new ViralScoreFactor("Duração", 40, "Entre 10 e 90 s: aceitável, mas fora da faixa ideal de 15 a 60 s.")
                : new ViralScoreFactor("Duração", 20, "Muito curto ou muito longo para vídeos verticais.");

        // A 30 s clip ending inside a 120 s video scores 60 + 40 = 100; with no known video length
        // it scores 80.
        var position = videoDuration is null
            ? new ViralScoreFactor("Posição", 20, "Duração do vídeo desconhecida.")
            : clip.End <= videoDuration
                ? new ViralScoreFactor("Posição", 40, "O clip termina dentro do vídeo.")
                : new ViralScoreFactor("Posição", 0, "O clip passa do fim do vídeo.");

        return new ViralScoreResult(duration.Points + position.Points, new[] { duration, position });
    }
}
