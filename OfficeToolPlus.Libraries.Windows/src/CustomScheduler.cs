/*
 * Runs actions repeatedly on thread-pool timers, keeping every timer in one shared list so all of
 * them can be stopped together.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace OfficeToolPlus.Libraries.Windows
{
    public class CustomScheduler
    {
        public static CustomScheduler Instance => _instance ?? (_instance = new CustomScheduler());

        private static CustomScheduler _instance;
        private readonly List<Timer> _timers = new List<Timer>();

        public void ScheduleTask(double interval, Action task)
        {
            // The first call comes after interval milliseconds, then repeats every interval: 500
            // fires at 0.5 s, 1 s, 1.5 s.
            var timer = new Timer(x => { task.Invoke(); },
                null,
                TimeSpan.FromMilliseconds(interval),
                TimeSpan.FromMilliseconds(interval));
            _timers.Add(timer);
        }

        public void DestroyAllTask()
        {
            foreach (var timer in _timers)
            {
                timer.Dispose();
            }

            _timers.Clear();
        }
    }
}
