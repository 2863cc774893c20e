using Newtonsoft.Json;

namespace Plugin.App.Extensions
{
    /// <summary>
    /// Расширения для работы с JSON
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// Получение объекта из JSON
        /// </summary>
        /// <typeparam name="T">
        /// Тип объекта
        /// </typeparam>
        /// <param name="json">
        /// Строка JSON
        /// </param>
        /// <returns>
        /// Объект
        /// </returns>
        public static T GetObjectFromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Сериализация объекта в JSON
        /// </summary>
        /// <param name="value">
        /// Объект
        /// </param>
        /// <param name="formatting">
        /// Форматирование
        /// </param>
        /// <returns>
        /// Строка JSON
        /// </returns>
        public static string ToJson(this object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }
    }
}
