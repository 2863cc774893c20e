/*
 * Plugin-wide settings from config.json: the update server address and an extended-logging switch
 * that defaults to true.
 */
using Newtonsoft.Json;

namespace Plugin.App.Models
{
    public class PluginConfig : IPluginConfig
    {
        /// <inheritdoc />
        [JsonProperty("update_server")]
        public string UpdateServer { get; set; }

        /// <inheritdoc />
        [JsonProperty("enabled_extended_logging")]
        public bool IsEnabledExtendedLogging { get; set; } = true;
    }
}
