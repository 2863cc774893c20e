using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Plugin.App.Models;

namespace Plugin.App.Helpers
{
    /// <summary>
    /// Загрузка конфигов
    /// </summary>
    internal static class ConfigManager
    {
        /// <summary>
        /// Configuration file for plugin
        /// </summary>
        public const string ConfigFileName = "config.json";

        /// <summary>
        /// Имя файла для хранения ключа кассы в формате базу64
        /// </summary>
        private const string PosKeyFileName = "pos_fps.key";

        /// <summary>
        /// Загрузка файла конфигурации для плагина
        /// </summary>
        /// <returns>
        /// Данные в конфигурации плагина
        /// </returns>
        public static IPluginConfig PluginConfigLoad()
        {
            // Входной путь
            var filePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                ConfigFileName
            );

            // A missing config.json is an error and is never replaced with defaults. The file is
            // looked for next to the executing assembly.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"File {filePath} not exists");
            }

            // The same config.json also feeds FpsConfigLoad, and each model binds only its own
            // JSON property names.
            return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(filePath));
        }

        /// <summary>
        /// DEPRECATED. Для совместимости с старыми плагинами
        /// Чтение ключа кассы
        /// </summary>
        /// <returns>
        /// Ключ кассы
        /// </returns>
        private static string PosKeyLoad()
        {
            // Any read failure is logged and yields null, so FpsConfigLoad falls back to
            // fps_pos_key.
            try
            {
                var filePath = Path.Combine(
                    PluginContext.Integration.GetConfigsDirectoryPath(),
                    PosKeyFileName
                );

                // A missing file gives null. An existing file is returned untrimmed, and even an
                // empty one overrides fps_pos_key.
                return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, "При попытке прочитать файл с ключем кассы произошел сбой: {ExMessage}", ex.Message);

                return null;
            }
        }

        /// <summary>
        /// DEPRECATED. Для совместимости старыми плагинами
        /// Сохранения ключа кассы
        /// </summary>
        /// <param name="key">
        /// Ключ кассы
        /// </param>
        /// <returns>
        /// Успешно/нет
        /// </returns>
        public static bool PosKeySave(string key)
        {
            try
            {
                var filePath = Path.Combine(
                    PluginContext.Integration.GetConfigsDirectoryPath(),
                    PosKeyFileName
                );

                // With append false, the file is created or fully overwritten.
                using (var file = new StreamWriter(filePath, false))
                {
                    file.Write(key);
                }

                return true;
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex, "При сохранении ключа кассы произошел сбой {ExMessage}", ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Загрузка файла конфигурации FPS
        /// </summary>
        /// <returns>
        /// Данные конфигурации для FPS
        /// </returns>
        public static IFpsConfig FpsConfigLoad()
        {
            // Входной путь
            var filePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                ConfigFileName
            );

            // The key file, when it can be read, takes precedence over fps_pos_key in config.json.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"File {filePath} not exists");
            }

            // Получаем конфигурацию файла
            var fpsConfig = JsonConvert.DeserializeObject<FpsConfig>(File.ReadAllText(filePath));

            // Получаем ключ кассы для обратной-совместимости со старыми плагинами
            fpsConfig.PosKey = PosKeyLoad() ?? fpsConfig.PosKey;

            return fpsConfig;
        }
    }
}
