// Stand-in for the engine's game timer (Quasar.Global.Timer): a clock advanced by fixed steps.
using System;

namespace Quasar.Global
{
    /// <summary>
    /// A game clock. Each <see cref="Clock"/> call advances it by a fixed number of seconds
    /// (not by real elapsed time) unless it is paused. Times are in milliseconds unless named Seconds.
    /// </summary>
    public class Timer
    {
        /// <summary>The timer clocked once per frame by the game loop.</summary>
        public static Timer DefaultTimer { get; } = new Timer();

        private double totalSeconds;
        private long totalTime;
        private int lastInterval;
        private float lastIntervalSeconds;
        private bool paused;

        /// <summary>Total clocked time in milliseconds.</summary>
        public long TotalTime { get { return totalTime; } }

        /// <summary>Total clocked time in milliseconds (same as <see cref="TotalTime"/>).</summary>
        public long CurrentTotalTime { get { return totalTime; } }

        /// <summary>Total clocked time in seconds.</summary>
        public float TotalTimeSeconds { get { return (float)totalSeconds; } }

        /// <summary>Milliseconds added by the last <see cref="Clock"/> call (0 while paused).</summary>
        public int LastInterval { get { return lastInterval; } }

        /// <summary>Seconds added by the last <see cref="Clock"/> call (0 while paused).</summary>
        public float LastIntervalSeconds { get { return lastIntervalSeconds; } }

        /// <summary>Whether the timer is paused.</summary>
        public bool IsPaused { get { return paused; } }

        /// <summary>
        /// Advances the timer by a fixed step of <paramref name="seconds"/>; a paused timer stays still.
        /// </summary>
        public void Clock(float seconds)
        {
            if (paused || seconds <= 0)
            {
                lastInterval = 0;
                lastIntervalSeconds = 0;
                return;
            }

            long before = totalTime;
            totalSeconds += seconds;
            // Whole milliseconds; the tiny epsilon keeps e.g. 0.035f steps at exactly 35 ms each.
            totalTime = (long)Math.Floor(totalSeconds * 1000.0 + 1e-6);
            lastInterval = (int)(totalTime - before);
            lastIntervalSeconds = seconds;
        }

        /// <summary>Milliseconds elapsed since the given <see cref="TotalTime"/> value.</summary>
        public long TimeSince(long time)
        {
            return totalTime - time;
        }

        /// <summary>Stops the timer from advancing.</summary>
        public void Pause()
        {
            paused = true;
            lastInterval = 0;
            lastIntervalSeconds = 0;
        }

        /// <summary>Lets the timer advance again.</summary>
        public void Resume()
        {
            paused = false;
        }

        /// <summary>Sets the time back to zero and stops the timer (call <see cref="Resume"/> to run it).</summary>
        public void Reset()
        {
            totalSeconds = 0;
            totalTime = 0;
            lastInterval = 0;
            lastIntervalSeconds = 0;
            paused = true;
        }
    }
}
