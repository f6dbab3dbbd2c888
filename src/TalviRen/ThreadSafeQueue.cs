using System;
using System.Collections.Generic;
using System.Threading;

namespace TalviRen
{
    /// <summary>A thread safe queue that can be used in as a producer-consumer share channel
    /// for multi-threaded application. There may be multiple producers and consumers in usage of this queue.
    /// This implementation was obtained at
    /// <see cref="http://www.c-sharpcorner.com/UploadFile/aminnathani/ImplementingThreadSafeQueueInCS11292005005646AM/ImplementingThreadSafeQueueInCS.aspx"/>
    /// with small changes.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ThreadSafeQueue<T>
    {
        /// <summary>
        /// Simple local queue
        /// </summary>
        private Queue<T> queue;

        /// <summary>
        /// Lock object to control and synchronize the consumer-producer activity
        /// </summary>
        private Object _locker;
        public ThreadSafeQueue()
        {
            queue = new Queue<T>();
            _locker = new Object();
            // Starts unsignalled because the queue is empty; the event is kept set whenever items
            // may be waiting.
            queueHasItems = new ManualResetEvent(false);
        }
        private ManualResetEvent queueHasItems;
        /// <summary>
        /// To produce a message, call enqueue.
        /// </summary>
        /// <param name="message"></param>
        public void Enqueue(T message)
        {
            // lock the queue while updating
            lock (_locker)
            {
                // enqueue if needed
                queue.Enqueue(message);
                // Set inside the lock so a consumer's Reset cannot interleave between this enqueue
                // and the signal.
                queueHasItems.Set();
            }
        }
        /// <summary>
        /// Get the next item, wait for timeoutMsec milliseconds to have something. Returns null on timeout.
        /// </summary>
        /// <returns></returns>
        public T Dequeue(int timeoutMsec)
        {
            // The wait happens outside the lock, so several consumers can wake for one item; the
            // count check below handles the loser.
            bool hasItems = queueHasItems.WaitOne(timeoutMsec);
            if (!hasItems)
            {
                // Return null (for reference types)
                return default(T);
            }

            // lock the queue while updating
            lock (_locker)
            {
                // another consumer may have taken the last item
                if (queue.Count == 0) {
                    queueHasItems.Reset();
                    return default(T);
                }

                // find if a new message is waiting if needed
                var message = queue.Dequeue();
                
                // The event is cleared only under the lock and only when the queue is empty, so it
                // never stays reset while items remain.
                if (queue.Count == 0) {
                    queueHasItems.Reset();
                }

                return message; // inside a lock block :)
            }
        }
    }
}
