/*
 * Carries a background operation's result object together with the error and cancelled flag stored
 * by qualeliaAsyncCompletedEventArgs.
 */
using System;

namespace qualelia.Utility.Components
{
    public class qualeliaRunWorkerCompletedEventArgs : qualeliaAsyncCompletedEventArgs
    {
        #region Constructors

        public qualeliaRunWorkerCompletedEventArgs(object result, Exception error, bool cancel)
            : base(error, cancel)
        {
            Result = result;
        }

        #endregion Constructors
        #region Members

        public readonly object Result;

        #endregion Members
    }
}
