using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.App.Workers
{
    /// <summary>
    /// Статический класс, содержащий в себе все активные Workers
    /// </summary>
    public static class Workers
    {
        /// <summary>
        /// Метод, отвечающий за инициализацию всех инициализированных Workers 
        /// </summary>
        /// <param name="subscriptions"></param>
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable
            {
                new NewPayRequestWorker(TimeSpan.FromSeconds(10), true),
            });
        }
    }
}
