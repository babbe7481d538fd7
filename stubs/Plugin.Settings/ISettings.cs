// Stand-in for Xam.Plugins.Settings (Plugin.Settings, not available here): the settings interface.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Named values of the app, kept between runs.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);

        /// <summary>
        /// Stores the value; true when it changed.
        /// </summary>
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, int value);
    }
}
