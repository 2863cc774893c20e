// Replacement of Awesome.Iiko.ViewSession, a library of the plug-in's maker that is not to be had:
// shows the plug-in's WPF windows. No WPF type stands in a field or a signature here but in Show(),
// so that Mono, which has no WPF, loads the class and fails only where a window is shown.
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace Awesome.Iiko.ViewSession
{
    public class ViewController
    {
        private Action _close;

        /// <summary>Makes the window on an STA thread of its own and shows it modally; returns when it closes.</summary>
        public void ShowView(Func<object> generator)
        {
            Exception error = null;

            var thread = new Thread(() =>
            {
                try
                {
                    this.Show(generator);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    this._close = null;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>Closes the shown window, from any thread; does nothing when none is shown.</summary>
        public void Close() => this._close?.Invoke();

        private void Show(Func<object> generator)
        {
            var window = (Window)generator();
            this._close = () => window.Dispatcher.BeginInvoke(new Action(window.Close));
            window.ShowDialog();
        }
    }
}

namespace Awesome.Iiko.ViewSession.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>The first screen that matches, or null.</summary>
        public static Screen GetScreen(Func<Screen, bool> predicate) => Screen.AllScreens.FirstOrDefault(predicate);
    }
}
