/*
 * Hooks into front-end notifications so that when a non-delivery order reaches the payment screen
 * with an unpaid balance, a chooser popup offers to add the NewPay payment type. The constructor
 * subscribes at once through SetUp, and both subscriptions live in one CompositeDisposable that
 * Dispose releases. Cancelling the popup raises OperationCanceledException, which is logged and
 * rethrown to the notification caller; any other error is only logged. A second subscription
 * closes the second-screen view whenever the shown screen stops being an order pay screen.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Wpf.Views;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Resto.Front.Api;

namespace Plugin.App.Handlers.IikoNotifications
{
    /// <summary>
    /// Обработка события перехода на экрана оплаты заказа
    /// </summary>
    public class NavigatingScreenEventsHandler : IDisposable
    {
        /// <summary>
        /// Подписки handler
        /// </summary>
        private CompositeDisposable _subscriptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigatingScreenEventsHandler"/> class.
        /// </summary>
        public NavigatingScreenEventsHandler()
        {
            // Subscriptions start during construction, so the instance reacts to events as soon as
            // it exists and keeps doing so until Dispose.
            SetUp();
        }

        /// <summary>
        /// События перехода на экран оплаты заказа
        /// </summary>
        /// <param name="order">
        /// Заказ, на экран оплаты которого переход был совершен
        /// </param>
        /// <param name="operation">
        /// Операционный сервис
        /// </param>

        public void NavigatingToPaymentScreen(IOrder order, IOperationService operation)
        {
            try
            {
                // Пропускаем событие переключения если это заказ на доставку
                if (order is IDeliveryOrder)
                {
                    return;
                }

                PluginContext.Logger.Information(
                    "Order №{OrderNumber} navigating to payment screen", order.Number);

                // A null setting counts as enabled, so the popup is skipped only when the config
                // sets the flag to false explicitly.
                if (PluginContext.FpsConfig.UseVoiceTemplate ?? true)
                {
                    this.SetFpsPaymentType(order, operation);
                }
            }
            catch (OperationCanceledException)
            {
                PluginContext.Logger.Warning(
                        "The transition to the payment screen was canceled for order №{OrderNumber}", order.Number);
                // Rethrown after the warning so the cancellation reaches whoever raised the
                // notification instead of being swallowed by the general catch below.
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure, including errors from the popup callbacks, is logged and
                // not rethrown, so the handler returns normally.
                PluginContext.Logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Добавления способа оплаты в рекомендациях
        /// </summary>
        /// <param name="order">
        /// Заказ
        /// </param>
        /// <param name="operation">
        /// Операционный сервис
        /// </param>
        private void SetFpsPaymentType(IOrder order, IOperationService operation)
        {
            // Nothing to offer when the order is already covered: ResultSum 1000 with 1000
            // processed gives 0, and the method returns before any popup.
            if (order.ResultSum - order.ProcessedPaymentsSum <= decimal.Zero)
            {
                return;
            }

            var cancel = false;

            // The three callbacks are cancel, add NewPay and decline; only the first sets the flag
            // read after ShowView returns, so the check depends on that callback having run before
            // the return.
            PluginContext.ViewController.ShowView(() =>
                ChooserPopupView.Generator(
                    () => cancel = true,
                    () =>
                    {
                        PluginContext.Logger.Warning("Оплата NewPay добавлена через рекомендацию");

                        // A fresh unpaid context with no sale token, the same shape the processor
                        // creates when it finds no custom data.
                        var context = new NewPayPaymentDataContext
                        {
                            IsPaid = false,
                            IsOffline = false,
                            SaleToken = null
                        };

                        operation.AddFpsPaymentType(order, context);
                    },
                    () =>
                    {
                        PluginContext.Logger.Warning("Оплата NewPay не была добавлена добавлена через рекомендацию");
                    }
                ));

            if (cancel)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Подготовка к работе
        /// </summary>
        private void SetUp()
        {
            this._subscriptions = new CompositeDisposable()
            {
                PluginContext.Notifications
                    .SubscribeOnNavigatingToPaymentScreen(
                        new Action<IOrder, IPointOfSale, IOperationService, IViewManager>(
                            (
                                order, pointOfSale, os, vm
                            ) => this.NavigatingToPaymentScreen(order, os)
                        )
                    ),
                PluginContext.Notifications
                    .ScreenChanged.
                    Where(screen => !(screen is IOrderPayScreen))
                    .Subscribe(screen =>
                    {
                        try
                        {
                            // Closing is attempted on every non-pay screen change, whether or not
                            // a second-screen view is open; errors are logged so the subscription
                            // callback does not throw.
                            PluginContext.ViewControllerSecond.Close();
                        }
                        catch (Exception ex)
                        {
                            PluginContext.Logger.Error(ex, ex.Message);
                        }
                    }),
            };
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._subscriptions?.Dispose();
            }
        }

        ~NavigatingScreenEventsHandler()
        {
            // The finalizer passes false, which releases nothing; subscriptions are disposed only
            // through an explicit Dispose call.
            this.Dispose(false);
        }
    }
}
