/*
 * Hands out task data in round-robin order, where each task decides through its own counters
 * whether it may run on a given visit. GetNextTask scans the list from just after the last task it
 * returned, asks each task in turn to schedule itself and returns the first that accepts; a task
 * can be limited by a minimum time between runs, a number of visits between runs, or a total run
 * count. Task counters change on every visit, so the order of calls matters.
 */
using System.Collections.Generic;
using System.Timers;

namespace TalviRen
{
    public class RoundRobinScheduler<T>
    {
        List<RoundRobinTask<T>> _taskList;

        /// <summary>
        /// May equal the list count; the modulo in GetNextTask wraps it to 0.
        /// </summary>
        private int nextTaskIndex = 0;
        
        public RoundRobinScheduler()
        {
            _taskList = new List<RoundRobinTask<T>>();
        }

        public void Clear()
        {
            _taskList.Clear();
        }

        public void AddTask(RoundRobinTask<T> t)
        {
            _taskList.Add(t);
        }

        /// <summary>
        /// Adds a task that will be handed out by GetNextTask only once.
        /// </summary>
        public void AddSingleShotTask(T taskData)
        {
            var task = new RoundRobinTask<T>(taskData);
            // After its one run the count is 0, so ShouldBeRemoved makes TryToSchedule refuse it;
            // the entry itself stays in the list.
            task.RemainingTimesScheduledBeforeRemoval = 1;
            _taskList.Add(task);
        }

        /// <summary>
        /// Adds a task that will occur at most once every intervalMsec milliseconds.
        /// </summary>
        public void AddTimedTask(T taskData, int intervalMsec)
        {
            var task = new RoundRobinTask<T>(taskData);
            // The skip interval keeps the constructor default of 1, so only the timer gates this
            // task, and the first visit runs it because the countdown starts expired.
            task.UsesTimeInterval = true;
            task.IntervalMsec = intervalMsec;
            _taskList.Add(task);
        }

        /// <summary>
        /// Adds a task that will occur once in every skipCount GetNextTask calls, possibly more often if it's the only task.
        /// </summary>
        public void AddTask(T taskData, int skipCount)
        {
            var task = new RoundRobinTask<T>(taskData);
            task.UsesSkipInterval = true;
            // With skipCount 3: after a run the counter is 3, the next visits take it to 2 and 1
            // and refuse, and the third reaches 0 and runs. Visits are counted, not calls: a scan
            // that stops at an earlier task does not visit this one.
            task.SkipInterval = skipCount;
            _taskList.Add(task);
        }

        public T GetNextTask()
        {
            // Visits each task at most once, starting at nextTaskIndex and wrapping; an empty list
            // returns default(T).
            for (var i = 0; i < _taskList.Count; i++)
            {
                var testIndex = (nextTaskIndex + i) % _taskList.Count;
                var testTask = _taskList[testIndex];
                // TryToSchedule changes the task's counters even when it refuses, so every visit
                // counts.
                if (testTask.TryToSchedule())
                {
                    nextTaskIndex = testIndex + 1;
                    return testTask.Task;
                }
            }
            return default(T);
        }
    }

    public class RoundRobinTask<T>
    {
        public RoundRobinTask(T taskTag)
        {
            this.Task = taskTag;
            UsesTimeInterval = false;
            IntervalMsec = 0;

            // A plain task runs on every visit: its skip counter starts at 0, drops to -1 on the
            // first visit, and is reset to 1 after each run so the next visit brings it to 0.
            UsesSkipInterval = true;
            SkipInterval = 1;

            // -1 means no limit, since TryToSchedule decrements only positive counts.
            RemainingTimesScheduledBeforeRemoval = -1;
            // Starts expired so a timed task is eligible on its first visit.
            TimeUntilNextScheduled = Countdown.AlreadyExpired;
        }
        
        public T Task { get; set; }


        public bool UsesTimeInterval { get; set; }
        public int IntervalMsec { get; set; }
        public Countdown TimeUntilNextScheduled { get; set; }


        public bool UsesSkipInterval { get; set; }
        public int SkipInterval { get; set; }
        public int RemainingSkipsUntilNextScheduled { get; set; }

        public int RemainingTimesScheduledBeforeRemoval { get; set; }


        public bool IsEligible
        {
            get
            {
                // Both gates must pass: the time interval, when used, must have elapsed, and the
                // skip counter must be at or below zero.
                if (UsesTimeInterval && !TimeUntilNextScheduled.Expired)
                {
                    return false;
                }
                else if (UsesSkipInterval && RemainingSkipsUntilNextScheduled > 0)
                {
                    return false;
                }
                return true;
            }
        }


        public bool ShouldBeRemoved
        {
            get
            {
                return RemainingTimesScheduledBeforeRemoval == 0;
            }
        }

        public bool TryToSchedule()
        {
            if (this.ShouldBeRemoved)
            {
                return false;
            }
            // Decremented before the eligibility check, so a refused visit still counts toward the
            // skip interval.
            RemainingSkipsUntilNextScheduled--;
            if (!IsEligible)
            {
                return false;
            }
            
            // This one will fire now, decrement number of times it'll run.
            if (RemainingTimesScheduledBeforeRemoval > 0)
            {
                RemainingTimesScheduledBeforeRemoval--;
            }

            // Reset any timers/skip counts
            if (UsesSkipInterval)
            {
                RemainingSkipsUntilNextScheduled = SkipInterval;
            }
            if (UsesTimeInterval)
            {
                // A fresh countdown measures the interval from this run.
                TimeUntilNextScheduled = Countdown.Milliseconds(IntervalMsec);
            }
            return true;
        }
    }
}
