// Stand-in of iikoFront's plug-in API (Resto.Front.Api), whose package is not to be had:
// only the contract that the NewPay plug-in calls. The host's in-memory part is in Host.cs.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The plug-in class that iikoFront constructs and disposes.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The host's services, given to the plug-in.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }

        public static INotificationService Notifications { get; set; }

        public static ILog Log { get; set; }

        public static IIntegrationService Integration { get; set; }
    }

    public interface IOperationService
    {
        IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentProcessor, bool isSilentPaymentSupported);

        IOrder GetOrderById(Guid orderId);

        ITerminal GetHostTerminal();

        IEnumerable<IPaymentType> GetPaymentTypes();

        IEditSession CreateEditSession();

        void SubmitChanges(ICredentials credentials, IEditSession editSession);

        ICredentials GetCredentials();
    }

    /// <summary>Changes to orders, applied by IOperationService.SubmitChanges.</summary>
    public interface IEditSession
    {
        void ChangePaymentItemSum(decimal sum, decimal minSum, decimal maxSum, IPaymentItemStub paymentItem, IOrderStub order);

        void AddExternalPaymentItem(decimal sum, bool isProcessed, string customData, IPaymentType paymentType, IOrderStub order);
    }

    public interface INotificationService
    {
        IObservable<IScreen> ScreenChanged { get; }

        IObservable<(IOrder Order, IPointOfSale PointOfSale, IOperationService OperationService, IViewManager ViewManager)> NavigatingToPaymentScreen { get; }
    }

    public interface ILog
    {
        void Error(string message);

        void Error(string message, Exception exception);

        void Info(string message);

        void Warn(string message);
    }

    public interface IIntegrationService
    {
        string GetConfigsDirectoryPath();
    }

    public interface IExternalPaymentProcessor
    {
        string PaymentSystemKey { get; }

        string PaymentSystemName { get; }

        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);

        void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);

        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    public interface IOrderStub
    {
    }

    public interface IPaymentItemStub
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// iikoFront's IOrder also exposes the order's Id, but this stub's IOrder does not, so code
    /// that needs an order's Guid has to go through the host's Order class, as GetOrderById does.
    /// </summary>
    public interface IOrder : IOrderStub
    {
        int Number { get; }

        decimal ResultSum { get; }

        decimal ProcessedPaymentsSum { get; }

        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
    }

    public interface IPaymentItem : IPaymentItemStub
    {
        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminal
    {
        Guid Id { get; }

        string Name { get; }
    }

    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        /// <summary>The key of the payment system that an external payment type is bound to; null for others.</summary>
        string PaymentSystemKey { get; }
    }

    public interface IPaymentDataContext
    {
        string GetCustomData();

        void SetCustomData(string data);

        void SetRollbackData(string data);

        void SetInfoForReports(string infoForCashier, string infoForReports);
    }
}

namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen
    {
    }

    public interface IOrderPayScreen : IScreen
    {
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }

    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ChangeProgressBarMessage(string message);
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class NotificationServiceExtensions
    {
        public static IDisposable SubscribeOnNavigatingToPaymentScreen(this INotificationService notifications, Action<IOrder, IPointOfSale, IOperationService, IViewManager> handler)
        {
            return notifications.NavigatingToPaymentScreen.Subscribe(e => handler(e.Order, e.PointOfSale, e.OperationService, e.ViewManager));
        }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message)
            : base(message)
        {
        }
    }

    public class PaymentActionCancelledException : Exception
    {
    }

    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message)
            : base(message)
        {
        }
    }
}
