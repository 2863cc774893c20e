using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Представляет из себя модель хранящуюся в очереди на возврат платежей
    /// </summary>
    public class NewPayRequest
    {
        /// <summary>
        /// Номер токена существующей операции
        /// </summary>
        public string SaleToken { get; set; }

        public NewPayRequestType Type { get; set; }
    }
}
