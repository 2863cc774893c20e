/*
 * Tests what the plug-in does when the host reports navigation to the payment screen for an order,
 * and how it adds its payment type for an order's unpaid remainder. Errors counts ERROR lines in
 * the host log. Each test reads it before acting and compares it afterwards, which isolates the
 * errors logged by the call under test.
 */
using System.Linq;
using Plugin.App;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Resto.Front.Api.Host;
using Xunit;

namespace Plugin.Tests
{
    public class NavigationTests : PluginTestBase
    {
        /// <summary>
        /// Recounted on every read, so reading it before and after an action gives the number of
        /// errors that action logged.
        /// </summary>
        private int Errors => this.Host.Log.Lines.Count(line => line.StartsWith("ERROR"));

        [Fact]
        public void OfferFailsWithoutWpfAndNavigationGoesOn()
        {
            var order = this.AddOrder(100m);
            var errors = this.Errors;

            this.Host.Notifications.NavigateToPaymentScreen(order);

            // Exactly one new error: offering the payment needs a WPF window, which the test
            // process lacks, yet the navigation call returns normally and no payment is added.
            Assert.Equal(errors + 1, this.Errors);
            Assert.Empty(order.Payments);
        }

        [Fact]
        public void NoOfferForDeliveryPaidOrDisabled()
        {
            var errors = this.Errors;
            var delivery = this.AddOrder(100m, new DeliveryOrder());
            var paid = this.AddOrder(100m);
            paid.Items.Add(new PaymentItem { Sum = 100m, IsProcessed = true });

            this.Host.Notifications.NavigateToPaymentScreen(delivery);
            this.Host.Notifications.NavigateToPaymentScreen(paid);
            // Switched off only after the first two orders, so only the third order is checked
            // with the voice template disabled.
            PluginContext.FpsConfig.UseVoiceTemplate = false;
            var disabled = this.AddOrder(100m);
            this.Host.Notifications.NavigateToPaymentScreen(disabled);

            // No new error means no offer was attempted for any of the three orders; the paid
            // order's single payment is the one added by hand above.
            Assert.Equal(errors, this.Errors);
            Assert.Empty(delivery.Payments);
            Assert.Single(paid.Payments);
            Assert.Empty(disabled.Payments);
        }

        [Fact]
        public void AddFpsPaymentTypeAddsNewPayItemForUnpaidRest()
        {
            var order = this.AddOrder(300m);
            order.Items.Add(new PaymentItem { Sum = 100m, IsProcessed = true });

            PluginContext.Operations.AddFpsPaymentType(order, new NewPayPaymentDataContext { SaleToken = "token" });

            var item = order.Items.Last();
            Assert.Equal(2, order.Items.Count);
            // The new item covers only the rest: 300 minus the processed 100 gives 200.
            Assert.Equal(200m, item.Sum);
            Assert.Equal("new_pay_key", item.PaymentType.PaymentSystemKey);
            Assert.Equal("token", item.CustomData.GetObjectFromJson<NewPayPaymentDataContext>().SaleToken);
        }
    }
}
