using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TalviRen
{
    /// <summary>
    /// Allows threads to check whether a change has been signalled since they last checked,
    /// without requiring any state variables.
    /// 
    /// Threads can query ChangeMonitor.HasChanged to check if Update has been called since the last 
    /// time it was queried by that same thread.  A thread that has never queried sees a change.
    /// 
    /// It's useful in some cases where threads need to know if a certain object like a camera has changed,
    /// and they don't care about how many times it's changed as long as its in the changed state when they check.
    /// </summary>
    public class ChangeMonitor
    {
        /// <summary>
        /// Guards the list, which Update swaps out while HasChanged reads it.
        /// </summary>
        private readonly object _locker = new object();
        private List<int> _threadsThatHaveQueried;

        public ChangeMonitor()
        {
            // Starting with an empty list means every thread sees a change on its first query.
            Update();
        }

        /// <summary>
        /// Returns true if anyone has called Update since the last time this thread queried this instance, and false otherwise.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                lock (_locker)
                {
                    // Tracks threads by managed thread id, so a new thread that reuses an id can
                    // miss a change.
                    var currentThreadId = Thread.CurrentThread.ManagedThreadId;
                    if (_threadsThatHaveQueried.Contains(currentThreadId))
                    {
                        return false;
                    }
                    // Querying consumes the change for this thread, so a second read returns false
                    // until the next Update.
                    _threadsThatHaveQueried.Add(currentThreadId);
                    return true;
                }
            }
        }

        /// <summary>
        /// Indicate that another change has happened.  
        /// The next time any thread queries HasChanged, it will receive true. 
        /// Subsequent queries will receive false.
        /// </summary>
        public void Update()
        {
            lock (_locker)
            {
                // A fresh list rather than Clear, so each Update resets every thread at once.
                _threadsThatHaveQueried = new List<int>();
            }
        }
    }

}
