using Microsoft.Win32;

namespace Plugin.App.Registry
{
    /// <summary>
    /// Предостовляет интерфейс для работы с реестром
    /// </summary>
    public class Registry : IRegistry
    {
        #region [+] CONST ...

        /// <summary>
        /// Путь к ветке корневого раздела реестра для версионности плагина 
        /// </summary>
        private const string RegistryVersionControlPath = @"SOFTWARE\FpsPluginVersionControl";

        #endregion //[-] CONST ...

        #region [+] CONSTRUCTORS ...

        /// <summary>
        /// Initializes a new instance of the <see cref="Registry"/> class.
        /// </summary>
        public Registry()
        {
        }

        #endregion //[-] CONSTRUCTORS ...

        #region [+] PUBLIC ...

        /// <summary>
        /// Чтение значения строчног типа из реестра
        /// </summary>
        /// <param name="key">
        /// Название поля (ключ)
        /// </param>
        /// <param name="value">
        /// Значение по умолчанию
        /// </param>
        /// <returns>
        /// Считываемое значение
        /// </returns>
        public string ReadRegistryValue(string key, string value)
        {
            // A stored value that is not a string comes back as null, so the default should be a
            // string as well.
            return this.ReadRegistryValue(key, (object)value) as string;
        }

        /// <summary>
        /// Чтение значения из реестра
        /// </summary>
        /// <param name="key">
        /// Название поля (ключ)
        /// </param>
        /// <param name="value">
        /// Значение по умолчанию
        /// </param>
        /// <returns>
        /// Считываемое значение
        /// </returns>
        public object ReadRegistryValue(string key, object value)
        {
            object registryValue = null;

            // Both reads and writes use HKEY_LOCAL_MACHINE. Lack of access throws, and nothing
            // here catches it.
            using (RegistryKey localMachineRegistry = Microsoft.Win32.Registry.LocalMachine)
            {
                // CreateSubKey opens or creates the key, so even a read creates the
                // SOFTWARE\FpsPluginVersionControl key.
                using (RegistryKey versionControlRegistryKey =
                    localMachineRegistry.CreateSubKey(RegistryVersionControlPath))
                {
                    // The default is returned when the value name does not exist.
                    registryValue = versionControlRegistryKey.GetValue(key, value);

                    versionControlRegistryKey.Flush();
                }

                localMachineRegistry.Flush();
            }

            return registryValue;
        }

        /// <summary>
        /// Запись значения строчного типа в реестр
        /// </summary>
        /// <param name="key">
        /// Название поля (ключ)
        /// </param>
        /// <param name="value">
        /// Записываемое значение
        /// </param>
        public void WriteRegistryValue(string key, string value)
        {
            // The value is stored as a REG_SZ string.
            this.WriteRegistryValue(key, value, RegistryValueKind.String);
        }

        /// <summary>
        /// Запись значения в реестр
        /// </summary>
        /// <param name="key">
        /// Название поля (ключ)
        /// </param>
        /// <param name="value">
        /// Записываемое значение
        /// </param>
        /// <param name="kind">
        /// Тип записываемого значения в реестр
        /// </param>
        public void WriteRegistryValue(string key, object value, RegistryValueKind kind)
        {
            using (RegistryKey localMachineRegistry = Microsoft.Win32.Registry.LocalMachine)
            {
                using (RegistryKey versionControlRegistryKey =
                    localMachineRegistry.CreateSubKey(RegistryVersionControlPath))
                {
                    // The kind must match the value's type, otherwise SetValue throws an
                    // ArgumentException.
                    versionControlRegistryKey.SetValue(key, value, kind);
                    versionControlRegistryKey.Flush();
                }

                localMachineRegistry.Flush();
            }
        }

        #endregion //[-] PUBLIC ...
    }
}
