/*
 * Wires the NewPay plug-in into the host. The constructor fills the static PluginContext with the
 * host's services, the loaded configuration, a Serilog logger, the FPS REST client, the request
 * queue and two view controllers. It then registers the payment processor, the screen-navigation
 * handler and the workers, keeping each registration as an IDisposable on a stack. Dispose
 * releases them in reverse order of registration.
 */
using System;
using System.Collections.Generic;
using Awesome.Iiko.ViewSession;
using FpsRestClients;
using Plugin.App.Handlers.IikoNotifications;
using Plugin.App.Helpers;
using Plugin.App.LogEventSinks;
using Plugin.App.Models;
using Plugin.App.Processors;
using Resto.Front.Api;
using Serilog;
using Serilog.Events;

namespace Plugin.App
{
    /// <summary>
    /// Плагин оплаты NewPay, загружаемый iikoFront
    /// </summary>
    public class NewPayPlugin : IFrontPlugin
    {
        /// <summary>
        /// Подписки и регистрации плагина
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NewPayPlugin"/> class.
        /// </summary>
        public NewPayPlugin()
        {
            PluginContext.Operations = Resto.Front.Api.PluginContext.Operations;
            PluginContext.Notifications = Resto.Front.Api.PluginContext.Notifications;
            PluginContext.IikoLogger = Resto.Front.Api.PluginContext.Log;
            PluginContext.Integration = Resto.Front.Api.PluginContext.Integration;

            // The plug-in config is loaded before the logger is built because its
            // IsEnabledExtendedLogging flag sets the minimum level: Verbose when true, Information
            // otherwise.
            var pluginConfig = ConfigManager.PluginConfigLoad();

            PluginContext.Logger = new LoggerConfiguration()
                .MinimumLevel.Is(pluginConfig.IsEnabledExtendedLogging ? LogEventLevel.Verbose : LogEventLevel.Information)
                .WriteTo.Sink(new IikoSink(null))
                .CreateLogger();

            PluginContext.FpsConfig = ConfigManager.FpsConfigLoad();
            // Needs Operations assigned above; these credentials are later passed to SubmitChanges
            // when a NewPay payment item is added to an order.
            PluginContext.Credentials = PluginContext.Operations.GetCredentials();
            // Built only after FpsConfig is loaded, since every connection value comes from it.
            PluginContext.PaymentRestClient = new FpsRestClient(
                PluginContext.FpsConfig.Server,
                PluginContext.FpsConfig.ApiKey,
                PluginContext.FpsConfig.UserToken,
                PluginContext.FpsConfig.PosKey,
                PluginContext.FpsConfig.MachineToken);
            // WaitPaymentViewModel.Cancel puts Return or Cancel requests for a sale token into
            // this queue.
            PluginContext.NewPayRequestCacheQueue = new CacheQueue<NewPayRequest>();
            PluginContext.ViewController = new ViewController();
            PluginContext.ViewControllerSecond = new ViewController();

            this._subscriptions.Push(NewPayPaymentProcessor.Register());
            this._subscriptions.Push(new NavigatingScreenEventsHandler());
            // The workers receive the same stack, so anything they add there is disposed together
            // with the plug-in.
            Workers.Workers.Initialize(this._subscriptions);

            PluginContext.Logger.Information("Плагин NewPay запущен");
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Popping until the stack is empty means a second Dispose disposes nothing again and
            // only writes the log line; null entries are skipped by the conditional call.
            while (this._subscriptions.Count > 0)
            {
                this._subscriptions.Pop()?.Dispose();
            }

            // The logger is not among the subscriptions, so it is still usable after everything
            // else is released.
            PluginContext.Logger.Information("Плагин NewPay остановлен");
        }
    }
}
