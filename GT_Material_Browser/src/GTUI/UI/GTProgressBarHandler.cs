using System.ComponentModel;
using System;

namespace GTUI.UI
{
    /// <summary>
    /// Defines the <see cref="GTProgressBarHandler" />.
    /// </summary>
    internal class GTProgressBarHandler : IDisposable
    {
        /// <summary>
        /// Defines the Instance.
        /// </summary>
        private static readonly GTProgressBarHandler Instance = new GTProgressBarHandler();

        /// <summary>
        /// Defines the _worker.
        /// </summary>
        private readonly BackgroundWorker _worker;

        /// <summary>
        /// Initializes a new instance of the <see cref="GTProgressBarHandler"/> class.
        /// </summary>
        private GTProgressBarHandler()
        {
            // Only cancellation is enabled; WorkerReportsProgress stays false, so calling
            // ReportProgress on this worker throws unless a caller turns it on.
            _worker = new BackgroundWorker {WorkerSupportsCancellation = true};
        }

        /// <summary>
        /// The GetInstance.
        /// </summary>
        /// <returns>The <see cref="GTProgressBarHandler"/>.</returns>
        public static GTProgressBarHandler GetInstance()
        {
            // A single shared worker exists for the whole process, so a second RunWorkerAsync
            // while it is busy throws. Disposing it through any caller disposes it for everyone.
            return Instance;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Defines the GetWorker.
        /// </summary>
        /// <returns>The <see cref="BackgroundWorker"/>.</returns>
        internal BackgroundWorker GetWorker()
        {
            return _worker;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">The disposing<see cref="bool"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The worker is released only on an explicit Dispose; there is no finalizer, so the
            // false branch has nothing to free.
            if (disposing)
                _worker.Dispose();
        }
    }
}
