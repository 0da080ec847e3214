using System;
using System.Threading;

namespace BravoRa.BatchJobs
{
    /// <summary>
    /// A job of several steps, run on a worker thread by ProgressDialogJobHandler.
    /// </summary>
    interface IBatchJob
    {
        int StepsCount { get; }

        /// <summary>
        /// Runs the steps in order, reporting each step's index and item before it, and stops
        /// between steps once the token is cancelled.
        /// </summary>
        void Run(Action<int, string> progress, CancellationToken token);
    }
}
