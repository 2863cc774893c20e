using System.Linq;
using Newtonsoft.Json;
using Plugin.App.Models;
using Plugin.App.Processors;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Extensions
{
    /// <summary>
    /// Расширения операционного сервиса
    /// </summary>
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Добавление в заказ оплаты NewPay на неоплаченный остаток
        /// </summary>
        /// <param name="operation">
        /// Операционный сервис
        /// </param>
        /// <param name="order">
        /// Заказ
        /// </param>
        /// <param name="context">
        /// Данные оплаты NewPay
        /// </param>
        public static void AddFpsPaymentType(this IOperationService operation, IOrder order,
            NewPayPaymentDataContext context)
        {
            var paymentSystemKey = new NewPayPaymentProcessor().PaymentSystemKey;

            var paymentType = operation.GetPaymentTypes().First(type => type.PaymentSystemKey == paymentSystemKey);

            var editSession = operation.CreateEditSession();

            editSession.AddExternalPaymentItem(order.ResultSum - order.ProcessedPaymentsSum, false,
                context.ToJson(Formatting.Indented), paymentType, order);

            operation.SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
