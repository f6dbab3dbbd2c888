/*
 * Tracks a deadline as a duration in seconds plus a stopwatch started at construction; each query
 * compares elapsed time with that duration, so no timer or thread is involved. Factory methods
 * build instances from seconds or milliseconds, and SmallestMillisecondsRemaining reduces several
 * countdowns to one integer wait.
 */
using System;
using System.Diagnostics;

namespace TalviRen
{
    /// <summary>
    /// Measures the time remaining until a deadline that starts counting on construction.
    /// </summary>
    public class Countdown
    {
        private Stopwatch _stopwatch;
        private double _seconds;

        public Countdown(double seconds)
        {
            _seconds = seconds;
            _stopwatch = Stopwatch.StartNew();
        }

        public static Countdown AlreadyExpired
        {
            // A duration of -1 s makes Expired true from the first query, since elapsed time is
            // never below zero.
            get { return Seconds(-1); }
        }

        public static Countdown Seconds(double seconds)
        {
            return new Countdown(seconds);
        }

        public static Countdown Milliseconds(double milliseconds)
        {
            return new Countdown(milliseconds / 1000.0);
        }

        /// <summary>
        /// Returns the smallest number of milliseconds remaining among the given countdowns, rounded up.
        /// </summary>
        public static int SmallestMillisecondsRemaining(Countdown countdown1, params Countdown[] countdowns)
        {
            // The first countdown is the starting candidate, so at least one is required; the rest
            // are optional.
            var smallest = countdown1.MillisecondsRemaining;
            foreach (var countdown in countdowns)
            {
                if (countdown.MillisecondsRemaining < smallest)
                {
                    smallest = countdown.MillisecondsRemaining;
                }
            }

            // MillisecondsRemaining is clamped at zero, so an expired countdown yields exactly 0
            // rather than 1.
            if (smallest == 0)
            {
                return 0;
            }
            // Adding 1 before truncation rounds up: 12.3 ms gives 13, and a whole 12.0 ms also
            // gives 13, so a wait of this length does not end early.
            return (int)(smallest + 1);
        }

        public bool Expired
        {
            get { return _stopwatch.Elapsed.TotalSeconds >= _seconds; }
        }

        public TimeSpan TimeRemaining
        {
            // Unlike SecondsRemaining this is not clamped and goes negative once the deadline
            // passes.
            get { return TimeSpan.FromSeconds(_seconds) - _stopwatch.Elapsed; }
        }

        public double SecondsRemaining
        {
            get { return Math.Max(0, _seconds - _stopwatch.Elapsed.TotalSeconds); }
        }

        public double MillisecondsRemaining
        {
            get { return 1000 * SecondsRemaining; }
        }

        public double SecondsPastDeadline
        {
            // Negative before the deadline, positive after it; a 5 s countdown that is 7 s old
            // gives 2.
            get { return _stopwatch.Elapsed.TotalSeconds - _seconds; }
        }

        public double MillisecondsPastDeadline
        {
            get { return 1000 * SecondsPastDeadline; }
        }

        public TimeSpan Elapsed
        {
            get { return _stopwatch.Elapsed; }
        }

        public void Restart()
        {
            // Keeps the same duration, so the deadline moves to now plus the original seconds.
            _stopwatch.Reset();
            _stopwatch.Start();
        }
    }
}
