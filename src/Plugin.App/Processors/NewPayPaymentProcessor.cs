/*
 * Implements the NewPay external payment system for the iiko front: it registers itself, keeps a
 * NewPayPaymentDataContext as JSON in each payment's custom data, and drives the payment through
 * that state. CollectData seeds an unpaid context when none exists, Pay shows the waiting popup
 * whose callbacks mark the context paid online or offline, CanPaySilently reports the stored
 * IsPaid flag, and ReturnPayment sends a refund for the stored sale token. Pay and PaySilently
 * copy the custom data into rollback data. In CollectData, OnPaymentAdded and Pay, unexpected
 * errors are logged and rethrown as PaymentActionFailedException, while typed cancel and failure
 * exceptions pass through unchanged.
 */
using System;
using System.Linq;
using Awesome.Iiko.ViewSession.Helpers;
using FpsRestClients.Models;
using Newtonsoft.Json;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Plugin.App.Processors
{
    /// <summary>
    /// Обработчик процессинга
    /// </summary>
    public sealed class NewPayPaymentProcessor : MarshalByRefObject, IExternalPaymentProcessor
    {
        /// <inheritdoc />
        public string PaymentSystemKey => "new_pay_key";

        /// <inheritdoc />
        public string PaymentSystemName => "NewPay";

        /// <summary>
        /// Initializes a new instance of the <see cref="NewPayPaymentProcessor"/> class.
        /// </summary>
        public NewPayPaymentProcessor()
        {
        }

        /// <summary>
        /// Метод регистрации обработчика
        /// </summary>
        public static IDisposable Register()
        {
            // Stays null when registration throws, so callers receive null instead of an exception
            // and must allow for it.
            IDisposable registerObject = null;

            try
            {
                registerObject = PluginContext.Operations.RegisterPaymentSystem(new NewPayPaymentProcessor(), false);

                PluginContext.Logger.Information(
                    "{PaymentProcessorName} was registered.", nameof(NewPayPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                // A licence restriction gets its own log message naming the processor; any other
                // error is logged with its own text.
                PluginContext.Logger.Error(ex, "{PaymentProcessorName} wasn't registered.", nameof(NewPayPaymentProcessor));
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
            }

            return registerObject;
        }

        /// <inheritdoc />
        public override object InitializeLifetimeService() => null;

        /// <summary>
        /// Метод, отвечающий за обработку данных оплаты
        /// </summary>
        /// <param name="orderId">ID закрываемого заказа (всегда будет не NULL)</param>
        /// <param name="paymentTypeId">Тип платежа</param>
        /// <param name="cashier">Кассир, проводящий платеж</param>
        /// <param name="printer">Принтер чеков для печати чека на приеме оплаты</param>
        /// <param name="viewManager">Задает текст информационного сообщения</param>
        /// <param name="context">Данные о состоянии платежа</param>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                try
                {
                    //Дупликация попапа на второй монитор если он присутствует
                    if (ScreenHelper.GetScreen(item => !item.Primary) != null)
                    {
                        // The popup for the second monitor is started on a separate task so
                        // CollectData does not wait for it; only failures while checking the
                        // screen or starting the task reach the catch below.
                        var task = new System.Threading.Tasks.Task(() =>
                        {
                            PluginContext.ViewControllerSecond.ShowView(() => BlackGuestPopupView.Generator());
                        });
                        task.Start();
                    }
                }
                catch (Exception ex)
                {
                    PluginContext.Logger.Error(ex, ex.Message);
                }

                var order = PluginContext.Operations.GetOrderById(orderId);

                // A missing order yields zero for both sums and falls into the fully-paid branch:
                // ResultSum 500 with 500 processed, or no order at all, gives 0 and fails with the
                // already-covered message.
                var resultSum = order?.ResultSum ?? 0;
                var processedPaymentsSum = order?.ProcessedPaymentsSum ?? 0;

                if (resultSum - processedPaymentsSum <= 0)
                {
                    throw new PaymentActionFailedException("Заказ уже полностью покрыт платежами.");
                }

                var customData = context.GetCustomData();

                var data = customData?.GetObjectFromJson<NewPayPaymentDataContext>();

                // When no usable context is found, a default unpaid one is written back as
                // indented JSON so later steps such as Pay and CanPaySilently have data to read.
                if (data == null)
                {
                    data = new NewPayPaymentDataContext
                    {
                        IsOffline = false,
                        IsPaid = false,
                        SaleToken = null
                    };

                    context.SetCustomData(data.ToJson(Formatting.Indented));
                }

                // A payment already confirmed, online or offline, returns early without the log
                // line below.
                if (
                    data.IsOffline ||
                    data.IsPaid
                )
                {
                    return;
                }

                PluginContext.Logger.Warning("Оплата NewPay добавлена из редактора оплаты или предоплаты");
            }
            catch (PaymentActionCancelledException)
            {
                // Typed cancel and failure exceptions are rethrown as they are so their messages
                // stay unchanged; everything else is wrapped in the last catch.
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        /// <summary>
        /// Метод, отвечающий за возврат платежа
        /// </summary>
        /// <param name="sum">Сумма возврата</param>
        /// <param name="orderId">ID заказа, с которым проводится операция возврата</param>
        /// <param name="paymentTypeId">Тип платежа</param>
        /// <param name="transactionId"></param>
        /// <param name="pointOfSale">Точка продаж</param>
        /// <param name="cashier">Кассир, проводящий платеж</param>
        /// <param name="printer">Принтер чеков для печати чека на возврат</param>
        /// <param name="viewManager">Задает текст информационного сообщения</param>
        /// <param name="context">Данные о состоянии платежа</param>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            // Declared outside the try so the failure handler can log the response, which is still
            // null when the error happened before the call returned.
            FpsReturnResponse result = null;

            try
            {
                var data = JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());

                // Only the stored sale token is passed to the client; the sum and the other
                // arguments are not used.
                result = PluginContext.PaymentRestClient.Return(data.SaleToken);

                if (result == null)
                {
                    throw new PaymentActionFailedException("Нет доступа к NewPay. Возврат средств неудается выполнить.");
                }

                switch (result.Code)
                {
                    // An approved response ends the method with no further action.
                    case FpsResponseCode.Approved:
                        break;

                    default:
                    {
                        switch (result.CodeError)
                        {
                            // An operation already refunded on the server is treated as done: a
                            // warning and a statistics line are logged and the method returns
                            // normally.
                            case FpsResponseCodeError.OperationAlreadyDenied:
                            {
                                PluginContext.Logger.Warning("Операция уже в статусе возврата.");

                                // Getting the host terminal for the statistics line is wrapped
                                // separately so its failure cannot turn an accepted return into a
                                // failed one.
                                try
                                {
                                    PluginContext.Logger.Information(
                                        "Cancel {HostTerminalId} {HostTerminalName} {SaleToken} {Tag}",
                                        PluginContext.Operations.GetHostTerminal().Id,
                                        PluginContext.Operations.GetHostTerminal().Name,
                                        data.SaleToken,
                                        "Cancel");
                                }
                                catch (Exception ex)
                                {
                                    PluginContext.Logger.Error(ex,
                                        "Не удалось отправить статистический лог из-за ошибки: {ErrorMessage}",
                                        ex.Message);
                                }

                                return;
                            }

                            // An unknown operation is handled the same way, returning normally
                            // rather than failing.
                            case FpsResponseCodeError.OperationIsNotFound:
                            {
                                PluginContext.Logger.Warning("Операция не найдена.");

                                try
                                {
                                    PluginContext.Logger.Information(
                                        "Cancel {@HostTerminalId} {@HostTerminalName} {@SaleToken} {@Tag}",
                                        PluginContext.Operations.GetHostTerminal().Id,
                                        PluginContext.Operations.GetHostTerminal().Name,
                                        data.SaleToken,
                                        "Cancel");
                                }
                                catch (Exception ex)
                                {
                                    PluginContext.Logger.Error(ex,
                                        "Не удалось отправить статистический лог из-за ошибки: {ErrorMessage}",
                                        ex.Message);
                                }

                                return;
                            }

                            // Any other error code, like a null response, ends as a failure with
                            // the no-access message.
                            default:
                                throw new PaymentActionFailedException(
                                    "Нет доступа к NewPay. Возврат средств неудается выполнить.");
                        }
                    }
                }
            }
            catch (PaymentActionFailedException fex)
            {
                // Failures are logged with the response object, if any, and rethrown unchanged.
                PluginContext.Logger.Error("Возврат средств неудается выполнить. {ErrorMessage}: {@FpsReturnResponse}",
                    fex.Message, result);
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, including a context that cannot be deserialized, is logged
                // and rethrown as PaymentActionFailedException with its message.
                PluginContext.Logger.Error(ex,
                    "Не удалось корректно провести операцию возврата средств из-за ошибки: {ErrorMessage}",
                    ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        /// <summary>
        /// Метод обрабатывающий добавление платежа в заказ
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="paymentItem">Платеж</param>
        /// <param name="cashier">Кассир</param>
        /// <param name="operationService">Операционный сервис</param>
        /// <param name="printer">Принтер</param>
        /// <param name="viewManager">Менеджер отображения</param>
        /// <param name="context">Контекст</param>
        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            try
            {
                var data = context.GetCustomData()?.GetObjectFromJson<NewPayPaymentDataContext>();

                // The property pattern skips a null context as well as a paid one, so only an
                // unpaid NewPay payment has its sum adjusted.
                if (data is { IsPaid: false })
                {
                    // Sets the item to what the other payments leave uncovered: ResultSum 1000
                    // with another payment of 300 gives 700; the new item is excluded by reference
                    // so its own sum does not count.
                    var sum = order.ResultSum - order.Payments.Where(item => item != paymentItem).Sum(item => item.Sum);

                    var editSession = operationService.CreateEditSession();

                    editSession.ChangePaymentItemSum(sum, 0m, sum, paymentItem,
                        order);

                    // Submitted with the plugin's own credentials, not the cashier passed in.
                    operationService.SubmitChanges(PluginContext.Credentials, editSession);
                }
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        /// <summary>
        /// Метод возможны проверки перед оплатой
        /// </summary>
        /// <param name="sum">Сумма платежа</param>
        /// <param name="orderId">ID заказа</param>
        /// <param name="paymentTypeId">ID типа платежа</param>
        /// <param name="transactionId">ID транзакции</param>
        /// <param name="pointOfSale">Точка оплаты</param>
        /// <param name="cashier">Кассир</param>
        /// <param name="printer">Принтер</param>
        /// <param name="context">Контекст</param>
        public void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            // Only copies the current custom data into rollback data; no request is sent from
            // here.
            context.SetRollbackData(context.GetCustomData());
        }

        /// <summary>
        /// Метод отвечающий за проведение платежа
        /// </summary>
        /// <param name="sum">Сумма платежа</param>
        /// <param name="order">Закрываемый заказ</param>
        /// <param name="paymentTypeId">Тип платежа</param>
        /// <param name="transactionId">ID транзакции</param>
        /// <param name="pointOfSale">Точка соприкосновения с потребителем (на рабстол)</param>
        /// <param name="cashier">Кассир, проводящий платеж</param>
        /// <param name="operationService">Серверный сервис</param>
        /// <param name="printer">Принтер чеков для печати чека на приеме оплаты</param>
        /// <param name="viewManager">Задает текст информационного сообщения</param>
        /// <param name="context">Данные о состоянии платежа</param>
        public void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer,
            IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                viewManager.ChangeProgressBarMessage("Пожалуйста, подождите");

                // Relies on custom data already holding a serialized context.
                var data = JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());

                var cancel = false;

                try
                {
                    // The callbacks are, in order, cancel, confirmed automatically and confirmed
                    // manually; both confirmations set IsPaid and the sale token and differ only
                    // in IsOffline and the report text.
                    PluginContext.ViewController.ShowView(() =>
                        WaitPaymentPopupView.Generator(
                            order,
                            sum,
                            pointOfSale,
                            operationService,
                            viewManager,
                            () => cancel = true,
                            (price, saleToken) =>
                            {
                                data.IsPaid = true;
                                data.IsOffline = false;
                                data.SaleToken = saleToken;

                                context.SetInfoForReports("Подтверждена в автоматическом режиме",
                                    "Подтверждена в автоматическом режиме");
                            },
                            (price, saleToken) =>
                            {
                                data.IsPaid = true;
                                data.IsOffline = true;
                                data.SaleToken = saleToken;

                                context.SetInfoForReports("Подтверждена в ручном режиме",
                                    "Подтверждена в ручном режиме");
                            }
                        ));
                }
                catch (Exception ex)
                {
                    PluginContext.Logger.Error(ex, ex.Message);
                    // A popup failure counts as a cancellation, so the method ends with
                    // PaymentActionCancelledException rather than a failure.
                    cancel = true;
                }
                finally
                {
                    // Writing the context back in finally keeps a sale token set by a callback
                    // even if the popup then threw.
                    context.SetCustomData(JsonConvert.SerializeObject(data));
                }

                // Cancellation is checked before IsPaid, so a flagged cancel wins even when a
                // confirmation callback also ran.
                if (cancel)
                {
                    throw new PaymentActionCancelledException();
                }

                // Closing the popup without any callback leaves IsPaid false and ends as a failed
                // payment.
                if (!data.IsPaid)
                {
                    PluginContext.Logger.Warning("Был совершен не корректный выход из попапа оплаты NewPay");
                    throw new PaymentActionFailedException("Заказ не был оплачен.");
                }
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
                throw new PaymentActionFailedException(
                    "Не удалось провести оплату NewPay. Попробуйте повторно либо удалите тип оплаты из заказа.");
            }
            finally
            {
                // Rollback data is refreshed on every exit path, success or exception, from
                // whatever custom data was last stored.
                context.SetRollbackData(context.GetCustomData());
            }
        }

        /// <summary>
        /// Метод возможности провести платеж
        /// </summary>
        /// <param name="sum">Сумма платежа</param>
        /// <param name="orderId">ID закрываемого заказа (может быть NULL, если бы обработчик был вызван из задний оплату)</param>
        /// <param name="paymentTypeId">Тип платежа</param>
        /// <param name="context">Контекст процессинга платежа</param>
        /// <returns>Возвращает true если обработчик может провести платеж без вывода диалога в UI.</returns>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            try
            {
                // True only when the stored context is marked paid; a deserialization error is
                // logged and rethrown without wrapping.
                var data = JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());

                return data.IsPaid;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// No action is taken for an emergency silent cancel.
        /// </summary>
        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// No action for a return made without an order.
        /// </summary>
        public void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        /// <summary>
        /// Returns true for every call without looking at its arguments.
        /// </summary>
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            return true;
        }

        /// <summary>
        /// No action for an emergency cancel.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
        }
    }
}
