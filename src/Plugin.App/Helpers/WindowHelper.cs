using System.Windows;
using System.Windows.Forms;
using Plugin.App.Enums;

namespace Plugin.App.Helpers
{
    public static class WindowHelper
    {
        /// <summary>
        /// Позиционирует окно по центру активного экрана
        /// </summary>
        /// <param name="window">
        /// Окно для позиционирования
        /// </param>
        /// <param name="screen">
        /// Экран, на котором открыть окно
        /// </param>
        public static void CenterWindow(Window window, Screen screen = null)
        {
            if (screen == null)
            {
                screen = Screen.PrimaryScreen;
            }

            var width = screen.Bounds.Width;
            var height = screen.Bounds.Height;

            var top = screen.Bounds.Top;
            var left = screen.Bounds.Left;

            window.Top = PixelsToPoints((int)(top + ((height - PointsToPixels(window.Height, Direction.Y)) / 2)), Direction.Y);
            window.Left = PixelsToPoints((int)(left + ((width - PointsToPixels(window.Width, Direction.X)) / 2)), Direction.X);
        }

        /// <summary>
        /// Позиционирует окно в левой половине активного экрана
        /// </summary>
        /// <param name="window">
        /// Окно для позиционирования
        /// </param>
        /// <param name="screen">
        /// Экран, на котором открыть окно
        /// </param>
        public static void LeftWindow(Window window, Screen screen = null)
        {
            if (screen == null)
            {
                screen = Screen.PrimaryScreen;
            }

            var width = screen.Bounds.Width;
            var height = screen.Bounds.Height;

            window.Top = PixelsToPoints(screen.WorkingArea.Location.Y, Direction.Y);
            window.Left = PixelsToPoints(screen.WorkingArea.Location.X, Direction.X);
            window.Height = PixelsToPoints(height, Direction.Y);
            window.Width = PixelsToPoints(width / 2, Direction.X);
        }

        /// <summary>
        /// Конвертация пикселей в размер экрана по вертикали или горизонтали
        /// </summary>
        /// <param name="pixels">
        /// Координаты в пикселях
        /// </param>
        /// <param name="direction">
        /// Направление экрана
        /// </param>
        /// <returns>
        /// Координаты на экране
        /// </returns>
        public static double PixelsToPoints(int pixels, Direction direction)
        {
            if (direction != Direction.X)
            {
                return (pixels * SystemParameters.WorkArea.Height) / Screen.PrimaryScreen.WorkingArea.Height;
            }

            return (pixels * SystemParameters.WorkArea.Width) / Screen.PrimaryScreen.WorkingArea.Width;
        }

        /// <summary>
        /// Конвертация координат экрана в координаты пикселей по вертикали или горизонтали
        /// </summary>
        /// <param name="wpfPoints">
        /// Координаты на экране
        /// </param>
        /// <param name="direction">
        /// Направление экрана
        /// </param>
        /// <returns>
        /// Координаты в пикселях
        /// </returns>
        public static double PointsToPixels(double wpfPoints, Direction direction)
        {
            if (direction != Direction.X)
            {
                return wpfPoints * Screen.PrimaryScreen.WorkingArea.Height / SystemParameters.WorkArea.Height;
            }

            return wpfPoints * Screen.PrimaryScreen.WorkingArea.Width / SystemParameters.WorkArea.Width;
        }
    }
}
