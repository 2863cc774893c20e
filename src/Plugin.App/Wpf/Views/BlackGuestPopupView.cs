/*
 * Builds a borderless black window with white centred text that covers the guest screen while a
 * NewPay payment runs. It is placed on a screen that is not the primary one. The window closes
 * itself when RxWindowStatus publishes false, which the wait-payment popup does when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Awesome.Iiko.ViewSession.Helpers;
using Plugin.App.Helpers;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Окно на экране гостя на время оплаты NewPay
    /// </summary>
    public class BlackGuestPopupView : Window
    {
        /// <summary>
        /// Создание окна на втором экране
        /// </summary>
        /// <returns>
        /// Окно
        /// </returns>
        public static BlackGuestPopupView Generator()
        {
            var view = new BlackGuestPopupView
            {
                Background = Brushes.Black,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                Content = new TextBlock
                {
                    Text = "Идет оплата NewPay",
                    Foreground = Brushes.White,
                    FontSize = 32,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };

            // The predicate picks a screen whose Primary flag is false.
            WindowHelper.LeftWindow(view, ScreenHelper.GetScreen(item => !item.Primary));

            var subscription = RxWindowStatus.ChangeStateSubject.Subscribe(state =>
            {
                if (!state)
                {
                    // The notification may arrive on another thread, and a WPF window can only be
                    // closed on its own dispatcher thread.
                    view.Dispatcher.BeginInvoke(new Action(view.Close));
                }
            });
            // Ending the subscription on close stops later notifications from trying to close the
            // window again and lets the subject drop its reference to it.
            view.Closed += (sender, e) => subscription.Dispose();

            return view;
        }
    }
}
