/*
 * Gives each test a fresh host with its own temporary configs folder and a newly started plug-in,
 * and disposes the plug-in after the test. Parallel runs are disabled for the whole assembly
 * because the tests read and change the static PluginContext, which every test shares.
 */
using System;
using System.IO;
using Plugin.App;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>Plays iikoFront: starts the plug-in on the stand-in host, with a POS key in its configs folder.</summary>
    public abstract class PluginTestBase : IDisposable
    {
        protected const string PosKey = "cG9zLWtleQ==";

        protected PluginTestBase()
        {
            // A new GUID-named folder per test keeps key files from leaking between tests.
            var configs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(configs);
            File.WriteAllText(Path.Combine(configs, "pos_fps.key"), PosKey);

            this.Host = new FrontHost(configs);
            this.Plugin = new NewPayPlugin();
        }

        protected FrontHost Host { get; }

        protected NewPayPlugin Plugin { get; }

        protected Order AddOrder(decimal resultSum, Order order = null)
        {
            // Callers may pass a subclass such as DeliveryOrder; otherwise a plain Order is
            // created.
            order ??= new Order();
            // Numbers follow the count of orders already added, so the first order gets number 1.
            order.Number = this.Host.Operations.Orders.Count + 1;
            order.ResultSum = resultSum;
            this.Host.Operations.Orders.Add(order);
            return order;
        }

        /// <summary>
        /// Disposing the plug-in ends its handling of host notifications; the temporary folder is
        /// left on disk.
        /// </summary>
        public void Dispose() => this.Plugin.Dispose();
    }
}
