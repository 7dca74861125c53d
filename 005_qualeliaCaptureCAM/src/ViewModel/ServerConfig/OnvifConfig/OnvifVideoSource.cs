/*
 * Wraps an ONVIF video source configuration, copying its name, source token and bounds rectangle
 * at construction. Instances order by source token (ordinal), then by x, y, width and height, so
 * two wrappers compare equal when token and rectangle match even if their names differ. The second
 * CompareTo wraps a raw configuration first, so both forms share one ordering.
 */
using qualelia.OnvifLib.OnvifWSDL.Media;
using System;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.OnvifConfig
{
    public class OnvifVideoSource : IComparable<OnvifVideoSource>, IComparable<VideoSourceConfiguration>
    {
        #region fields

        /// <summary>
        /// Bounds copied from the configuration; they feed both the Bounds text and the ordering.
        /// </summary>
        private int x;
        private int y;
        private int width;
        private int height;
        #endregion

        #region properties
        public string Name { get; private set; }
        public string SourceToken { get; private set; }

        /// <summary>
        /// Example: a 1920 by 1080 source at the origin shows "x=0, y=0; 1920x1080".
        /// </summary>
        public string Bounds
        {
            get
            {
                return String.Format("x={0}, y={1}; {2}x{3}", x, y, width, height);
            }
        }
        public VideoSourceConfiguration SourceConfig { get; private set; }
        #endregion

        #region constructors
        public OnvifVideoSource(VideoSourceConfiguration source)
        {
            SourceConfig = source;
            if (source != null)
            {
                Name = source.Name;
                SourceToken = source.SourceToken;

                x = source.Bounds.x;
                y = source.Bounds.y;
                width = source.Bounds.width;
                height = source.Bounds.height;
            }
        }
        #endregion

        /// <summary>
        /// A null other sorts after this instance.
        /// </summary>
        public int CompareTo(OnvifVideoSource other)
        {
            if (other == null)
            {
                return -1;
            }

            int nameComparisonResult = String.Compare(SourceToken, other.SourceToken, StringComparison.Ordinal);
            if (nameComparisonResult != 0)
            {
                return nameComparisonResult;
            }

            int xComparisonResult = x.CompareTo(other.x);
            if (xComparisonResult != 0)
            {
                return xComparisonResult;
            }

            int yComparisonResult = y.CompareTo(other.y);
            if (yComparisonResult != 0)
            {
                return yComparisonResult;
            }

            int widthComparisonResult = width.CompareTo(other.width);
            if (widthComparisonResult != 0)
            {
                return widthComparisonResult;
            }

            int heightComparisonResult = height.CompareTo(other.height);
            if (heightComparisonResult != 0)
            {
                return heightComparisonResult;
            }

            return 0;
        }

        /// <summary>
        /// Builds a temporary wrapper so the raw configuration is compared by the same rules.
        /// </summary>
        public int CompareTo(VideoSourceConfiguration other)
        {
            if (other == null)
            {
                return -1;
            }

            OnvifVideoSource otherSrc = new OnvifVideoSource(other);

            return CompareTo(otherSrc);
        }
    }
}
