using Awesome.Iiko.ViewSession;
using FpsRestClients;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.App
{
    /// <summary>
    /// Контекст плагина: сервисы iikoFront, настройки и общие объекты плагина
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Логгер плагина
        /// </summary>
        public static ILogger Logger { get; set; }

        /// <summary>
        /// Лог iikoFront
        /// </summary>
        public static ILog IikoLogger { get; set; }

        /// <summary>
        /// Конфигурация FPS
        /// </summary>
        public static IFpsConfig FpsConfig { get; set; }

        /// <summary>
        /// Операционный сервис iikoFront
        /// </summary>
        public static IOperationService Operations { get; set; }

        /// <summary>
        /// Сервис уведомлений iikoFront
        /// </summary>
        public static INotificationService Notifications { get; set; }

        /// <summary>
        /// Сервис интеграции iikoFront
        /// </summary>
        public static IIntegrationService Integration { get; set; }

        /// <summary>
        /// Учетные данные плагина для сохранения изменений
        /// </summary>
        public static ICredentials Credentials { get; set; }

        /// <summary>
        /// Клиент платежного сервиса FPS
        /// </summary>
        public static FpsRestClient PaymentRestClient { get; set; }

        /// <summary>
        /// Очередь запросов на возврат и отмену
        /// </summary>
        public static CacheQueue<NewPayRequest> NewPayRequestCacheQueue { get; set; }

        /// <summary>
        /// Отображение окон на основном экране
        /// </summary>
        public static ViewController ViewController { get; set; }

        /// <summary>
        /// Отображение окон на экране гостя
        /// </summary>
        public static ViewController ViewControllerSecond { get; set; }
    }
}
