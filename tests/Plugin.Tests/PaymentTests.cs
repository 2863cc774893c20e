/*
 * Exercises the payment processor, the payment-waiting view model and the background request
 * worker against the host's payment REST client. Custom payment data travels as JSON in
 * PaymentDataContext.CustomData. Context builds that data with a chosen paid flag and sale token,
 * and PaidSale creates and pays a real sale so the return paths have a paid token. Cancel and
 * return requests end up in PluginContext.NewPayRequestCacheQueue, which the worker drains on each
 * pass.
 */
using System;
using FpsRestClients.Models;
using Plugin.App;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Processors;
using Plugin.App.Workers;
using Plugin.App.Wpf.ViewModels;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Host;
using Xunit;

namespace Plugin.Tests
{
    public class PaymentTests : PluginTestBase
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own processor.
        /// </summary>
        private readonly NewPayPaymentProcessor _processor = new NewPayPaymentProcessor();

        /// <summary>
        /// Serialized without indentation; saleToken stays null for tests that only need the paid
        /// flag.
        /// </summary>
        private static PaymentDataContext Context(bool isPaid, string saleToken = null) => new PaymentDataContext
        {
            CustomData = new NewPayPaymentDataContext { IsPaid = isPaid, SaleToken = saleToken }.ToJson(Newtonsoft.Json.Formatting.None)
        };

        private string PaidSale()
        {
            // Sale registers 100 for payment and Pay marks it paid, so the returned token is in
            // the paid state.
            var token = PluginContext.PaymentRestClient.Sale(100m).SaleToken;
            PluginContext.PaymentRestClient.Pay(token);
            return token;
        }

        [Fact]
        public void CollectDataWritesUnpaidDataAndRefusesCoveredOrder()
        {
            var order = this.AddOrder(100m);
            var fresh = new PaymentDataContext();
            var paid = Context(true, "token");
            var data = paid.CustomData;

            // A blank context gets unpaid data written into it, while a context already marked
            // paid keeps its CustomData string unchanged.
            this._processor.CollectData(order.Id, Guid.Empty, null, null, null, fresh);
            this._processor.CollectData(order.Id, Guid.Empty, null, null, null, paid);
            // Once a processed item covers the whole 100, collecting data for the order must fail
            // with PaymentActionFailedException.
            order.Items.Add(new PaymentItem { Sum = 100m, IsProcessed = true });

            Assert.False(fresh.CustomData.GetObjectFromJson<NewPayPaymentDataContext>().IsPaid);
            Assert.Equal(data, paid.CustomData);
            Assert.Throws<PaymentActionFailedException>(() =>
                this._processor.CollectData(order.Id, Guid.Empty, null, null, null, new PaymentDataContext()));
        }

        [Fact]
        public void OnPaymentAddedFitsUnpaidItemToRest()
        {
            var order = this.AddOrder(300m);
            order.Items.Add(new PaymentItem { Sum = 100m, IsProcessed = true });
            var unpaid = new PaymentItem { Sum = 50m };
            var paid = new PaymentItem { Sum = 50m };
            order.Items.Add(unpaid);
            order.Items.Add(paid);

            // With unpaid data the item is stretched to the rest: 300 minus the processed 100
            // minus the other 50 item gives 150. With paid data the item keeps its 50.
            this._processor.OnPaymentAdded(order, unpaid, null, PluginContext.Operations, null, null, Context(false));
            this._processor.OnPaymentAdded(order, paid, null, PluginContext.Operations, null, null, Context(true));

            Assert.Equal(150m, unpaid.Sum);
            Assert.Equal(50m, paid.Sum);
        }

        [Fact]
        public void SilentPaymentOnlyForPaidData()
        {
            var paid = Context(true, "token");

            // Silent payment is allowed only for data already marked paid, and paying silently
            // copies CustomData into RollbackData.
            this._processor.PaySilently(100m, Guid.Empty, Guid.Empty, Guid.Empty, null, null, null, paid);

            Assert.True(this._processor.CanPaySilently(100m, null, Guid.Empty, paid));
            Assert.False(this._processor.CanPaySilently(100m, null, Guid.Empty, Context(false)));
            Assert.Equal(paid.CustomData, paid.RollbackData);
        }

        [Fact]
        public void PayWithoutWpfIsCancelled()
        {
            var context = Context(false);

            // Without WPF the popup cannot be shown, so Pay ends as cancelled, yet RollbackData is
            // still filled from CustomData.
            Assert.Throws<PaymentActionCancelledException>(() => this._processor.Pay(
                100m, this.AddOrder(100m), Guid.Empty, Guid.Empty, null, null, PluginContext.Operations, null, new ViewManager(), context));
            Assert.Equal(context.CustomData, context.RollbackData);
        }

