/*
 * Adapts a CCCamera to the channel interfaces the CamView plugin reads. Id, name, camera id and
 * server are read from the wrapped camera on each call and fall back to empty strings when it is
 * null. The remaining members return fixed values or null. RefCount belongs to
 * CamViewChannelManager, which creates entries at zero and raises or lowers the count.
 */
using System;
using qualelia.Client.Data;

namespace qualelia.CaptureCAM.ViewModel.LiveView.Channel
{
    class VideoChannelInfo : IChannelInfo2, ICameraChannel, IChannel
    {
        private CCCamera camInfo;
        private string ChannelId { get { return camInfo == null ? String.Empty : camInfo.ChannelId; } }
        /// <summary>
        /// Counts outstanding AddReferences calls; the manager drops the entry from its cache when
        /// the count returns to zero.
        /// </summary>
        public int RefCount { get; set; }

        public VideoChannelInfo(CCCamera cameraInfo)
        {
            camInfo = cameraInfo;
            RefCount = 0;
        }

        #region IChannelInfo implementation

        public IChannel Channel
        {
            get { return this; }
        }

        public IChannelData CloneData()
        {
            return null;
        }

        public IChannelData Data
        {
            get { return null; }
        }

        public string Id
        {
            get { return ChannelId; }
        }

        /// <summary>
        /// A plain stored flag; nothing in this class reads or sets it.
        /// </summary>
        public bool Valid { get; set; }

        public int ProviderId
        {
            get { return 0; }
        }

        #endregion

        #region ICameraChannel implementation

        public string Comment1
        {
            get { return String.Empty; }
        }

        public string Comment2
        {
            get { return String.Empty; }
        }

        public int DataType
        {
            get { return 4; } // means mpeg
        }

        public bool Digital
        {
            get { return false; }
        }

        public string IdString
        {
            get { return ChannelId; }
        }

        public int ImageIndex
        {
            get { return 11; /* means camera*/ }
        }

        public string Name
        {
            get { return camInfo == null ? String.Empty : camInfo.Name; }
        }

        public int Timebase
        {
            get { return 1000000; } // arbitrary value. Not used for cameras.
        }

        public string Unit
        {
            get { return String.Empty; }
        }

        #endregion

        #region IProcessCamera implementation
        public string Camera
        {
            get { return camInfo == null ? String.Empty : camInfo.Id; }
        }

        public string VideoServer
        {
            get { return camInfo == null ? String.Empty : camInfo.ServerName; }
        }
        #endregion
    }
}
