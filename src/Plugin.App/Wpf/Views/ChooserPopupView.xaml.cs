using System;
using System.Windows;
using Plugin.App.Helpers;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Попап выбора: добавить ли оплату NewPay
    /// </summary>
    public partial class ChooserPopupView : Window
    {
        private Action _cancel;

        private Action _yes;

        private Action _no;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChooserPopupView"/> class.
        /// </summary>
        public ChooserPopupView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Создание попапа
        /// </summary>
        /// <param name="cancel">
        /// Отмена перехода на экран оплаты
        /// </param>
        /// <param name="yes">
        /// Добавить оплату NewPay
        /// </param>
        /// <param name="no">
        /// Не добавлять оплату NewPay
        /// </param>
        /// <returns>
        /// Попап
        /// </returns>
        public static ChooserPopupView Generator(Action cancel, Action yes, Action no)
        {
            var view = new ChooserPopupView { _cancel = cancel, _yes = yes, _no = no };

            WindowHelper.CenterWindow(view);

            return view;
        }

        private void OnYes(object sender, RoutedEventArgs e) => this.Choose(this._yes);

        private void OnNo(object sender, RoutedEventArgs e) => this.Choose(this._no);

        private void OnCancel(object sender, RoutedEventArgs e) => this.Choose(this._cancel);

        private void Choose(Action action)
        {
            action();
            this.Close();
        }
    }
}
