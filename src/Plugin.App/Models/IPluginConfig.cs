namespace Plugin.App.Models
{
    /// <summary>
    /// Конфигурация плагина
    /// </summary>
    public interface IPluginConfig
    {
        /// <summary>
        /// Сервер обновлений
        /// </summary>
        string UpdateServer { get; set; }

        /// <summary>
        /// Расширенное логирование
        /// </summary>
        bool IsEnabledExtendedLogging { get; set; }
    }
}
