using System;
using Plugin.App.Enums;
using Plugin.App.Models;
using FpsRestClients.Models;
using QRCoder;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Логика попапа ожидания оплаты NewPay
    /// </summary>
    public class WaitPaymentViewModel
    {
        private readonly Action _cancel;

        private readonly Action<decimal, string> _paid;

        private readonly Action<decimal, string> _paidManually;

        private DateTime _openedAt;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitPaymentViewModel"/> class.
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="sum">Сумма оплаты</param>
        /// <param name="cancel">Отмена оплаты</param>
        /// <param name="paid">Оплата подтверждена FPS</param>
        /// <param name="paidManually">Оплата подтверждена кассиром</param>
        public WaitPaymentViewModel(IOrder order, decimal sum, Action cancel, Action<decimal, string> paid,
            Action<decimal, string> paidManually)
        {
            this.OrderNumber = order.Number;
            this.Sum = sum;
            this._cancel = cancel;
            this._paid = paid;
            this._paidManually = paidManually;
        }

        /// <summary>
        /// Номер заказа
        /// </summary>
        public int OrderNumber { get; }

        /// <summary>
        /// Сумма оплаты
        /// </summary>
        public decimal Sum { get; }

        /// <summary>
        /// Токен операции продажи
        /// </summary>
        public string SaleToken { get; private set; }

        /// <summary>
        /// QR-код операции продажи (PNG)
        /// </summary>
        public byte[] QrCode { get; private set; }

        /// <summary>
        /// Доступно ли ручное подтверждение оплаты
        /// </summary>
        public bool ManualPayment => PluginContext.FpsConfig.ManualPayment;

        /// <summary>
        /// Закрытие попапа
        /// </summary>
        public Action RequestClose { get; set; }

        /// <summary>
        /// Открытие попапа: создание операции продажи в FPS
        /// </summary>
        public void Open()
        {
            var sale = PluginContext.PaymentRestClient.Sale(this.Sum);

            this.SaleToken = sale.SaleToken;
            this.QrCode = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(sale.Payload, QRCodeGenerator.ECCLevel.M))
                .GetGraphic(10);
            this._openedAt = DateTime.Now;

            PluginContext.Logger.Information("Создана операция NewPay {SaleToken} на сумму {Sum}", this.SaleToken, this.Sum);
        }

        /// <summary>
        /// Проверка статуса оплаты, раз в секунду
        /// </summary>
        public void Tick()
        {
            if (PluginContext.PaymentRestClient.Status(this.SaleToken) == FpsSaleStatus.Paid)
            {
                PluginContext.Logger.Information("Операция NewPay {SaleToken} оплачена", this.SaleToken);
                this._paid(this.Sum, this.SaleToken);
                this.RequestClose();
            }
            else if (DateTime.Now - this._openedAt >= TimeSpan.FromSeconds(PluginContext.FpsConfig.PayLifetimeInSecond))
            {
                PluginContext.Logger.Warning("Истекло время оплаты NewPay {SaleToken}", this.SaleToken);
                this.Cancel();
            }
        }

        /// <summary>
        /// Ручное подтверждение оплаты кассиром
        /// </summary>
        public void ConfirmManually()
        {
            PluginContext.Logger.Warning("Операция NewPay {SaleToken} подтверждена вручную", this.SaleToken);
            this._paidManually(this.Sum, this.SaleToken);
            this.RequestClose();
        }

        /// <summary>
        /// Отмена оплаты: отмена операции в FPS (или возврат, если она уже оплачена) через очередь запросов
        /// </summary>
        public void Cancel()
        {
            var isPaid = PluginContext.PaymentRestClient.Status(this.SaleToken) == FpsSaleStatus.Paid;

            PluginContext.NewPayRequestCacheQueue.Enqueue(new NewPayRequest
            {
                SaleToken = this.SaleToken,
                Type = isPaid ? NewPayRequestType.Return : NewPayRequestType.Cancel
            });

            PluginContext.Logger.Warning("Оплата NewPay {SaleToken} отменена", this.SaleToken);
            this._cancel();
            this.RequestClose();
        }
    }
}
