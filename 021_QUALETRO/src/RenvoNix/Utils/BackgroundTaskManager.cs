using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RenvoNix.Utils
{
    /// <summary>
    /// Manages background tasks (executs them according to their period)
    /// </summary>
    public class BackgroundTaskManager : IBackgroundTaskManager, IDisposable
    {
        /// <summary>
        /// Creates a background task manager
        /// </summary>
        public BackgroundTaskManager()
        {
            thread = new Thread(ThreadFunc)
            {
                Name = "BackgroundTaskManager/Scheduler",
                IsBackground = true
            };
            thread.Start();
        }

        /// <summary>
        /// Class destructor
        /// </summary>
        ~BackgroundTaskManager()
        {
            // Passing false leaves the background thread running, since it does not keep the
            // process alive.
            Dispose(false);
        }

        /// <summary>
        /// Default disposal
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Creates and adds a new task that runs via task scheduler
        /// </summary>
        /// <param name="callback">Task callback</param>
        /// <param name="period">Execuion period</param>
        /// <param name="state">Task state</param>
        /// <returns>Created subtask</returns>
        public SubTask Add(SubTask.AsyncCallback callback, TimeSpan period, object state = null)
        {
            lock (synObject)
            {
                // Monitor locks are reentrant, so the nested lock in the other overload does not
                // block.
                return Add(callback, period, TimeSpan.Zero, state);
            }
        }

        /// <summary>
        /// Creates and adds a new task that runs via task scheduler
        /// </summary>
        /// <param name="callback">Task callback</param>
        /// <param name="period">Execuion period</param>
        /// <param name="firstExecutionTimeSpan">Time to first execution</param>
        /// <param name="state">Task state</param>
        /// <returns>Created subtask</returns>
        public SubTask Add(SubTask.AsyncCallback callback, TimeSpan period, TimeSpan firstExecutionTimeSpan, object state = null)
        {
            lock (synObject)
            {
                // Linking to the thread's source means Dispose cancels every task's token at once;
                // after Dispose, reading Token throws ObjectDisposedException.
                SubTask subTask = new SubTask(state, callback, period, DateTime.UtcNow + firstExecutionTimeSpan, CancellationTokenSource.CreateLinkedTokenSource(threadTokenSource.Token));
                subTasks.Add(subTask);
                return subTask;
            }
        }

        /// <summary>
        /// Removes a task from task queue
        /// </summary>
        /// <param name="callback">Task callback</param>
        public void Remove(SubTask.AsyncCallback callback)
        {
            lock (synObject)
            {
                // Delegate equality matches the same method and target, so every task registered
                // with that callback is removed.
                subTasks.RemoveAll((SubTask p) =>
                {
                    return p.Callback == callback;
                });
            }
        }

        /// <summary>
        /// Task thread function
        /// </summary>
        private void ThreadFunc()
        {
            CancellationToken token = threadTokenSource.Token;
            while (!token.IsCancellationRequested)
            {
                Thread.Sleep(200);
                Run(token);
            }
        }

        /// <summary>
        /// Runs task scheduling procedure
        /// </summary>
        /// <param name="token">Stop token</param>
        private void Run(CancellationToken token)
        {
            List<SubTask> tasks;
            lock (synObject)
            {
                // Callbacks run on a copy taken under the lock, so Add and Remove never wait on a
                // running callback, but a task removed during this pass may still execute once.
                tasks = subTasks.Select(p => p).ToList();
            }
            foreach (var t in tasks)
            {
                if(token.IsCancellationRequested)
                {
                    return;
                }
                DateTime utcNow = DateTime.UtcNow;
                // Strictly later, so a zero initial delay runs on the first pass, about 200 ms
                // after Add.
                if (utcNow > t.NextExecution)
                {
                    t.Execute(utcNow);
                }
            }
        }

        /// <summary>
        /// Default dispose method
        /// </summary>
        /// <param name="disposing">Set to "true" when disposing from disposing call</param>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    threadTokenSource.Cancel();
                    // Join waits out the current sleep (up to 200 ms) and any callback in
                    // progress, so Dispose must not be called from a callback on this thread,
                    // where it would wait on itself.
                    thread.Join();
                    threadTokenSource.Dispose();
                }
                disposedValue = true;
            }
        }
        
        private readonly object synObject = new object();

        private readonly List<SubTask> subTasks = new List<SubTask>();
        private readonly Thread thread;
        private readonly CancellationTokenSource threadTokenSource = new CancellationTokenSource();

        private bool disposedValue;
    }
}
