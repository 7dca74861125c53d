/*
 * Describes one camera as a media source: URI, name, id, picture size, frame rate, GOP, codec,
 * clock rate, and the VPS, SPS and PPS parameter sets. The constructor reads the format from the
 * camera's reader and picks the codec from the color-format code. It then grabs one key frame,
 * live or at the replay begin time, splits it into NAL units and keeps the parameter sets found in
 * it. SSRC is requested from the hash algorithm on every read.
 */
using System;
using System.Collections.Generic;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Data;
using qualelia.Logging;
using brisaRia.Interfaces;
using brisaRia.Enums;

namespace brisaRia.VideoSources
{
    public class garreNixCamera : IVideoSource
    {
        public const int NS100_IN_SEC = 10000000;    // 100-nanoseconds in 1 second.
        public const int H264_H265_FREQUENCE_KHZ = 90;    
        
        private readonly IMediaSourceHash           _hashAlg;
        
        
        public garreNixCamera(Uri serverUri,
            IRtspReadyCamera camera, IMediaSourceHash hashAlg, IPlaybackParams playbackParams)
        {
            if (serverUri == null)
            {
                throw new ArgumentNullException("serverUri");
            }

            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }

            // The name is lowercased and escaped into the URI path. A camera named Cam 1 gives the
            // path segment cam%201.
            this.Name = camera.GetCameraName().ToLower();
            this.ID = camera.GetCameraId();

            // Uri.Port is -1 when the URI has no port, and then the port is omitted.
            string port = serverUri.Port == -1 ? "" : string.Format(":{0}", serverUri.Port);
            this.Uri = serverUri.Scheme + "://" + serverUri.Host + port + "/" + System.Uri.EscapeDataString(this.Name);

            VideoFormat pf = camera.GetCameraReader().GetFormat();
            this.Width = pf.Width;
            this.Height = pf.Height;
            // FrameDuration is in 100 ns units. 400000 gives 25 fps, and 333333 gives 30 after
            // rounding.
            this.Fps = (uint)Math.Round((double)NS100_IN_SEC / pf.FrameDuration, 0);
            this.Gop = (uint)pf.GopSize;

            _hashAlg        = hashAlg;

            // H.264 or H.265 ?
            switch (pf.ColorFormat)
            {
                // H.265 ("HEVC")
                case 1129727304u:
                this.MediaType = Enums.VideoType.H265;
                break;

                // H.264 ("H264" / "AVC1")
                default:
                    // The test is a bit mask: H.264 is chosen when every bit of either constant is
                    // set in ColorFormat. Otherwise MediaType keeps the enum default, and
                    // InitParameterSets stops at the first NAL unit.
                    if ((pf.ColorFormat & 875967048u) == 875967048u ||
                        (pf.ColorFormat & 826496577u) == 826496577u)
                        this.MediaType = Enums.VideoType.H264;
                    break;
            }
            
            // Both codecs use a 90 kHz clock.
            this.FrequencyKHz = H264_H265_FREQUENCE_KHZ;
            
            // Extract SPS/PPS parameter sets from key frame
            InitParameterSets(camera, playbackParams);

            RtspLogger.Log(Level.Debug, String.Format("Initialized camera Name = '{0}' / ID='{1}': MediaType={2}, Width={3}, Height={4}, FPS={5}, Gop={6} ", Name, ID, MediaType, Width, Height, Fps, Gop) +
                "VPS=" + (VPS?.ToBase64EncodedString()    ?? string.Empty) +
                " SPS=" + (SPS?.ToBase64EncodedString()   ?? string.Empty) +
                " PPS=" + (PPS?.ToBase64EncodedString()   ?? string.Empty));
        }

       
        #region IMediaSource implementation

        /// <summary>
        /// Computed on each read, not stored here.
        /// </summary>
        public uint SSRC => _hashAlg.GetHash(this);

        public string Uri { get; }

        public string Name { get; }

        public string ID { get; }

        public int Width { get; }

        public int Height { get; }

        public uint Fps { get; }

        public uint Gop { get; }

        public uint FrequencyKHz { get; }

        public VideoType MediaType { get; }

        public ISPS SPS { get; private set; }

        public IParameterSet PPS { get; private set; }

        public IParameterSet VPS { get; private set; }

        #endregion

        #region Privates

