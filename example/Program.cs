// Plays iikoFront: loads the NewPay plug-in on the stand-in host and calls it as the host would.
using System;
using System.IO;
using Plugin.App;
using Plugin.App.Processors;
using Resto.Front.Api.Host;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // Configuration files go to a fixed folder under the temp directory; CreateDirectory
            // does nothing if it already exists.
            var configs = Path.Combine(Path.GetTempPath(), "newpay-example-configs");
            Directory.CreateDirectory(configs);
            var host = new FrontHost(configs);
            // The order totals 250, so the 100 payment added below leaves part of it unpaid.
            var order = new Order { Number = 1, ResultSum = 250m };
            host.Operations.Orders.Add(order);

            Console.WriteLine("== iikoFront loads the plug-in");
            // The constructor copies the host's services into PluginContext and registers the
            // processor, handler and workers, so every later step relies on it.
            var plugin = new NewPayPlugin();

            Console.WriteLine("== the cashier goes to the payment screen of order 1, then back to the order");
            host.Notifications.NavigateToPaymentScreen(order);
            host.Notifications.ChangeScreen(new Screen());

            Console.WriteLine("== iikoFront calls the processor for a NewPay payment item");
            var processor = new NewPayPaymentProcessor();
            var context = new PaymentDataContext();
            var item = new PaymentItem { Sum = 100m };
            order.Items.Add(item);
            // Guid.Empty and null stand in for arguments the host would supply; the context's
            // CustomData is printed to show what the processor stored.
            processor.CollectData(order.Id, Guid.Empty, null, null, null, context);
            Console.WriteLine($"CollectData: custom data {context.CustomData}");
            // The processor may change the item's sum, so it is printed again after the call.
            processor.OnPaymentAdded(order, item, null, host.Operations, null, null, context);
            Console.WriteLine($"OnPaymentAdded: the item's sum is {item.Sum}");
            Console.WriteLine($"CanPaySilently: {processor.CanPaySilently(item.Sum, order.Id, Guid.Empty, context)}");

            Console.WriteLine("== a sale paid at the FPS service is returned");
            var sale = PluginContext.PaymentRestClient.Sale(item.Sum);
            PluginContext.PaymentRestClient.Pay(sale.SaleToken);
            // The doubled braces yield literal JSON braces, marking the sale as paid and naming
            // its token so ReturnPayment can find it.
            context.CustomData = $"{{\"IsPaid\":true,\"SaleToken\":\"{sale.SaleToken}\"}}";
            processor.ReturnPayment(item.Sum, order.Id, Guid.Empty, Guid.Empty, null, null, null, null, context);
            Console.WriteLine($"ReturnPayment: the sale is {PluginContext.PaymentRestClient.Status(sale.SaleToken)}");

            Console.WriteLine("== iikoFront unloads the plug-in");
            // Disposing releases the registrations in reverse order and writes a final log line.
            plugin.Dispose();
            Console.WriteLine($"The host log received {host.Log.Lines.Count} lines.");
        }
    }
}
