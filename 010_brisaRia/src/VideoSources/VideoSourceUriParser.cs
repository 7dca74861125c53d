/*
 * Turns an RTSP request URI into a media source and playback parameters. The first path segment
 * names the camera, which must exist in the video repository. A second segment equal to replay, in
 * any case, selects replay mode. Query keys begin and end are read as yyyyMMddHHmmss and speed as
 * an invariant-culture number, and values that do not parse keep their defaults.
 */
using System;
using System.Web;
using System.Globalization;
using qualelia.Logging;
using brisaRia.Interfaces;

namespace brisaRia.VideoSources
{
    public class VideoSourceUriParser : IVideoSourceUriParser
    {
        private readonly IVideoRepository _videoRepository;
        private readonly IMediaSourceHash _hashAlgorithm;
        
        public VideoSourceUriParser(IVideoRepository videoRepository, IMediaSourceHash hashAlgorithm)
        {
            _videoRepository = videoRepository;
            _hashAlgorithm = hashAlgorithm;
        }

        public IMediaSource CreateMediaSourceFor(Uri requestedUri, IPlaybackParams playbackParams)
        {
            var pathSegments = requestedUri?.LocalPath?.TrimStart('/').Split('/');
            // A null URI or path makes pathSegments null, so the method returns null.
            if (pathSegments?[0] == null)
                return null;

            var cameraName = pathSegments?[0];
            if (string.IsNullOrEmpty(cameraName))
                return null;

            // A name unknown to the repository is logged at debug level and yields no source.
            if (_videoRepository.GetCameraByName(cameraName) == null)
            {
                RtspLogger.Log(Level.Debug, "RTSP URI parser: camera name <<{0}>> not found in the camera collection", cameraName);
                    
                return null;
            }

            return new garreNixCamera(requestedUri, _videoRepository.GetCameraByName(cameraName), _hashAlgorithm, playbackParams);
        }
        
        /// <summary>
        /// Returns null when the path has fewer than two segments, such as /cam. /cam/live gives
        /// live defaults, and /cam/replay gives Replay mode.
        /// </summary>
        public IPlaybackParams TryExtractPlaybackParams(Uri requestedUri)
        {
            var playbackParams = new PlaybackParams();

            var pathSegments = requestedUri?.LocalPath?.TrimStart('/').Split('/');
            if (pathSegments == null 
                || pathSegments.Length < 2)
                    return null;

            // Any second segment other than replay leaves the mode Live.
            if (pathSegments[1].ToLower() == "replay")
                playbackParams.Mode = Enums.PlaybackMode.Replay;
            
            // for an url without query parameters
            if (string.IsNullOrWhiteSpace(requestedUri?.Query))
                return playbackParams;

            try
            {
                // An exception while parsing the query returns null instead of partly filled
                // parameters.
                var queryString = HttpUtility.ParseQueryString(requestedUri.Query);

                // 'begin' parsing in 'yyyyMMddHHmmss' format
                if (DateTime.TryParseExact(queryString["begin"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var  dtBegin))
                    playbackParams.BeginTime = dtBegin;

                // 'end' parsing in 'yyyyMMddHHmmss' format
                if (DateTime.TryParseExact(queryString["end"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var  dtEnd))
                    playbackParams.EndTime = dtEnd;

                // 'speed' param parsing
                if (double.TryParse(queryString["speed"], NumberStyles.Any, CultureInfo.InvariantCulture, out var  speed))
                    playbackParams.Speed = speed;
            }
            catch (Exception ex)
            {
                RtspLogger.Log(Level.Exception, "VideoSourceUriParser.TryExtractPlaybackParams():" + ex.Message);
                return null;
            }

            return playbackParams;
        }
    }
}
