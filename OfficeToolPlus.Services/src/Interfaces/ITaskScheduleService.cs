/*
 * Schedules an action at an interval and removes every scheduled task.
 */
using System;

namespace OfficeToolPlus.Services.Interfaces
{
    public interface ITaskScheduleService
    {
        void ScheduleTask(double interval, Action task);

        void DestroyAllTask();
    }
}
