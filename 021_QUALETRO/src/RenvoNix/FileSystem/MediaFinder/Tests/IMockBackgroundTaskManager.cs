/*
 * Test view of scheduled SubTasks, with a call that runs them immediately.
 */
using RenvoNix.Utils;
using System.Collections.Generic;
namespace RenvoNix.FileSystem.MediaFinder.Tests
{
    public interface IMockBackgroundTaskManager
    {
        IEnumerable<SubTask> Tasks { get; }
        void RunTasksNow();
    }
}
