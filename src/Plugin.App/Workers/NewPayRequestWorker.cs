/*
 * Background worker that retries queued NewPay refund and cancel requests, taking one item from
 * the shared cache queue each time Elapsed runs. A request leaves the queue only when the server
 * answers with no error; otherwise, or when the call throws, it is put back in the queue to be
 * tried later.
 */
using System;
using Plugin.App.Enums;
using Serilog;
using Awesome.Iiko.Worker;
using FpsRestClients.Models;

namespace Plugin.App.Workers
{
    /// <summary>
    /// Воркер отвечающий за отправку запросов на возврат и отмену
    /// </summary>
    public class NewPayRequestWorker : BaseWorker
    {
        public NewPayRequestWorker(TimeSpan interval, bool isRun = true)
            : base("NewPayRequestWorker", interval, isRun, null)
        {
        }

        public override void Elapsed()
        {
            // A null item means the queue is empty and the tick does nothing.
            var item = PluginContext.NewPayRequestCacheQueue.Dequeue();

            if (item == null)
            {
                return;
            }

            try
            {
                switch (item.Type)
                {
                    case NewPayRequestType.Return:
                        {
                            var response = PluginContext.PaymentRestClient.Return(item.SaleToken);

                            switch (response.CodeError)
                            {
                                case FpsResponseCodeError.NoError:
                                    // Success is the only path that drops the item; every other
                                    // code breaks out to the re-enqueue below.
                                    return;
                                default:
                                    {
                                        break;
                                    }
                            }

                            break;
                        }

                    case NewPayRequestType.Cancel:
                        {
                            // Cancel takes no sale token, unlike Return.
                            var response = PluginContext.PaymentRestClient.Cancel();

                            switch (response.CodeError)
                            {
                                case FpsResponseCodeError.NoError:
                                    return;
                                default:
                                    {
                                        break;
                                    }
                            }

                            break;
                        }
                }
            }
            catch (Exception)
            {
                // Re-enqueued before rethrowing so a request whose call threw is kept for a later
                // retry.
                PluginContext.NewPayRequestCacheQueue.Enqueue(item);
                throw;
            }

            // Also reached by request types other than Return and Cancel, which are re-enqueued
            // unchanged.
            PluginContext.NewPayRequestCacheQueue.Enqueue(item);
        }
    }
}
