using System;

using OfficeToolPlus.Libraries.Windows;
using OfficeToolPlus.Services.Interfaces;

namespace OfficeToolPlus.Services
{
    public class TaskScheduleService : ITaskScheduleService
    {
        public void DestroyAllTask()
        {
            CustomScheduler.Instance.DestroyAllTask();
        }

        public void ScheduleTask(double interval, Action task)
        {
            CustomScheduler.Instance.ScheduleTask(interval, task);
        }
    }
}
