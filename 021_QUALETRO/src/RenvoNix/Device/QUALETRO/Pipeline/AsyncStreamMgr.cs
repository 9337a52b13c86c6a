using System;
using System.Threading.Tasks;
using log4net;
using Funq;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public class AsyncStreamMgr : IStreamExec
    {
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Container container;
        private IPipelineController pipelineCtrl;

        public AsyncStreamMgr(Container container)
        {
            this.container = container;
        }

        /// <summary>
        /// The controller is resolved once, on the first schedule. The second null check under the
        /// lock stops concurrent callers from resolving it twice.
        /// </summary>
        public void ScheduleExecution(TimeSpan delayInterval, Action<XStream> action, XStream stream)
        {
            if (this.pipelineCtrl == null)
            {
                lock (this)
                {
                    if (this.pipelineCtrl == null)
                    {
                        this.pipelineCtrl = this.container.Resolve<IPipelineController>();
                    }
                }
            }
            ExecuteTaskAsync(delayInterval, action, stream);
        }

        /// <summary>
        /// Runs after the stream's previous task, with an optional delay. Cancellation is only
        /// logged, and other failures request a restart.
        /// </summary>
        public async void ExecuteTaskAsync(TimeSpan delayInterval, Action<XStream> action, XStream stream)
        {
            string streamDesc = string.Format("{0}@{1}", stream.CurrContent.FriendlyName, stream.CurrContent.Uri);
            // Blocks the caller so that actions on one stream do not overlap. Any exception from
            // the earlier task is ignored here. An action that schedules the next one on its stream
            // (a switcher's start) does not wait for itself.
            if (stream.ExecTask != null && !stream.ExecTask.IsCompleted && !stream.ExecTask.IsFaulted && !stream.ExecTask.IsCanceled && stream.ExecTask.Id != Task.CurrentId)
            {
                try
                {
                    stream.ExecTask.Wait(); 
                }
                catch (Exception)
                {
                }
            }

            try
            {
                if (delayInterval.TotalMilliseconds > 0 && !stream.Cts.IsCancellationRequested)
                {
                    // The delay is stored as ExecTask so that a later call also waits it out.
                    // Cancelling the token ends it with TaskCanceledException.
                    stream.ExecTask = Task.Delay(delayInterval, stream.Cts.Token);
                    await stream.ExecTask;
                }

                if (!stream.Cts.IsCancellationRequested)
                {
                    // The token only stops the action from starting. Once the action is running,
                    // the token does not interrupt it.
                    stream.ExecTask = Task.Run(() =>
                    {
                        action.Invoke(stream);
                    }
                    , stream.Cts.Token);
                    await stream.ExecTask;
                }
            }
            catch(OperationCanceledException operationCancEx)
            {
                Log.Error("OperationCanceledException for: " + action.Method.Name + " on stream " + streamDesc + ", Exception message:" + operationCancEx.Message);
                // do not rethrow, it's usually a valid situation which is automatically handled here
            }
            catch(AggregateException aggrEx) when (aggrEx.InnerException is System.Threading.Tasks.TaskCanceledException)
            {
                if(aggrEx.InnerException is System.Threading.Tasks.TaskCanceledException)
                {
                    Log.Error("TaskCancelledException for: " + action.Method.Name + " on stream " + streamDesc + ", Exception message " + aggrEx.Message);
                    return;
                }

                throw;
            }
            catch(Exception ex) when (ex != null)
            {
                Log.Error("Failed to execute action=" + action.Method.Name + " on stream " + streamDesc + ", JalriTiaException message: " + ex.Message);
                //if the Task.Run(async()=>{...}) part is cancelled, we still do not want to try restart the stream
                //property handling for this part is to catch and log the exception only.

                if(stream.Cts.IsCancellationRequested)
                {
                    return;
                }

                // Reached only for uncancelled failures. The stream is asked to restart after 5
                // seconds.
                TimeSpan autoRestartTime = TimeSpan.FromSeconds(5);
                Log.Error("Retry in " + string.Format("{0}", autoRestartTime));
                stream.ScheduleExecution(autoRestartTime, XStream.ExecuteRestart, stream);
            }
        }
    }
}
