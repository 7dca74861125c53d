using System;

namespace qualelia.Capture.GigE
{
    public partial class Job
    {
        /// <summary>
        /// Creates the job object that ends the grabber processes with their manager (on Windows;
        /// elsewhere there is no such object and the processes are ended by Close/Kill only).
        /// BreakAway tells whether this process itself runs in a job.
        /// </summary>
        public unsafe Job()
        {
            m_handle = GlobalFunctions.CreateKillOnCloseJobObject(out m_bIsProcessInJob);
        }
    }
}
