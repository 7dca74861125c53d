/*
 * Builds a cached list of export file-name patterns, each a composite format string whose
 * placeholders are filled by wildcards for server, camera and current time. A nested wildcard
 * class keeps one lazily created instance per kind, and each instance supplies a resource display
 * text and a per-camera value. FileFormats creates six patterns and keeps those whose constructor
 * could format a description from the wildcards' display texts. GetValue on a kept pattern then
 * formats the file name for a given camera, or returns an empty string when formatting fails.
 */
using static qualelia.View.velveNor.CamViewExtensions;

namespace qualelia.View.velveNor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ExportFileFormat
    {
        /// <summary>
        /// The kind passed to the constructor picks both the display text and the value source.
        /// </summary>
        private class ExportFileFormatWildcard
        {
            private static ExportFileFormatWildcard _server;
            private static ExportFileFormatWildcard _camera;
            private static ExportFileFormatWildcard _timestamp;
            private enum ExportFileFormatWildcardType { Server, Camera, Timestamp }
            private ExportFileFormatWildcardType wildcardType;
            /// <summary>
            /// Each instance is created on first access and then reused, so all patterns share the
            /// same three wildcard objects.
            /// </summary>
            public static ExportFileFormatWildcard Server => _server ?? (_server = new ExportFileFormatWildcard(ExportFileFormatWildcardType.Server));
            public static ExportFileFormatWildcard Camera => _camera ?? (_camera = new ExportFileFormatWildcard(ExportFileFormatWildcardType.Camera));
            public static ExportFileFormatWildcard Timestamp => _timestamp ?? (_timestamp = new ExportFileFormatWildcard(ExportFileFormatWildcardType.Timestamp));

            private ExportFileFormatWildcard(ExportFileFormatWildcardType type)
            {
                wildcardType = type;
                switch (wildcardType)
                {
                    case ExportFileFormatWildcardType.Server:
                        DisplayText = Properties.Resources.ExportFilenameWildCard_Server;
                        break;
                    case ExportFileFormatWildcardType.Camera:
                        DisplayText = Properties.Resources.ExportFilenameWildCard_Camera;
                        break;
                    case ExportFileFormatWildcardType.Timestamp:
                        DisplayText = Properties.Resources.ExportFilenameWildCard_Timestamp;
                        break;
                    default:
                        DisplayText = string.Empty;
                        break;
                }
            }

            public string DisplayText { get; private set; }

            /// <summary>
            /// A null camera yields an empty server or camera part. Timestamp ignores the camera
            /// and formats the local time with a resource format string, so each call can return a
            /// different value.
            /// </summary>
            public string GetValue(CamControl cam)
            {
                switch (wildcardType)
                {
                    case ExportFileFormatWildcardType.Server: return cam == null ? string.Empty : cam.Server;
                    case ExportFileFormatWildcardType.Camera: return cam == null ? string.Empty : cam.CameraName;
                    case ExportFileFormatWildcardType.Timestamp: return DateTime.Now.ToString(Properties.Resources.ExportTimeStampFormat);
                }
                return string.Empty;
            }
        }

        private static List<ExportFileFormat> _formats;
        public static List<ExportFileFormat> FileFormats
        {
            get
            {
                if (_formats != null)
                    return _formats;
                var list = new List<ExportFileFormat>(6);
                list.Add(new ExportFileFormat("{0}_{1}_{2}", ExportFileFormatWildcard.Server, ExportFileFormatWildcard.Camera, ExportFileFormatWildcard.Timestamp));
                list.Add(new ExportFileFormat("{0}_{1}_{2}", ExportFileFormatWildcard.Camera, ExportFileFormatWildcard.Server, ExportFileFormatWildcard.Timestamp));
                list.Add(new ExportFileFormat("{0}_{1}", ExportFileFormatWildcard.Camera, ExportFileFormatWildcard.Timestamp));
                list.Add(new ExportFileFormat("{0}_{1}_{2}", ExportFileFormatWildcard.Timestamp, ExportFileFormatWildcard.Server, ExportFileFormatWildcard.Camera));
                list.Add(new ExportFileFormat("{0}_{1}_{2}", ExportFileFormatWildcard.Timestamp, ExportFileFormatWildcard.Camera, ExportFileFormatWildcard.Server));
                list.Add(new ExportFileFormat("{0}_{1}", ExportFileFormatWildcard.Timestamp, ExportFileFormatWildcard.Camera));
                // The filtered list is stored and returned on later calls, so a pattern that
                // failed once stays excluded for the life of the process.
                return _formats = list.Where(format => format.IsSuccessFullLoaded).ToList();
            }
        }

        /// <summary>
        /// The description is built from display texts rather than real values, so a failure here
        /// shows the pattern itself is unusable. For example, "{0}_{1}_{2}" with only two wildcards
        /// throws FormatException and leaves IsSuccessFullLoaded false.
        /// </summary>
        private ExportFileFormat(string format, params ExportFileFormatWildcard[] pars)
        {
            FileFormat = format;
            wildcards = pars;
            try
            {
                // With null pars this yields null, and string.Format then throws
                // ArgumentNullException, which the catch handles.
                var parsText = pars?.Select(par => par.DisplayText).ToArray();
                FileFormatDescription = string.Format(format, parsText);
                IsSuccessFullLoaded = true;
            }
            catch (Exception ex)
            {
                ex.HandleException("Error in ExportFileFormat for format <<{0}>>, amount of pars = {1}", format ?? string.Empty, pars?.Length ?? 0);
            }
        }

        private ExportFileFormatWildcard[] wildcards;
        public string FileFormat { get; private set; }
        public string FileFormatDescription { get; private set; }

        /// <summary>
        /// Determines wether the loading of this filetype was successfull. Has to be checked externally
        /// </summary>
        public bool IsSuccessFullLoaded { get; private set; }

        /// <summary>
        /// Returns the actual file string from the format
        /// </summary>
        public string GetValue(CamControl cam)
        {
            // An empty pattern returns early, before any wildcard value is computed.
            if (string.IsNullOrEmpty(FileFormat))
                return string.Empty;
            string[] pars = null;
            try
            {
                if (wildcards != null)
                {
                    // The wildcards are evaluated in placeholder order. A pattern of "{0}_{1}"
                    // with Camera and Timestamp for a camera named Door gives "Door_" followed by
                    // the formatted current time.
                    pars = wildcards.Select(wildcard => wildcard.GetValue(cam)).ToArray();
                }
                return string.Format(FileFormat, pars);
            }
            catch (Exception ex)
            {
                // Any formatting error is reported with the pattern and the number of values, and
                // the caller gets an empty name instead of an exception.
                ex.HandleException("FileFormat = <<{0}>>, amount of pars = {1}", FileFormat, pars?.Length ?? 0);
                return string.Empty;
            }
        }
    }
}
