using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorviRen.Helpers
{
    /// <summary>
    /// An awaitable event that carries the text of a Bluetooth notification from the value-updated
    /// handler to the call waiting for the reply (logger and factory read-backs). Set hands a text
    /// over, WaitAsync returns it and Reset takes it away again, so the next wait gets the next
    /// text. Texts set before the previous one was taken are kept in order, so a burst of
    /// notifications (a logger download) loses none.
    /// </summary>
    public class AsyncManualResetEvent
    {
        #region Private Fields
        private readonly object oLock = new object();
        private readonly Queue<string> queueValues = new Queue<string>();
        private TaskCompletionSource<string> tcsValue = NewTaskCompletionSource();
        #endregion

        #region Public Methods
        /// <summary>
        /// Waits for a text to be set and returns it; it stays set until Reset. Throws
        /// TaskCanceledException when none arrives within iTimeoutmS milliseconds.
        /// </summary>
        public async Task<string> WaitAsync(int iTimeoutmS)
        {
            Task<string> taskValue;
            lock (oLock)
            {
                taskValue = tcsValue.Task;
            }

            using (CancellationTokenSource ctsDelay = new CancellationTokenSource())
            {
                Task taskFirst = await Task.WhenAny(taskValue, Task.Delay(iTimeoutmS, ctsDelay.Token));
                if (taskFirst != taskValue)
                {
                    throw new TaskCanceledException();
                }
                ctsDelay.Cancel();
            }
            return await taskValue;
        }

        /// <summary>
        /// Sets the event with a text. A waiting call gets it at once.
        /// </summary>
        public void Set(string sValue)
        {
            lock (oLock)
            {
                queueValues.Enqueue(sValue);
                tcsValue.TrySetResult(queueValues.Peek());
            }
        }

        /// <summary>
        /// Takes the text that was returned away; the event stays set only if another text is
        /// already waiting.
        /// </summary>
        public void Reset()
        {
            lock (oLock)
            {
                if (queueValues.Count > 0)
                {
                    queueValues.Dequeue();
                }
                tcsValue = NewTaskCompletionSource();
                if (queueValues.Count > 0)
                {
                    tcsValue.TrySetResult(queueValues.Peek());
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Continuations run asynchronously, so Set never runs the waiter inside the Bluetooth
        /// handler or the lock.
        /// </summary>
        private static TaskCompletionSource<string> NewTaskCompletionSource()
        {
            return new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
        #endregion
    }
}
