using System.ComponentModel;

namespace qualelia.Utility.Components
{
    //
    // Summary:
    //     Provides data for the qualeliaBackgroundWorker.DoWork event handler, which is the
    //     main task for a background operation.
    public class qualeliaDoWorkEventArgs : CancelEventArgs
    {
        #region Members

        /// <summary>
        /// Stays null until a handler assigns it.
        /// </summary>
        private object m_Result;

        /// <summary>
        /// Specifies the result for the asynchronous operation.
        /// </summary>
        public object Result
        {
            get
            {
                return m_Result;
            }
            set
            {
                m_Result = value;
            }
        }

        /// <summary>
        /// Gets a value that represents an argument of an asynchronous operation.
        /// </summary>
        public readonly object Argument;

        #endregion Members
        #region Constructors

        /// <summary>
        /// Argument is fixed at construction. Cancel comes from CancelEventArgs and starts false,
        /// so the work continues unless a handler sets it.
        /// </summary>
        public qualeliaDoWorkEventArgs(object argument)
        {
            Argument = argument;
        }

        #endregion Constructors
    }
}
