using System.Threading;

namespace Gardalor.Util
{
    /// <summary>
    /// What a worker thread function receives: the parameter it was started with and the token
    /// that tells it to stop.
    /// </summary>
    public class ThreadArgs
    {
        private readonly object _parameter;
        private readonly CancellationToken _cancellationToken;

        public ThreadArgs(object parameter, CancellationToken cancellationToken)
        {
            _parameter = parameter;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// The parameter the thread was started with; null when it was started without one.
        /// </summary>
        public object Parameter
        {
            get { return _parameter; }
        }

        public CancellationToken CancellationToken
        {
            get { return _cancellationToken; }
        }

        /// <summary>
        /// True until the thread is asked to stop; work loops test it on every pass.
        /// </summary>
        public bool IsNotCanceled
        {
            get { return !_cancellationToken.IsCancellationRequested; }
        }
    }
}
