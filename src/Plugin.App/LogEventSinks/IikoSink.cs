/*
 * Serilog sink that forwards each rendered event to the iiko logger, choosing the iiko level from
 * the Serilog level.
 */
using System;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.App.LogEventSinks
{
    /// <summary>
    /// Вывод статуса в лог iiko
    /// </summary>
    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="IikoSink"/> class.
        /// </summary>
        /// <param name="formatProvider"></param>
        public IikoSink(IFormatProvider formatProvider)
        {
            this._formatProvider = formatProvider;
        }

        /// <inheritdoc />
        public void Emit(LogEvent logEvent)
        {
            // Properties are substituted into the template here, using the format provider
            // supplied to the constructor.
            var message = logEvent.RenderMessage(this._formatProvider);

            // Error and Fatal map to Error, Information to Info, and Verbose, Debug and Warning
            // all map to Warn; the exception object is passed only at Error and above.
            if (logEvent.Level >= LogEventLevel.Error)
            {
                if (logEvent.Exception != null)
                {
                    PluginContext.IikoLogger.Error(message, logEvent.Exception);
                }
                else
                {
                    PluginContext.IikoLogger.Error(message);
                }
            }
            else if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.IikoLogger.Info(message);
            }
            else
            {
                PluginContext.IikoLogger.Warn(message);
            }
        }
    }
}
