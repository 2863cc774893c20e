namespace Plugin.App.Models
{
    /// <summary>
    /// Конфигурация FPS
    /// </summary>
    public interface IFpsConfig
    {
        /// <summary>
        /// Адрес сервера FPS
        /// </summary>
        string Server { get; set; }

        /// <summary>
        /// Ключ API
        /// </summary>
        string ApiKey { get; set; }

        /// <summary>
        /// Токен пользователя
        /// </summary>
        string UserToken { get; set; }

        /// <summary>
        /// Ключ кассы
        /// </summary>
        string PosKey { get; set; }

        /// <summary>
        /// Токен машины
        /// </summary>
        string MachineToken { get; set; }

        /// <summary>
        /// Ручное подтверждение оплаты
        /// </summary>
        bool ManualPayment { get; set; }

        /// <summary>
        /// Отображение логотипа
        /// </summary>
        bool? EnabledLogo { get; set; }

        /// <summary>
        /// Время жизни оплаты в секундах
        /// </summary>
        int PayLifetimeInSecond { get; set; }

        /// <summary>
        /// Предлагать оплату NewPay при переходе на экран оплаты
        /// </summary>
        bool? UseVoiceTemplate { get; set; }
    }
}
