using System;

namespace qualelia.Utility.Components
{
    /// <summary>
    /// Event arguments for a cancel event.  
    /// </summary>
    public class qualeliaCancelEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets a state that indicates whether the event was cancelled.  
        /// Set this property as appropriate by the event handler.
        /// </summary>
        protected bool m_Cancel;
        /// <summary>
        /// Starts false, so the event goes ahead unless a handler sets it. All handlers share one
        /// instance, so a later handler can reset an earlier true.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return this.m_Cancel;
            }
            set
            {
                this.m_Cancel = value;
            }
        }

        #endregion

        /// <summary>
        /// Constructor for event.
        /// </summary>
        public qualeliaCancelEventArgs()
        {
        }
    }
}
