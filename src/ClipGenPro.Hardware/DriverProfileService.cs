/*
 * Turns per-encoder test results into one user-facing DriverProfile made of Portuguese status,
 * advice, link and note text. BuildProfile finds the AmdAmf, NvidiaNvenc, IntelQuickSync and
 * CpuX264 entries by enum value. It returns the profile for the first one whose UsableNow is true,
 * in that fixed order, whatever the list order or Priority values are. When only the CPU entry
 * works, BuildGpuProblemHint supplies the advice line. When nothing works, the caller's selected
 * option supplies the detail text.
 */
namespace ClipGenPro.Hardware;

public sealed class DriverProfileService
{
    public DriverProfile BuildProfile(IReadOnlyList<EncoderOption> encoders, EncoderOption selected)
    {
        // Find returns null for a kind missing from the list, and each `?.UsableNow == true` test
        // below treats a missing entry the same as one that failed.
        var amd = Find(encoders, VideoEncoder.AmdAmf);
        var nvidia = Find(encoders, VideoEncoder.NvidiaNvenc);
        var intel = Find(encoders, VideoEncoder.IntelQuickSync);
        var cpu = Find(encoders, VideoEncoder.CpuX264);
        // The AmdAmf profile wins whenever that encoder passes, even if NvidiaNvenc also passes
        // and the detector ranks NVENC first (priority 1 against 2).
        if (amd?.UsableNow == true)
        {
            return new DriverProfile(
                "Perfil AMD Radeon detectado — AMF ativo",
                "✅ O encoder AMD h264_amf está funcionando.",
                "Use este modo em placas Radeon RX, incluindo RX 570/RX 580, quando disponível.",
                "https://www.amd.com/en/support/download/drivers.html",
                "Se a exportação falhar em um vídeo específico, o ClipGen Pro ainda pode cair para CPU/libx264.");
        }

        if (nvidia?.UsableNow == true)
        {
            return new DriverProfile(
                "Perfil NVIDIA detectado — NVENC ativo",
                "✅ O encoder NVIDIA h264_nvenc está funcionando.",
                "Use este modo em placas GTX/RTX compatíveis com NVENC.",
                "https://www.nvidia.com/Download/index.aspx",
                "Driver Studio costuma ser mais estável para vídeo; Game Ready também funciona.");
        }

        if (intel?.UsableNow == true)
        {
            return new DriverProfile(
                "Perfil Intel detectado — Quick Sync ativo",
                "✅ O encoder Intel h264_qsv está funcionando.",
                "Use este modo quando o PC tiver vídeo integrado Intel com Quick Sync habilitado.",
                "https://www.intel.com/content/www/us/en/download-center/home.html",
                "Em notebooks híbridos, mantenha os drivers Intel e da GPU dedicada atualizados.");
        }

        if (cpu?.UsableNow == true)
        {
            // Reached only when none of the three GPU entries is usable. The hint explains which
            // GPU encoder is present but failing, or which is absent.
            var hint = BuildGpuProblemHint(amd, nvidia, intel);
            return new DriverProfile(
                "Perfil seguro — CPU/libx264",
                "⚠\uFE0F Nenhum encoder de GPU foi confirmado no teste real. CPU/libx264 está funcionando.",
                hint,
                "AMD: https://www.amd.com/en/support/download/drivers.html | NVIDIA: https://www.nvidia.com/Download/index.aspx | Intel: https://www.intel.com/content/www/us/en/download-center/home.html",
                "O app continua funcionando, só renderiza mais lento. No Windows com RX 580, priorize instalar/atualizar AMD Adrenalin.");
        }

        // Reached when all four entries are missing or unusable. The last field takes the selected
        // option's FailureReason, or a fixed text when that is null.
        return new DriverProfile(
            "Nenhum encoder funcional encontrado",
            "❌ Nem GPU nem CPU/libx264 passaram no teste.",
            "Verifique se o pacote inclui tools/ffmpeg/bin/ffmpeg.exe e ffprobe.exe, ou reinstale o ClipGen Pro.",
            "https://ffmpeg.org/",
            selected.FailureReason ?? "Sem detalhe adicional.");
    }

    /// <summary>
    /// The first match wins if the list holds duplicates of one kind.
    /// </summary>
    private static EncoderOption? Find(IReadOnlyList<EncoderOption> encoders, VideoEncoder encoder)
        => encoders.FirstOrDefault(e => e.Encoder == encoder);

    /// <summary>
    /// The checks run in a fixed order. First come the "compiled in but failed" cases for each
    /// vendor, then the case where AmdAmf is absent from FFmpeg, then a generic message. For
    /// example, if the AmdAmf entry is missing and the NvidiaNvenc entry is compiled but unusable,
    /// the result is the NVENC message.
    /// </summary>
    private static string BuildGpuProblemHint(EncoderOption? amd, EncoderOption? nvidia, EncoderOption? intel)
    {
        if (amd?.CompiledInFfmpeg == true && !amd.UsableNow)
            return "AMD AMF aparece no FFmpeg, mas falhou no teste. Atualize o AMD Adrenalin e reinicie o PC.";

        if (nvidia?.CompiledInFfmpeg == true && !nvidia.UsableNow)
            return "NVIDIA NVENC aparece no FFmpeg, mas falhou no teste. Atualize o driver NVIDIA e reinicie o PC.";

        if (intel?.CompiledInFfmpeg == true && !intel.UsableNow)
            return "Intel Quick Sync aparece no FFmpeg, mas falhou no teste. Atualize o driver Intel e confirme se a iGPU está habilitada.";

        // A missing AmdAmf entry gives null here rather than false, so it falls through to the
        // generic text instead of this one.
        if (amd?.CompiledInFfmpeg == false)
            return "AMD AMF não apareceu neste FFmpeg. No pacote Windows, use FFmpeg com AMF e driver AMD Adrenalin.";

        return "Atualize o driver oficial da sua placa e rode novamente o diagnóstico dentro do ClipGen Pro.";
    }

    /// <summary>
    /// The AmdAmf link is chosen when that encoder is compiled in or its FailureReason contains
    /// "AMD" in any case. Otherwise the link belongs to the first compiled-in encoder among NVENC
    /// and Quick Sync, and the AmdAmf link is the default.
    /// </summary>
    private static string ChooseBestDriverUrl(EncoderOption? amd, EncoderOption? nvidia, EncoderOption? intel)
    {
        if (amd?.CompiledInFfmpeg == true || amd?.FailureReason?.Contains("AMD", StringComparison.OrdinalIgnoreCase) == true)
            return "https://www.amd.com/en/support/download/drivers.html";
        if (nvidia?.CompiledInFfmpeg == true)
            return "https://www.nvidia.com/Download/index.aspx";
        if (intel?.CompiledInFfmpeg == true)
            return "https://www.intel.com/content/www/us/en/download-center/home.html";
        return "https://www.amd.com/en/support/download/drivers.html";
    }
}
