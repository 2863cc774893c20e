/*
 * Converts a bound boolean into one of two configured strings, and turns a string back into true
 * only when it equals TrueValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Plugin.App.Helpers
{
    /// <summary>
    /// Конвертор хранилища состояния формы
    /// </summary>
    public class BoolToValueConverter : IValueConverter
    {
        /// <summary>
        /// Событие если false
        /// </summary>
        public string FalseValue { get; set; }

        /// <summary>
        /// Событие если true
        /// </summary>
        public string TrueValue { get; set; }

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source is treated like false, so an unset binding yields FalseValue instead
            // of failing the cast below.
            if (value == null)
            {
                return this.FalseValue;
            }

            // This cast throws for any non-null value that is not a bool.
            if ((bool)value == false)
            {
                return this.FalseValue;
            }

            return this.TrueValue;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than TrueValue, including FalseValue and null, converts back to
            // false: with TrueValue "On", the value "On" gives true and "Off" gives false.
            return value != null && value.Equals(this.TrueValue);
        }
    }
}
