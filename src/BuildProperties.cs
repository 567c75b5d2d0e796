/// <summary>
/// Facts about this build, shown by BuildPropertiesDisplay. The development flag and the
/// configuration name follow the compiler's configuration.
/// </summary>
public static class BuildProperties
{
    public static readonly string BuildVersion = "1.0.0";

#if DEBUG
    public static readonly bool IsDevelopmentBuild = true;
    public static readonly string BuildConfigurationName = "Debug";
#else
    public static readonly bool IsDevelopmentBuild = false;
    public static readonly string BuildConfigurationName = "Release";
#endif

    /// <summary>
    /// Day the game assembly was written.
    /// </summary>
    public static readonly string BuildDate = System.IO.File.GetLastWriteTimeUtc(typeof(BuildProperties).Assembly.Location).ToString("yyyy-MM-dd");

    /// <summary>
    /// Shows the debug Unlock button of the story campaign in release builds when set.
    /// </summary>
    public static readonly bool EnableStatistics = false;
}
