/*
 * Holds the NewPay connection and behaviour settings read from config.json, mapping each
 * snake_case JSON key to a property; absent keys keep the initializer defaults, 600 seconds for
 * the payment lifetime and true for the voice template.
 */
using Newtonsoft.Json;

namespace Plugin.App.Models
{
    public class FpsConfig : IFpsConfig
    {
        /// <inheritdoc />
        [JsonProperty("fps_server")]
        public string Server { get; set; }

        /// <inheritdoc />
        [JsonProperty("fps_api_key")]
        public string ApiKey { get; set; }

        /// <inheritdoc />
        [JsonProperty("fps_user_token")]
        public string UserToken { get; set; }

        /// <inheritdoc />
        [JsonProperty("fps_pos_key")]
        public string PosKey { get; set; }

        /// <inheritdoc />
        [JsonProperty("machine_token")]
        public string MachineToken { get; set; }

        /// <inheritdoc />
        [JsonProperty("manual_payment")]
        public bool ManualPayment { get; set; }

        /// <inheritdoc />
        [JsonProperty("enabled_logo")]
        public bool? EnabledLogo { get; set; }

        /// <inheritdoc />
        [JsonProperty("pay_lifetime_in_second")]
        public int PayLifetimeInSecond { get; set; } = 600;

        /// <summary>
        /// An explicit JSON null yields null rather than the default, and callers treat null as
        /// true.
        /// </summary>
        [JsonProperty("enable_voice_template")]
        public bool? UseVoiceTemplate { get; set; } = true;
    }
}
