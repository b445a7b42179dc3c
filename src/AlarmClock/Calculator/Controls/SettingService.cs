namespace Calculator.Controls;

/// <summary>
/// The settings that the shared controls read: the language their texts are shown in.
/// </summary>
public class SettingService
{
    public static SettingService Instance { get; } = new SettingService();

    /// <summary>A culture name such as "en-US".</summary>
    public string Language { get; set; } = "en-US";
}
