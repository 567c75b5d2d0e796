/// <summary>
/// Facts about this build, shown by BuildPropertiesDisplay.
/// </summary>
public static class BuildProperties
{
    public static readonly string BuildVersion = "1.0.0";

    public static readonly bool IsDevelopmentBuild = false;
    public static readonly string BuildConfigurationName = "Release";
    public static readonly string BuildDate = "";

    /// <summary>
    /// Shows the debug Unlock button of the story campaign in release builds when set.
    /// </summary>
    public static readonly bool EnableStatistics = false;
}
