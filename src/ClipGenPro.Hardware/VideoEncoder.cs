namespace ClipGenPro.Hardware
{
    /// <summary>
    /// Available video encoding options for export.
    /// </summary>
    public enum VideoEncoder
    {
        /// <summary>
        /// NVIDIA NVENC hardware encoding (requires NVIDIA GPU)
        /// </summary>
        NvidiaNvenc,
        
        /// <summary>
        /// AMD AMF hardware encoding (requires AMD GPU)
        /// </summary>
        AmdAmf,
        
        /// <summary>
        /// Intel Quick Sync hardware encoding (requires Intel GPU with Quick Sync)
        /// </summary>
        IntelQuickSync,
        
        /// <summary>
        /// Software encoding using x264 (CPU only, works on all systems)
        /// </summary>
        CpuX264
    }
}
