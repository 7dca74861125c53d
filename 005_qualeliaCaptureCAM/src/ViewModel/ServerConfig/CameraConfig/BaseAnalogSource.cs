/*
 * Shared base for analog camera sources, adding connector, video standard and bit-rate control
 * properties that raise change notifications. Setting the standard also sets a default frame rate,
 * and the compression mode is derived by parsing the stored bit-rate control string. GetEnumValues
 * lists the names of the two nested enums for selection lists.
 */
using System.ComponentModel;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig
{
    [System.Reflection.Obfuscation]
    public abstract class BaseAnalogSource : BaseCameraSource
    {
        private int _connector;
        private string _standard;
        private string _bitRateControl;

        public const string ConnectorPropName = "Connector";
        public const string StandardPropName = "Standard";
        public const string BitRateControlPropName = "BitRateControl";
        public const string CompressionModePropName = "CompressionMode";

        public enum VideoStandards { PAL, NTSC, EndOfEnum };

        public enum CompressionModes { CPQ, VBR, CBR, EndOfEnum }

        /// <summary>
        /// Relies on each enum's members running 0,1,… with EndOfEnum as the last sentinel, e.g.
        /// VideoStandards gives ["PAL","NTSC"]. Other types give null.
        /// </summary>
        public static string[] GetEnumValues<T>()
            where T : struct, System.IConvertible
        {
            if (typeof(T) == typeof(VideoStandards))
            {
                int t = (int)VideoStandards.EndOfEnum;
                string[] vs = new string[t];
                for (int ii = 0; ii < t; ii++)
                    vs[ii] = ((VideoStandards)ii).ToString();
                return vs;
            }
            else if (typeof(T) == typeof(CompressionModes))
            {
                int t = (int)CompressionModes.EndOfEnum;
                string[] vs = new string[t];
                for (int ii = 0; ii < t; ii++)
                    vs[ii] = ((CompressionModes)ii).ToString();
                return vs;
            }

            return null;
        }

        /// <summary>
        /// A null or unparseable string gives EndOfEnum. Enum.TryParse also accepts numeric
        /// strings, so "1" gives VBR.
        /// </summary>
        private CompressionModes GetMode(string source)
        {
            CompressionModes testMode = CompressionModes.EndOfEnum;
            if (!System.Enum.TryParse<CompressionModes>(source, out testMode))
                return CompressionModes.EndOfEnum;
            return testMode;
        }

        public int Connector
        {
            get { return _connector; }
            set
            {
                if (_connector != value)
                {
                    _connector = value;
                    RaisePropertyChanged(ConnectorPropName);
                }
            }
        }

        public string Standard
        {
            get { return _standard; }
            set
            {
                if (_standard != value)
                {
                    _standard = value;
                    // Only "PAL" and "NTSC" change FrameRate (to 25 and 30); other values leave it
                    // as it is.
                    RaisePropertyChanged(StandardPropName);
                    // set also default frame rate
                    if (_standard == "PAL")
                        FrameRate = 25;
                    else if (_standard == "NTSC")
                        FrameRate = 30;
                }
            }
        }

        public string BitRateControl
        {
            get { return _bitRateControl; }
            set
            {
                if (_bitRateControl != value)
                {
                    _bitRateControl = value;
                    RaisePropertyChanged(BitRateControlPropName);
                    // CompressionMode is computed from this string, so it is notified as well.
                    RaisePropertyChanged(CompressionModePropName);
                }
            }
        }

        [TypeConverter(typeof(qualelia.CaptureCAM.Controls.Converters.CompressionModeToCaptionConverter))]
        public CompressionModes CompressionMode
        {
            get { return GetMode(_bitRateControl); }
        }

        protected BaseAnalogSource(CameraSourceConfig camSourceConfig, System.Type tpDesired)
            : base(camSourceConfig, tpDesired)
        {
        }
    }
}