        [Fact]
        public void PopupModelMakesSaleAndWaitsForPayment()
        {
            var paid = "";
            var closed = 0;
            // The paid callback records both the sum and the token so the assertion can check
            // both; the cancel and manual callbacks are null here.
            var model = new WaitPaymentViewModel(this.AddOrder(100m), 100m, null, (sum, token) => paid = $"{sum} {token}", null)
            {
                RequestClose = () => closed++
            };

            // Open creates the sale and its QR code; the first Tick finds the sale still pending,
            // so the popup stays open.
            model.Open();
            model.Tick();

            Assert.NotEmpty(model.QrCode);
            Assert.Equal(FpsSaleStatus.Pending, PluginContext.PaymentRestClient.Status(model.SaleToken));
            Assert.Equal(0, closed);

            // Once the client marks the sale paid, the next Tick passes sum and token to the
            // callback and closes the popup exactly once.
            PluginContext.PaymentRestClient.Pay(model.SaleToken);
            model.Tick();

            Assert.Equal($"100 {model.SaleToken}", paid);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void PopupModelCancelsOrConfirmsByHand()
        {
            var calls = "";
            // Each call adds a fresh order and opens a new popup whose callbacks append their
            // names to calls, so one string records the order of every callback.
            WaitPaymentViewModel Open()
            {
                var model = new WaitPaymentViewModel(this.AddOrder(100m), 100m, () => calls += "cancel ", null,
                    (sum, token) => calls += "manual ") { RequestClose = () => calls += "close " };
                model.Open();
                return model;
            }

            // Four scenarios run in turn: a plain cancel, a manual confirmation, a cancel after
            // the sale was already paid, and a Tick after a zero lifetime has run out.
            Open().Cancel();
            Open().ConfirmManually();
            var paid = Open();
            PluginContext.PaymentRestClient.Pay(paid.SaleToken);
            paid.Cancel();
            PluginContext.FpsConfig.PayLifetimeInSecond = 0;
            Open().Tick();

            var queue = PluginContext.NewPayRequestCacheQueue;
            // Every scenario closes its popup after its callback. The queue is read in order: the
            // first request is a cancel, the second carries the paid sale's token, and the third
            // is a cancel.
            Assert.Equal("cancel close manual close cancel close cancel close ", calls);
            Assert.Equal(NewPayRequestType.Cancel, queue.Dequeue().Type);
            Assert.Equal(paid.SaleToken, queue.Dequeue().SaleToken);
            Assert.Equal(NewPayRequestType.Cancel, queue.Dequeue().Type);
        }

        [Fact]
        public void ReturnPaymentReturnsPaidSale()
        {
            var token = this.PaidSale();

            // The first call returns the paid sale. The second finds it already returned and the
            // third gets an unknown token; both only log a warning and do not throw.
            this._processor.ReturnPayment(100m, null, Guid.Empty, Guid.Empty, null, null, null, null, Context(true, token));
            this._processor.ReturnPayment(100m, null, Guid.Empty, Guid.Empty, null, null, null, null, Context(true, token));
            this._processor.ReturnPayment(100m, null, Guid.Empty, Guid.Empty, null, null, null, null, Context(true, "unknown"));

            Assert.Equal(FpsSaleStatus.Returned, PluginContext.PaymentRestClient.Status(token));
            Assert.Contains("WARN Операция уже в статусе возврата.", this.Host.Log.Lines);
            Assert.Contains("WARN Операция не найдена.", this.Host.Log.Lines);
            // A sale that was never paid, or data with no sale token at all, cannot be returned,
            // and the processor throws.
            var unpaid = PluginContext.PaymentRestClient.Sale(100m).SaleToken;
            Assert.Throws<PaymentActionFailedException>(() => this._processor.ReturnPayment(
                100m, null, Guid.Empty, Guid.Empty, null, null, null, null, Context(true, unpaid)));
            Assert.Throws<PaymentActionFailedException>(() => this._processor.ReturnPayment(
                100m, null, Guid.Empty, Guid.Empty, null, null, null, null, new PaymentDataContext()));
        }

        [Fact]
        public void WorkerSendsQueuedRequestsOnceAndRequeuesFailures()
        {
            var token = this.PaidSale();
            var pending = PluginContext.PaymentRestClient.Sale(100m).SaleToken;
            // The test drives the worker by calling Elapsed directly instead of waiting for the
            // ten-second interval.
            var worker = new NewPayRequestWorker(TimeSpan.FromSeconds(10), false);
            // Queues one request, runs one worker pass and dequeues whatever is left. Null means
            // the request was sent and removed; a request coming back means it failed and was
            // requeued.
            NewPayRequest Send(NewPayRequestType type, string saleToken)
            {
                PluginContext.NewPayRequestCacheQueue.Enqueue(new NewPayRequest { SaleToken = saleToken, Type = type });
                worker.Elapsed();
                return PluginContext.NewPayRequestCacheQueue.Dequeue();
            }

            Assert.Null(Send(NewPayRequestType.Return, token));
            Assert.Null(Send(NewPayRequestType.Cancel, pending));
            Assert.Equal(FpsSaleStatus.Returned, PluginContext.PaymentRestClient.Status(token));
            Assert.Equal(FpsSaleStatus.Canceled, PluginContext.PaymentRestClient.Status(pending));
            // Returning an already returned sale and cancelling without a token both fail, so each
            // request comes back in the queue.
            Assert.Equal(token, Send(NewPayRequestType.Return, token).SaleToken);
            Assert.Equal(NewPayRequestType.Cancel, Send(NewPayRequestType.Cancel, null).Type);

            // With no client the worker's pass throws NullReferenceException out of Elapsed, yet
            // the request is still left in the queue.
            PluginContext.PaymentRestClient = null;

            Assert.Throws<NullReferenceException>(() => Send(NewPayRequestType.Return, token));
            Assert.Equal(token, PluginContext.NewPayRequestCacheQueue.Dequeue().SaleToken);
            worker.Dispose();
        }
    }
}
