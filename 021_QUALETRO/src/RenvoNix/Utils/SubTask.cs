/*
 * Holds one periodic job for a background scheduler: its callback, period, next due time, state
 * object and cancellation source. Execute starts the callback only when the previous run has
 * finished. Otherwise it flags the job as stuck and warns once per stuck stretch. The due time is
 * set when a run starts and set again when it ends, so the period is counted from the end of each
 * run.
 */
using System;
using System.Threading;
using log4net;
using System.Reflection;
using System.Threading.Tasks;

namespace RenvoNix.Utils
{
    public class SubTask
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate Task AsyncCallback(SubTask task, CancellationToken token);

        public SubTask(object state, AsyncCallback callback, TimeSpan executionPeriod, DateTime nextExecution, CancellationTokenSource cancellationTokenSource)
        {
            State = state;
            Callback = callback;
            ExecutionPeriod = executionPeriod;
            NextExecution = nextExecution;
            CancellationTokenSource = cancellationTokenSource;
        }

        public TimeSpan ExecutionPeriod { get; private set; } = TimeSpan.MinValue;

        public DateTime NextExecution { get; private set; } = DateTime.MinValue;

        public object State { get; private set; }

        public AsyncCallback Callback { get; private set; }

        public Task Task { get; private set; }

        public bool Stuck { get; private set; }

        public CancellationTokenSource CancellationTokenSource { get; private set; }

        /// <summary>
        /// Yields the full name of the callback method's reflected type, so it identifies the class
        /// rather than the method.
        /// </summary>
        public string MethodName => Callback.Method.ReflectedType.FullName;

        public void UpdateState(object state)
        {
            lock (this)
            {
                State = state;
            }
        }

        public void UpdateExecutionPeriod(TimeSpan period)
        {
            lock (this)
            {
                ExecutionPeriod = period;
            }
        }

        public void ForceNextExecution()
        {
            lock (this)
            {
                NextExecution = DateTime.UtcNow;
            }
        }

        public void Execute(DateTime utcNow)
        {
            // A null Task means the job has never run. Faulted and cancelled tasks also count as
            // completed, so a failed run does not block the next one.
            if (Task?.IsCompleted ?? true)
            {
                Stuck = false;
                NextExecution = utcNow + ExecutionPeriod;
                Task = Execute2();
            }
            else
            {
                if (!Stuck)
                {
                    Stuck = true;

                    // Measures how late the request is. With a period of 10 s and a run started at
                    // t=0 still going at t=25, NextExecution is 10 and the warning reports 15000
                    // ms.
                    var delay = utcNow - NextExecution;
                    Log.Warn($"Task ({this}) execution request is stuck, late by {delay.TotalMilliseconds} ms");
                }
            }
        }

        public override string ToString()
        {
            return $"MethodName={MethodName}, ExecutionPeriod={ExecutionPeriod.TotalSeconds}s";
        }

        private async Task Execute2()
        {
            try
            {
                await Callback(this, CancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                Log.Error($"Task ({this}) execution failed, with exception {e}");
                // Rethrowing after logging leaves this run's Task faulted.
                throw;
            }
            finally
            {
                lock (this)
                {
                    NextExecution = DateTime.UtcNow + ExecutionPeriod;
                }
            }
        }
    }
}
