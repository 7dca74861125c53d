using System;

namespace qualelia.Utility.Components
{
    public class qualeliaProgressChangedEventArgs : EventArgs
    {
        #region Members

        /// <summary>
        /// Gets the asynchronous task progress percentage. 
        /// </summary>
        public readonly int ProgressPercentage;
        // Summary:
        //     Gets a user-provided value that represents an asynchronous task in progress.
        //
        // Returns:
        //     An object that represents an asynchronous task in progress.
        public readonly object Tag;

        #endregion Members

        #region Constructors

        /// <summary>
        /// The percentage is stored as given with no range check, so values outside 0 to 100 pass
        /// through. The tag may be null.
        /// </summary>
        public qualeliaProgressChangedEventArgs(int percentage, object tag)
        {
            this.ProgressPercentage = percentage;
            this.Tag = tag;
        }

        #endregion Constructors
    }
}
