using Microsoft.Win32;

namespace Plugin.App.Registry
{
    /// <summary>
    /// Интерфейс для работы с реестром
    /// </summary>
    public interface IRegistry
    {
        /// <summary>
        /// Чтение значения строчного типа из реестра
        /// </summary>
        string ReadRegistryValue(string key, string value);

        /// <summary>
        /// Чтение значения из реестра
        /// </summary>
        object ReadRegistryValue(string key, object value);

        /// <summary>
        /// Запись значения строчного типа в реестр
        /// </summary>
        void WriteRegistryValue(string key, string value);

        /// <summary>
        /// Запись значения в реестр
        /// </summary>
        void WriteRegistryValue(string key, object value, RegistryValueKind kind);
    }
}
