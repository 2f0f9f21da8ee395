using System;

namespace SyveTia.Common
{
    /// <summary>
    /// IDisposable done once: Dispose, or the finalizer where Dispose was not called, hands on to
    /// OnDispose.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        private bool mDisposed;

        ~DisposableBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                mDisposed = true;
                OnDispose(disposing);
            }
        }

        /// <param name="disposing">True from Dispose, false from the finalizer</param>
        protected abstract void OnDispose(bool disposing);
    }
}
