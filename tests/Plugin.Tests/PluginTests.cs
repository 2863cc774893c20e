/*
 * Checks plug-in start-up and shutdown, where the settings come from, how logger levels map onto
 * host log lines, and that the registry wrapper reads back what it writes. Settings come from
 * config.json beside the plug-in assembly. The POS key comes from the pos_fps.key file when that
 * file exists, and from fps_pos_key in the JSON once the file is gone.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.App;
using Xunit;

namespace Plugin.Tests
{
    public class PluginTests : PluginTestBase
    {
        [Fact]
        public void StartRegistersAndDisposeUnsubscribes()
        {
            // Registration fails with a license error on this host, and the error is logged rather
            // than thrown, so start-up still completes.
            Assert.Contains(this.Host.Log.Lines, line =>
                line.StartsWith("ERROR \"NewPayPaymentProcessor\" wasn't registered.") && line.Contains("LicenseRestrictionException"));

            // After Dispose, navigation no longer reaches the plug-in's handler, so no navigation
            // line appears in the log.
            this.Plugin.Dispose();
            this.Host.Notifications.NavigateToPaymentScreen(this.AddOrder(100m));

            Assert.DoesNotContain(this.Host.Log.Lines, line => line.Contains("navigating to payment screen"));
        }

        [Fact]
        public void SettingsComeFromConfigJsonAndPosKeyFile()
        {
            var config = PluginContext.FpsConfig;

            Assert.Equal("http://127.0.0.1:8080", config.Server);
            Assert.True(config.ManualPayment);
            Assert.Equal(600, config.PayLifetimeInSecond);
            Assert.True(config.UseVoiceTemplate);
            Assert.Equal(PosKey, config.PosKey);

            // config.json is shared by all tests, so the finally block restores its text even when
            // an assertion fails.
            var file = Path.Combine(Path.GetDirectoryName(typeof(NewPayPlugin).Assembly.Location), "config.json");
            var json = File.ReadAllText(file);
            // With the key file removed, the plug-in has to fall back to the JSON value.
            File.Delete(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "pos_fps.key"));
            try
            {
                File.WriteAllText(file, json.Replace("\"fps_pos_key\": null", "\"fps_pos_key\": \"config-key\""));
                // A second plug-in instance reads the settings into the shared context again, and
                // the using block disposes it.
                using (new NewPayPlugin())
                {
                    Assert.Equal("config-key", PluginContext.FpsConfig.PosKey);
                }
            }
            finally
            {
                File.WriteAllText(file, json);
            }
        }

        [Fact]
        public void LoggerWritesToHostLogAtMatchingLevel()
        {
            PluginContext.Logger.Warning("warning {Number}", 1);
            PluginContext.Logger.Information("information");
            PluginContext.Logger.Error(new InvalidOperationException("boom"), "error");
            PluginContext.Logger.Fatal(new InvalidOperationException("fatal"), "fatal");

            // Only the last four lines matter. The template fills {Number} with 1, and each
            // exception is appended after its message.
            var lines = this.Host.Log.Lines.Skip(this.Host.Log.Lines.Count - 4).ToList();
            Assert.Equal("WARN warning 1", lines[0]);
            Assert.Equal("INFO information", lines[1]);
            Assert.StartsWith("ERROR error System.InvalidOperationException: boom", lines[2]);
            Assert.StartsWith("ERROR fatal System.InvalidOperationException: fatal", lines[3]);
        }

        [Fact]
        public void RegistryReadsBackWhatItWrote()
        {
            App.Registry.IRegistry registry = new App.Registry.Registry();
            // A random key name means the value is absent before the first read, so the default
            // comes back.
            var key = Guid.NewGuid().ToString("N");

            Assert.Equal("default", registry.ReadRegistryValue(key, "default"));

            registry.WriteRegistryValue(key, "1.2.3");

            Assert.Equal("1.2.3", registry.ReadRegistryValue(key, "default"));
        }
    }
}
