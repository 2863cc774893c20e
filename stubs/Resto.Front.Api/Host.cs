// Stand-in of iikoFront, the host program that loads the plug-in: small in-memory services with which the example
// and the tests play the host. It holds no licence for the plug-in: RegisterPaymentSystem always refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    /// <summary>The host: makes its services and hands them to the plug-in through PluginContext.</summary>
    public class FrontHost
    {
        public FrontHost(string configsDirectory)
        {
            PluginContext.Operations = this.Operations;
            PluginContext.Notifications = this.Notifications;
            PluginContext.Log = this.Log;
            PluginContext.Integration = new Integration { ConfigsDirectory = configsDirectory };
        }

        public Operations Operations { get; } = new Operations();

        public Notifications Notifications { get; } = new Notifications();

        public Log Log { get; } = new Log();
    }

    public class Operations : IOperationService
    {
        public List<Order> Orders { get; } = new List<Order>();

        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>
        {
            new PaymentType { Name = "Наличные" },
            new PaymentType { Name = "NewPay", PaymentSystemKey = "new_pay_key" },
        };

        public Terminal Terminal { get; } = new Terminal { Name = Environment.MachineName };

        /// <summary>
        /// Unlike iikoFront, which registers the processor and returns a handle whose disposal
        /// unregisters it, this stub throws for every processor, so a plug-in's registration only
        /// ever reaches its licence-failure path.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentProcessor, bool isSilentPaymentSupported)
        {
            throw new LicenseRestrictionException($"No licence for the payment system {paymentProcessor.PaymentSystemKey}.");
        }

        public IOrder GetOrderById(Guid orderId) => this.Orders.FirstOrDefault(order => order.Id == orderId);

        public ITerminal GetHostTerminal() => this.Terminal;

        public IEnumerable<IPaymentType> GetPaymentTypes() => this.PaymentTypes;

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            ((EditSession)editSession).Changes.ForEach(change => change());
        }

        public ICredentials GetCredentials() => new Credentials();
    }

    public class EditSession : IEditSession
    {
        public List<Action> Changes { get; } = new List<Action>();

        public void ChangePaymentItemSum(decimal sum, decimal minSum, decimal maxSum, IPaymentItemStub paymentItem, IOrderStub order)
        {
            this.Changes.Add(() => ((PaymentItem)paymentItem).Sum = sum);
        }

        public void AddExternalPaymentItem(decimal sum, bool isProcessed, string customData, IPaymentType paymentType, IOrderStub order)
        {
            this.Changes.Add(() => ((Order)order).Items.Add(new PaymentItem
            {
                Sum = sum, IsProcessed = isProcessed, CustomData = customData, PaymentType = paymentType
            }));
        }
    }

    public class Notifications : INotificationService
    {
        private readonly Subject<IScreen> _screenChanged = new Subject<IScreen>();

        private readonly Subject<(IOrder, IPointOfSale, IOperationService, IViewManager)> _navigating =
            new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager)>();

        public IObservable<IScreen> ScreenChanged => this._screenChanged;

        public IObservable<(IOrder Order, IPointOfSale PointOfSale, IOperationService OperationService, IViewManager ViewManager)> NavigatingToPaymentScreen => this._navigating;

        /// <summary>The cashier goes to the payment screen; a handler cancels it by throwing OperationCanceledException.</summary>
        public void NavigateToPaymentScreen(IOrder order) =>
            this._navigating.OnNext((order, null, PluginContext.Operations, new ViewManager()));

        public void ChangeScreen(IScreen screen) => this._screenChanged.OnNext(screen);
    }

    public class Log : ILog
    {
        public List<string> Lines { get; } = new List<string>();

        public void Error(string message) => this.Write("ERROR", message);

        public void Error(string message, Exception exception) => this.Write("ERROR", $"{message} {exception}");

        public void Info(string message) => this.Write("INFO", message);

        public void Warn(string message) => this.Write("WARN", message);

        private void Write(string level, string message)
        {
            lock (this.Lines)
            {
                this.Lines.Add($"{level} {message}");
                Console.WriteLine($"[host log] {level} {message}");
            }
        }
    }

    public class Integration : IIntegrationService
    {
        public string ConfigsDirectory { get; set; }

        public string GetConfigsDirectoryPath() => this.ConfigsDirectory;
    }

    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();

        public int Number { get; set; }

        public decimal ResultSum { get; set; }

        public decimal ProcessedPaymentsSum => this.Items.Where(item => item.IsProcessed).Sum(item => item.Sum);

        public List<PaymentItem> Items { get; } = new List<PaymentItem>();

        public IReadOnlyList<IPaymentItem> Payments => this.Items;
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
    }

    public class PaymentItem : IPaymentItem
    {
        public decimal Sum { get; set; }

        public bool IsProcessed { get; set; }

        public string CustomData { get; set; }

        public IPaymentType PaymentType { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public string Name { get; set; }

        public string PaymentSystemKey { get; set; }
    }

    public class PaymentDataContext : IPaymentDataContext
    {
        public string CustomData { get; set; }

        public string RollbackData { get; set; }

        public string InfoForReports { get; set; }

        public string GetCustomData() => this.CustomData;

        public void SetCustomData(string data) => this.CustomData = data;

        public void SetRollbackData(string data) => this.RollbackData = data;

        public void SetInfoForReports(string infoForCashier, string infoForReports) => this.InfoForReports = infoForReports;
    }

    public class Screen : IScreen
    {
    }

    public class ViewManager : IViewManager
    {
        public string Message { get; set; }

        public void ChangeProgressBarMessage(string message) => this.Message = message;
    }

    public class Terminal : ITerminal
    {
        public Guid Id { get; } = Guid.NewGuid();

        public string Name { get; set; }
    }

    public class Credentials : ICredentials
    {
    }
}
