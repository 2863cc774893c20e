using System;
using System.Windows;
using System.Windows.Threading;
using Plugin.App.Helpers;
using Plugin.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Попап ожидания оплаты NewPay по QR-коду
    /// </summary>
    public partial class WaitPaymentPopupView : Window
    {
        /// <summary>
        /// Таймер проверки статуса оплаты
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        private WaitPaymentViewModel _model;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitPaymentPopupView"/> class.
        /// </summary>
        public WaitPaymentPopupView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Создание попапа: создает операцию продажи и показывает ее QR-код
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="sum">Сумма оплаты</param>
        /// <param name="pointOfSale">Точка продаж</param>
        /// <param name="operationService">Операционный сервис</param>
        /// <param name="viewManager">Менеджер отображения</param>
        /// <param name="cancel">Отмена оплаты</param>
        /// <param name="paid">Оплата подтверждена FPS</param>
        /// <param name="paidManually">Оплата подтверждена кассиром</param>
        /// <returns>
        /// Попап
        /// </returns>
        public static WaitPaymentPopupView Generator(IOrder order, decimal sum, IPointOfSale pointOfSale,
            IOperationService operationService, IViewManager viewManager, Action cancel,
            Action<decimal, string> paid, Action<decimal, string> paidManually)
        {
            var model = new WaitPaymentViewModel(order, sum, cancel, paid, paidManually);
            model.Open();

            var view = new WaitPaymentPopupView { _model = model, DataContext = model };
            model.RequestClose = view.Close;

            WindowHelper.CenterWindow(view);

            view._timer.Tick += (sender, e) => model.Tick();
            view._timer.Start();
            view.Closed += (sender, e) =>
            {
                view._timer.Stop();
                RxWindowStatus.ChangeState(false);
            };

            RxWindowStatus.ChangeState(true);

            return view;
        }

        private void OnPaidManually(object sender, RoutedEventArgs e) => this._model.ConfirmManually();

        private void OnCancel(object sender, RoutedEventArgs e) => this._model.Cancel();
    }
}
