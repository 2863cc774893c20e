using System.Collections.Concurrent;

namespace Plugin.App.Helpers
{
    /// <summary>
    /// Потокобезопасная очередь
    /// </summary>
    /// <typeparam name="T">
    /// Тип элемента очереди
    /// </typeparam>
    public class CacheQueue<T>
        where T : class
    {
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();

        /// <summary>
        /// Добавление элемента в очередь
        /// </summary>
        /// <param name="item">
        /// Элемент
        /// </param>
        public void Enqueue(T item)
        {
            this._queue.Enqueue(item);
        }

        /// <summary>
        /// Извлечение элемента из очереди
        /// </summary>
        /// <returns>
        /// Элемент или null, если очередь пуста
        /// </returns>
        public T Dequeue()
        {
            return this._queue.TryDequeue(out var item) ? item : null;
        }
    }
}
