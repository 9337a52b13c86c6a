using System;

namespace RenvoNix.Utils
{
    /// <summary>
    /// Start, stop and supervise background tasks
    /// </summary>
    public interface IBackgroundTaskManager : IDisposable
    {

        /// <summary>
        /// Start a repeated task
        /// </summary>
        SubTask Add(SubTask.AsyncCallback callback, TimeSpan period, object state = null);

        /// <summary>
        /// firstExecutionTimeSpan delays the first run. Later runs follow period.
        /// </summary>
        SubTask Add(SubTask.AsyncCallback callback, TimeSpan period, TimeSpan firstExecutionTimeSpan, object state = null);

        /// <summary>
        /// Stop a repeated task
        /// </summary>
        void Remove(SubTask.AsyncCallback callback);
    }
}
