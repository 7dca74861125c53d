using System;

namespace qualelia.Utility.Components
{
    /// <summary>
    /// Event arguments for when an async action completes
    /// </summary>
    public class qualeliaAsyncCompletedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Both values are stored unchecked, so an error and the cancel flag can be set together. A
        /// null error means none occurred.
        /// </summary>
        public qualeliaAsyncCompletedEventArgs(Exception error, bool cancel)
        {
            Error = error;
            Cancelled = cancel;
        }

        #endregion Constructors
        #region Members

        /// <summary>
        /// If an error occurred, gets the error object.
        /// </summary>
        public readonly Exception Error;
        /// <summary>
        /// If the operation was cancel, gets True.
        /// </summary>
        public readonly bool Cancelled;

        #endregion Members
    }
}
