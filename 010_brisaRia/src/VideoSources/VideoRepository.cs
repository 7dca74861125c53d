/*
 * Keeps the cameras available for streaming, keyed by lower-cased name so lookups ignore case.
 * UpdateCameras brings the set in line with a new list, RemoveCamera drops one camera, and
 * GetCameraByName returns one camera or null. All three touch the dictionary only under
 * _lockUpdate, which is static and so shared by every repository instance.
 */
using qualelia.Logging;
using brisaRia.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace brisaRia.VideoSources
{
    public class VideoRepository : IVideoRepository
    {
        static object _lockUpdate = new object();
        Dictionary<string, IRtspReadyCamera> _cameras;

        public VideoRepository()
        {
            _cameras = new Dictionary<string, IRtspReadyCamera>();
        }

        /// <summary>
        /// Removes cameras whose names are missing from the new list and adds names not yet
        /// present. A name that is already stored keeps its existing camera object. Returns the
        /// removed lower-cased names: with old {Cam1, Cam2} and new {cam2, Cam3} it returns [cam1]
        /// and keeps the old cam2 object.
        /// </summary>
        public List<string> UpdateCameras(IRtspReadyCamera[] cameras)
        {
            var removedCameras = new List<string>();
            var currentCameras = new List<string>();

            foreach(var cam in cameras)
            {
                currentCameras.Add(cam.GetCameraName().ToLower());
            }

            lock (_lockUpdate)
            {
                // Values are copied to an array first, because removing entries while enumerating
                // the live Values collection would throw.
                var oldCams = new IRtspReadyCamera[_cameras.Count];
                _cameras.Values.CopyTo(oldCams, 0);
                foreach (var cam in oldCams)
                {
                    var name = cam.GetCameraName().ToLower();
                    if (currentCameras.Contains(name) == false)
                    {
                        _cameras.Remove(name);
                        removedCameras.Add(name);
                    }
                }

                // When the input repeats a name, the first camera is kept, because ContainsKey
                // then blocks the later ones.
                foreach (var cam in cameras)
                {
                    var name = cam.GetCameraName().ToLower();
                    if (_cameras.ContainsKey(name) == false)
                    {
                        _cameras[name] = cam;
                    }
                }
            }

            StringBuilder sb = new StringBuilder("RTSP camera repository updated:");
            sb.AppendLine();
            sb.Append("Removed: ");
            foreach (var name in removedCameras)
                sb.Append(name).Append(", ");

            // The trailing ", " is trimmed only when at least one name was appended. The current
            // list shows the input names, including duplicates.
            if (removedCameras.Count > 0)
                sb.Remove(sb.Length - 2, 2);

            sb.AppendLine();
            sb.Append("Current collection: ");
            foreach (var name in currentCameras)
                sb.Append(name).Append(", ");

            if (currentCameras.Count > 0)
                sb.Remove(sb.Length - 2, 2);

            sb.AppendLine();

            RtspLogger.Log(Level.Debug, sb.ToString());

            return removedCameras;
        }

        public void RemoveCamera(string name)
        {
            var removed = false;
            lock (_lockUpdate)
            {
                // The name is lower-cased to match the stored keys. The log line shows it as given
                // and is written only when an entry was removed.
                removed = _cameras.Remove(name.ToLower());
            }

            if (removed)
                RtspLogger.Log(Level.Debug, "RTSP camera repository removed: {0}", name);
        }

        public IRtspReadyCamera GetCameraByName(string name)
        {
            lock (_lockUpdate)
            {
                // Returns null for an unknown name; a null name throws at ToLower.
                if (_cameras.TryGetValue(name.ToLower(), out var cam))
                    return cam;
                else
                    return null;
            }
        }
    }
}