        /// <summary>
        /// Capture Key frame from camera or filebase.
        /// </summary>
        private CVideoFrame CaptureKeyFrame(IRtspReadyCamera camera, IPlaybackParams playbackParams)
        {
            CVideoFrame fr = null;

            if (playbackParams == null || camera == null)
                return fr;
                
            // Live mode asks the camera for its current key frame. Replay mode needs a BeginTime
            // and seeks a reader to it.
            if (playbackParams.Mode == PlaybackMode.Live)
            {
                fr = camera.GetKeyFrame();
            }
            else
            {
                if (playbackParams.BeginTime == null)
                    return fr;

                IVideoReader reader = camera.GetCameraReader();
                if (reader == null)
                    return fr;

                // The reader gets rights value 7, the value the session controller treats as all
                // replay rights.
                reader.SetRights(7);
                List<CVideoFrame> frames = reader.Goto(playbackParams.BeginTime.Value);
                if (frames != null && frames.Count > 0)
                {                    
                    bool key_finded = false;
                    // Only the first I-frame with data is kept, and all other frames are released.
                    // InitParameterSets releases the kept frame in its finally block.
                    foreach (CVideoFrame f in frames)
                    {
                        ///отбираем только I-кадры и выбираем первый из них
                        if (!key_finded && f.Type == FrameType.I && f.Data != null && f.DataSize > 0)
                        {
                            key_finded = true;
                            fr = f;
                        }
						
						else
						{
							f.Release();
						}
                    }
                }
                // The reader is closed once the key frame is chosen, and the kept frame is used
                // after that.
                reader.CloseReader();
            }

            return fr;
        }

        
        private void InitParameterSets(IRtspReadyCamera camera, IPlaybackParams playbackParams)
        {
            var videoframe = CaptureKeyFrame(camera, playbackParams);
            if (videoframe == null)
                return;
			
			try
			{
				var keyFrameNalus = Utils.GetNALUs(new ArraySegment<byte>(videoframe.Data, videoframe.DataOffset, videoframe.DataSize));

				var haveSps = false;
				var havePps = false;
				var haveVps = false;
				RtspLogger.Log(Level.Debug, String.Format("garreNixCamera.InitParameterSets(): Total NALUs count={0}", keyFrameNalus.Count));

				foreach (var nalu in keyFrameNalus)
				{
					// Removes the emulation prevention bytes from the NAL units. For more info, see 7.4.1 of ISO/IEC 14496-10.
					byte[] rbsp_bytes = Utils.RemoveEmulationPrevention(new ArraySegment<byte>(videoframe.Data, nalu.Offset, nalu.Length));

					if (MediaType == VideoType.H265)
					{
						byte type = rbsp_bytes[0];
						// First byte of the 2-byte NAL unit header for H.265 [7.3.1.2.]: type in bits 1..6, layer id bit cleared.

						if (type == 0x40) // VPS
						{
							VPS = new ParameterSet(  rbsp_bytes );
							haveVps = true;
						}

						// The profile-level id is the hex of bytes 1 to 3. For example, 0x01,
						// 0x60, 0x00 give 016000.
						if (type == 0x42) // SPS
						{
							var profileLevelId = string.Format("{0:X2}{1:X2}{2:X2}", rbsp_bytes[1], rbsp_bytes[2], rbsp_bytes[3]);
							SPS = new SeqParameterSet(  rbsp_bytes, profileLevelId );
							haveSps = true;
						}
							else if (type == 0x44) // PPS
						{
							PPS = new ParameterSet(  rbsp_bytes );
							havePps = true;
						}

						// SPS + PPS fetch complete, if not - force to next frame.
						if (haveSps && havePps && haveVps)
							break;
					}
					else if (MediaType == VideoType.H264)
					{
						// Masking with 0x1F keeps the low five bits: header 0x67 gives 7 (SPS),
						// and 0x68 gives 8 (PPS).
						uint spsType = (uint) (rbsp_bytes[0] & 0x1F);
						// Raw Byte Sequence Payload is 1 byte in NAL unit header =  5 bits [1..5] - type, 2 bits [6 and 7] - ref_idc, 1 bit [8] - forbiden_bit.

						if (spsType == 7) // SPS
						{
							// For example, bytes 0x64, 0x00, 0x28 give 640028.
							var profileLevelId = string.Format("{0:X2}{1:X2}{2:X2}", rbsp_bytes[1], rbsp_bytes[2], rbsp_bytes[3]);
							SPS = new SeqParameterSet(  rbsp_bytes, profileLevelId );
							haveSps = true;
						}
						else if (spsType == 8) // PPS
						{
							PPS = new ParameterSet(  rbsp_bytes );
							havePps = true;
						}

						// SPS + PPS fetch complete, if not - force to next frame.
						if (havePps && haveSps)
							break;
					}
					else
					{/// неизвестный тип, дальнейшая обработка разрушит память в данной конкретной ситуации, выходим

						// An unknown media type stops at the first NAL unit, so no parameter set
						// is set.
						break;
					}
				}
			}
			catch (Exception ex )
			{
				RtspLogger.Log(Level.Exception, "garreNixCamera.InitParameterSets(): " + ex.Message);
				
				// Any exception, such as an SPS shorter than four bytes, clears all three sets so
				// none is left partly filled.
				VPS = null;
				SPS = null;
				PPS = null;
			}
			finally
			{
				// The key frame is released whether parsing succeeded or not.
				if (videoframe != null)
					videoframe.Release();
			}
        }

        #endregion
    }
}
