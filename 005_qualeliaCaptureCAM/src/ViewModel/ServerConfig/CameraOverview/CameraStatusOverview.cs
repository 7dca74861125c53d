/*
 * Turns camera status snapshots into bindable display text for one camera, and keeps a bound list
 * of that camera's storage segments in step with diagnostic updates. UpdateStatus copies the
 * snapshot's span and storage fields, then sets CamState. The setter picks the summary text and
 * colour and, on its first run, registers this object with CamDiagnosticsHelper. UpdateDetails
 * then builds the span and stream lines. Segment lists arrive through UpdateVideoSegments, which
 * diffs them against the bound list and routes list changes, the counter notice and SegmentsText
 * through the visual invoker, so these are dropped while no invoker is set. CameraOverviewFactory
 * caches one status and one statistics view model per camera id and disposes them together.
 */
using qualelia.CaptureCAM.Controls.ServerConfig.CameraOverview;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.View.velveNor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview
{
	[Obfuscation]
	public class CameraStatusOverview : BaseBindingObject, IDisposable, IVideoSegmentMonitor
	{
		#region Private


		private string errorMsg = string.Empty;
		
		/// <summary>
		/// Target of the SafeInvoke calls. It is null until InitVisualInvoker, and again after
		/// RemoveVisualInvoker or Dispose.
		/// </summary>
		private IFormInvoker visualInvoker;
		/// <summary>
		/// Local time taken when UpdateDetails gets null; it becomes the continuous start whenever
		/// a later snapshot reports a ContinuousBegin below 1.
		/// </summary>
		private long cameraStartTimestamp;
		/// <summary>
		/// These span bounds come from the last snapshot. HandleNormalState subtracts them directly
		/// as tick counts.
		/// </summary>
		private long continuousBegin;
		private long storedContinuousEnd;
		private long protectedBegin;
		private long protectedEnd;
		/// <summary>
		/// This is a progress fraction, where 1.0 means finished (it is shown times 100 as a
		/// percent). With storageSize it drives the estimate in HandleLoadingState.
		/// </summary>
		private float storageInit;
		private ulong storageSize;
		/// <summary>
		/// The states whose text shows progress, rebuilt when CamState is set to an unchanged value.
		/// </summary>
		private static CameraState[] dynamicStates = { CameraState.LoadingIndex, CameraState.StorageCreatingVideo, CameraState.StorageInitializeDB };
        /// <summary>
        /// Each loading phase has its own calculator, so samples from index loading never feed the
        /// video-creation estimate. StorageInitializeDB uses none.
        /// </summary>
        private SpeedCalculator speedCalc = new SpeedCalculator();
        private SpeedCalculator indexSpeedCalc = new SpeedCalculator();
		/// <summary>
		/// Null before the first attach, true after an attach and false after a detach; only true
		/// stops AttachVideoSegmentsMonitor from registering again.
		/// </summary>
		private bool? bVideoSegmentsMonitorAttached;

        #endregion

		/// <summary>
		/// Throws when camVm is null. An empty id is filled later from the first non-null snapshot
		/// in UpdateStatus.
		/// </summary>
		public CameraStatusOverview(string id, string serverName, CameraConfigViewModel camVm)
		{
			if (null == camVm)
			{
				throw new Exception("Unreferenced CameraConfigViewModel passed in CameraStatusOverview ctor");
			}
			CamConfigVm = camVm;

			server = serverName;
			camId = id;
        }

		public void InitVisualInvoker(IFormInvoker invoker)
		{
			visualInvoker = invoker;
		}

		public void RemoveVisualInvoker()
		{
			visualInvoker = null;
		}

		/// <summary>
		/// With null, the span and stream text is cleared and UpdateStatus(null) is called.
		/// UpdateStatus returns before calling back here, so the two never loop.
		/// </summary>
		public void UpdateDetails(CameraStatus camstat)
		{
			if (null == camstat)
			{
				cameraStartTimestamp = CCTimeConverter.ConvertToTimestamp(DateTime.Now);
				continuousBegin = 0;

				ContinuousText = string.Empty;
				ProtectedText = string.Empty;
				VideoSequences = 0;
				MainStreamInfo = string.Empty;
				Alt1StreamInfo = string.Empty;
				Alt2StreamInfo = string.Empty;
				UpdateStatus(null);
				return;
			}

            // A zero-length span, or either license state, shows the no-video text instead of a
            // time range.
            if (camstat.ContinuousBegin == camstat.ContinuousEnd || camstat.State == CameraState.LicenseNotApplicable || camstat.State == CameraState.LicenseNotConfigured)
			{
				ContinuousText = Properties.Resources.CameraStatus_StorageNoVideo;
			}
			else
			{
				// A begin below 1 means the server gave no start, so the time kept at the last
				// null update is used.
				if (camstat.ContinuousBegin < 1)
				{
					continuousBegin = cameraStartTimestamp;
				}
				else
				{
					continuousBegin = camstat.ContinuousBegin;
				}

				storedContinuousEnd = camstat.ContinuousEnd;
				DateTime start = CCTimeConverter.ConvertToLocal(continuousBegin);
				DateTime stop = CCTimeConverter.ConvertToLocal(storedContinuousEnd);
				TimeSpan totalTime = stop - start;

				// For example, 36 hours has Days 1 and gives "1.5" with the days text, while 20
				// hours gives "20.0" with the hours text.
				string totalTimeText = (totalTime.Days > 0) ? totalTime.TotalDays.ToString("f1") + " " + Properties.Resources.Days : totalTime.TotalHours.ToString("f1") + " " + Properties.Resources.CameraStatus_Hours;
				ContinuousText = string.Format("{0}\r\n{1} - {2}", new object[] { totalTimeText, start, stop });
			}
			// An empty or inverted protected span counts as no protected video.
			if (camstat.ProtectedBegin >= camstat.ProtectedEnd)
			{
				ProtectedText = Properties.Resources.CameraStatus_StorageNoVideo;
			}
			else
			{
				DateTime start = CCTimeConverter.ConvertToLocal(camstat.ProtectedBegin);
				DateTime stop = CCTimeConverter.ConvertToLocal(camstat.ProtectedEnd);
				TimeSpan totalTime = stop - start;

				string totalTimeText = (totalTime.Days > 0) ? totalTime.TotalDays.ToString("f1") + " " + Properties.Resources.Days : totalTime.TotalHours.ToString("f1") + " " + Properties.Resources.CameraStatus_Hours;

				ProtectedText = string.Format("{0}\r\n{1} - {2}", new object[] { totalTimeText, start, stop });
			}

			VideoSequences = camstat.NrSequences;

			// This gives, for example, "1920x1080", then the frame rate to two decimals, then the
			// bit rate with none, separated by tabs.
			MainStreamInfo = string.Format("{0}x{1}\t{2:f2} {3}\t{4:f0} {5}", new object[] {camstat.Format.Width,
																							camstat.Format.Height,
	                                                                                        camstat.ActualFps,
																							Properties.Resources.CameraStatus_FPSAbbreviation,
																							camstat.ActualBitRate,
																							Properties.Resources.CameraStatus_KBitrateAbbreviation});

			// Both alternate lines start as not configured. Only entries with Id 1 or 2 replace
			// them, and a later entry with the same id overwrites an earlier one.
			Alt1StreamInfo = Properties.Resources.LiveStreamState_NotConfigured;
			Alt2StreamInfo = Properties.Resources.LiveStreamState_NotConfigured;
			if (camstat.AltLiveStreams != null && camstat.AltLiveStreams.Length > 0)
				foreach (var als in camstat.AltLiveStreams)
				{
					string alsText = "";
					switch (als.State)
					{
						case CameraState.ConfigError:
							alsText = Properties.Resources.LiveStreamState_ConfigError;
							break;
						case CameraState.Disabled:
							alsText = Properties.Resources.LiveStreamState_NotConfigured;
							break;
						case CameraState.Stopped:
							alsText = Properties.Resources.LiveStreamState_Stopped;
							break;
						case CameraState.NoVideo:
							alsText = Properties.Resources.LiveStreamState_NoVideo;
							break;
						case CameraState.Normal:
							alsText = string.Format("{0}x{1}\t{2:f2} {3}\t{4:f0} {5}", new object[] { als.Format.Width,
																									 als.Format.Height,
																									 als.ActualFps,
																									 Properties.Resources.CameraStatus_FPSAbbreviation,
																									 als.ActualBitRate,
																									 Properties.Resources.CameraStatus_KBitrateAbbreviation });
							break;
						default:
							alsText = als.State.ToString();
							break;
					}
					if (als.Id == 1)
						Alt1StreamInfo = alsText;
					else if (als.Id == 2)
						Alt2StreamInfo = alsText;
				}

			// The control is refreshed only when the invoker is a CameraStatusControl.
			var cameraStatusControl = visualInvoker as CameraStatusControl;
			if (cameraStatusControl != null)
				cameraStatusControl.UpdateProperties();

            if (camstat != null)
            {
                // In a progress state, storageInit is refreshed and the text rebuilt, so the
                // progress also follows snapshots handed straight to this public method.
                if (_camState == CameraState.LoadingIndex || _camState == CameraState.StorageCreatingVideo || _camState == CameraState.StorageInitializeDB)
                {
                    storageInit = camstat.StorageInit;
                    UpdateCamState();
                }
            }
		}

        public const string SegmentsTextPropName = "SegmentsText";

		[Obfuscation]
		public CameraConfigViewModel CamConfigVm { get; private set; }
		[Obfuscation]
		public string Name { get; set; }
		[Obfuscation]
        public string StatusTextSummary { get; set; }
		[Obfuscation]
		public string ContinuousText { get; set; }
		[Obfuscation]
        public string ProtectedText { get; set; }
		[Obfuscation]
		public int VideoSequences { get; set; }
		[Obfuscation]
		public string MainStreamInfo { get; set; }
		[Obfuscation]
		public string Alt1StreamInfo { get; set; }
		[Obfuscation]
		public string Alt2StreamInfo { get; set; }
		[Obfuscation]
        public Color StatusForeGround { get; set; }

		/// <summary>
		/// With null, every span and storage field is zeroed and the state is forced to Stopped.
		/// That gives red stopped text and also attaches the segment monitor.
		/// </summary>
		public void UpdateStatus(CameraStatus camstat)
		{
			if (null == camstat)
			{
				Name = string.Empty;
                errorMsg = string.Empty;
				continuousBegin = 0;
                storedContinuousEnd = 0;
                protectedBegin = 0;
                protectedEnd = 0;
                storageInit = 0f;
                storageSize = 0;
                CamState = CameraState.Stopped;

				return;
			}

			// The id is taken from the snapshot only if the constructor got an empty one; after
			// that it never changes.
			if (string.IsNullOrEmpty(camId))
				camId = camstat.Id;
			Name = camstat.Name;
			errorMsg = camstat.Error;
			continuousBegin = camstat.ContinuousBegin;
			storedContinuousEnd = camstat.StoredContinuousEnd;
			protectedBegin = camstat.ProtectedBegin;
			protectedEnd = camstat.ProtectedEnd;
			storageInit = camstat.StorageInit;
			storageSize = camstat.StorageSize;

			// This must come after the field copies, because UpdateCamState reads errorMsg, the
			// spans and the storage values. UpdateDetails then builds the detail lines.
			CamState = camstat.State;
			UpdateDetails(camstat);
		}

		private CameraState _camState;
		/// <summary>
		/// This is a write-only setter. A new value always rebuilds the text. Repeating the same
		/// value rebuilds it only for the progress states, so each poll refreshes their percentage
		/// and estimate.
		/// </summary>
		public CameraState CamState
		{
			set
			{
				if (_camState != value)
				{
					_camState = value;
					UpdateCamState();
				}
				else
				{
					if (InvokeUpdateState(value))
						UpdateCamState();
				}
			}
		}

        private string _statusText = string.Empty;
        /// <summary>
        /// Normal gives green, the three progress states give orange, and every other listed state
        /// gives red with its resource text. A state with no case keeps the previous text and
        /// colour.
        /// </summary>
        private void UpdateCamState()
        {
            switch (_camState)
            {
                case CameraState.Normal:
                    {
                        HandleNormalState();
                        break;
                    }
                case CameraState.LoadingIndex:
                    {
                        HandleLoadingState(Properties.Resources.CameraStatus_StorageLoadingIndex, indexSpeedCalc);
                        break;
                    }
                case CameraState.StorageCreatingVideo:
                    {
						HandleLoadingState(Properties.Resources.CameraStatus_StorageCreatingVideo, speedCalc, true);
						break;
                    }
                case CameraState.StorageInitializeDB:
                    {
						HandleLoadingState(Properties.Resources.CameraStatus_StorageInitializeDB, null);
                        break;
                    }
                case CameraState.NoVideo:
                    {
                        _statusText = Properties.Resources.CameraStatus_NoVideo;
                        HandleErrorState();
                        break;
                    }
                case CameraState.Disabled:
                    {
                        _statusText = Properties.Resources.CameraStatus_Disabled;
                        HandleErrorState();
                        break;
                    }
                case CameraState.Checking:
                    {
                        _statusText = Properties.Resources.CameraStatus_CheckingConfig;
                        HandleErrorState();
                        break;
                    }
                case CameraState.ConfigError:
                    {
                        _statusText = String.Format(Properties.Resources.CameraStatus_ConfigError, errorMsg);
                        HandleErrorState();
                        break;
                    }
				case CameraState.LicenseNotAvailable:
					{
                        _statusText = Properties.Resources.CameraStatus_NoLicense;
                        HandleErrorState();
                        break;
					}
                case CameraState.FileError:
                    {
                        _statusText = String.Format(Properties.Resources.CameraStatus_StorageError, errorMsg);
                        HandleErrorState();
                        break;
                    }
                case CameraState.StorageInitialized:
                    {
                        _statusText = Properties.Resources.CameraStatus_StorageInitialized;
                        HandleErrorState();
                        break;
                    }
                case CameraState.Starting:
                    {
                        _statusText = Properties.Resources.CameraStatus_StartRecording;
                        HandleErrorState();
                        break;
                    }
                case CameraState.RecordError:
                    {
                        _statusText = String.Format(Properties.Resources.CameraStatus_RecordingError, errorMsg);
                        HandleErrorState();
                        break;
                    }
                case CameraState.Stopped:
                    {
                        _statusText = Properties.Resources.CameraStatus_Stopped;
                        HandleErrorState();
                        break;
                    }
                case CameraState.LicenseNotApplicable:
                    {
					    // Both license states show the server's error message as it is, with no
					    // resource wrapper.
					    _statusText = errorMsg;
                        HandleErrorState(true);
                        break;
                    }
				case CameraState.LicenseNotConfigured:
					{
						_statusText = errorMsg;
						HandleErrorState(true);
						break;
					}

            }

			// This runs after every state change, but the attach flag limits registration to once
			// until a detach.
			AttachVideoSegmentsMonitor();
        }

		/// <summary>
		/// True only for LoadingIndex, StorageCreatingVideo and StorageInitializeDB.
		/// </summary>
		private bool InvokeUpdateState(CameraState state)
        {
            return dynamicStates.Contains(state);
        }

        #region UI state handling
        /// <summary>
        /// The summary is always the OK text. _statusText receives the continuous span, followed on
        /// a second line by the protected span when one exists.
        /// </summary>
        private void HandleNormalState()
        {
            StatusTextSummary = Properties.Resources.CameraStatus_OK;
            StatusForeGround = FormSkinManager.QualeliaColors.Green;
            if (continuousBegin == storedContinuousEnd)
            {
                _statusText = Properties.Resources.CameraStatus_StorageNoVideo;
            }
            else
            {
                // The difference is read as ticks. For example, 864,000,000,000 ticks is one day
                // and gives "1.0" with the days text.
                TimeSpan totalContinuousTime = TimeSpan.FromTicks(storedContinuousEnd - continuousBegin);
                string totalTimeText = (totalContinuousTime.Days > 0) ? totalContinuousTime.TotalDays.ToString("f1") + " " + Properties.Resources.Days : totalContinuousTime.TotalHours.ToString("f1") + " " + Properties.Resources.CameraStatus_Hours;

                if (protectedBegin < protectedEnd)
                {
                    TimeSpan totalProtectedTime = TimeSpan.FromTicks(protectedEnd - protectedBegin);
                    string protTimeText = (totalProtectedTime.Days > 0) ? totalProtectedTime.TotalDays.ToString("f1") + " " + Properties.Resources.Days : totalProtectedTime.TotalHours.ToString("f1") + " " + Properties.Resources.CameraStatus_Hours;
                    _statusText = String.Format("{0}\r\n{1}", totalTimeText, protTimeText);
                }
                else
                {
                    _statusText = totalTimeText;
                }
            }
        }

        private void HandleLoadingState(string stateText, SpeedCalculator speedCalculator)
		{
			HandleLoadingState(stateText, speedCalculator, false);
		}

		/// <summary>
		/// Sets the phase text. When a calculator is given, it appends a bracketed percent and/or
		/// remaining-time estimate, and shows everything in orange.
		/// </summary>
		private void HandleLoadingState(string stateText, SpeedCalculator speedCalculator, bool showSpeed)
        {
            _statusText = stateText;

            if (speedCalculator != null)
            {
                // calculated speed factor indicator
                double speed = 0.0;
                TimeSpan estimatedIndexTime = new TimeSpan();
                bool addEstimatedTimeInText = false;
                StringBuilder calculatorInfoText = new StringBuilder(" (");
                bool addInfoDelimiter = false;
                // No size yet with progress below 1 marks the first report. The percent is shown,
                // and AddFraction decides whether it can already give an estimate.
                if (storageSize == 0 && storageInit < 1.0f) // first status message after start of initializing
                {
                    addEstimatedTimeInText = speedCalculator.AddFraction(storageInit, out estimatedIndexTime);
                    // For example, storageInit 0.25 gives "25.00%".
                    calculatorInfoText.AppendFormat("{0:0.00}%", storageInit * 100f);
                    addInfoDelimiter = true;
                }
                else
                {
                    // Later reports feed progress and size to AddSample. An estimate is shown only
                    // for a positive speed while progress is below 1, and no percent is added in
                    // this branch.
                    speed = speedCalculator.AddSample(storageInit, storageSize);
                    addEstimatedTimeInText = speed > 0 && storageInit < 1.0f;
                    if (addEstimatedTimeInText)
                    {
                        // Remaining size divided by speed in mebibytes per second. For example,
                        // size 1,073,741,824 at progress 0.5 and speed 8 gives 536,870,912 /
                        // 8,388,608 = 64 seconds.
                        estimatedIndexTime = TimeSpan.FromSeconds(storageSize * (1.0f - storageInit) / (1024.0 * 1024.0 * speed));
                    }
                }

                if (addEstimatedTimeInText)
                {
                    if (addInfoDelimiter) { calculatorInfoText.Append(", "); }

                    // Below one minute the seconds format is used; otherwise minutes, so 64
                    // seconds shows as about 1.07 minutes.
                    if (estimatedIndexTime.TotalMinutes < 1.0)
                    {
                        calculatorInfoText.AppendFormat(Properties.Resources.CameraStatus_StorageInitEstimatedTimeSeconds, estimatedIndexTime.TotalSeconds);
                    }
                    else
                    {
                        calculatorInfoText.AppendFormat(Properties.Resources.CameraStatus_StorageInitEstimatedTime, estimatedIndexTime.TotalMinutes);
                    }
                    addInfoDelimiter = true;
                }

                // The bracket is closed and appended only when something was written. With nothing
                // written the opening " (" is dropped, and the phase text stands alone.
                if (addInfoDelimiter)
                {
                    calculatorInfoText.Append(")");
                    _statusText += calculatorInfoText.ToString();
                }
            }

            StatusTextSummary = _statusText;
            StatusForeGround = FormSkinManager.QualeliaColors.Orange;
        }

        private void HandleErrorState()
		{
			HandleErrorState(false);
		}

		/// <summary>
		/// Shows whatever _statusText the caller set, in red.
		/// </summary>
		private void HandleErrorState(bool bShowDetails)
        {
            StatusTextSummary = _statusText;
            StatusForeGround = FormSkinManager.QualeliaColors.Red;
        }
		#endregion


		#region diag
		private string camId = string.Empty;
		private string server = string.Empty;

		[Obfuscation]
		public BindingList<CameraStatusVideoSegment> VideoSegments
		{
			get { return _videoSegments; }
		}

		/// <summary>
		/// The bound segment rows. They are changed only inside SafeAdaptVideoSegmentsList, so they
		/// stay untouched while no invoker is set.
		/// </summary>
		private BindingList<CameraStatusVideoSegment> _videoSegments = new BindingList<CameraStatusVideoSegment>();

		[Obfuscation]
		public string SegmentsText
		{
			get { return _segmentsText; }
			set
			{
				// The notice is raised only on a real change, so repeated identical texts cause no
				// rebinding.
				if (_segmentsText != value)
				{
					_segmentsText = value;
					RaisePropertyChanged(SegmentsTextPropName);
				}
			}
		}
		private string _segmentsText;

		public const string SegmentCounterPropName = "SegmentCounter";
		[Obfuscation]
		public CameraVideoSegmentsCounter SegmentCounter
		{
			get { return _segmentCounter; }
			set
			{
				// UpdateVideoSegments changes this same instance in place, so it raises the notice
				// itself through SafeUpdateCounter rather than through this setter.
				if (_segmentCounter != value)
				{
					_segmentCounter = value;
					RaisePropertyChanged(SegmentCounterPropName);
				}
			}
		}
		private CameraVideoSegmentsCounter _segmentCounter = new CameraVideoSegmentsCounter();

		/// <summary>
		/// Unregisters from the diagnostics helper and drops the invoker, so later segment updates
		/// no longer touch bound members.
		/// </summary>
		public void Dispose()
		{
			DetachVideoSegmentsMonitor();
			visualInvoker = null;
		}

		public string Server
		{
			get { return server; }
		}
		public string CameraId
		{
			get { return camId; }
		}
		public bool IsConfigMode { get { return true; } }

        /// <summary>
        /// Guards UpdateVideoSegments so only one segment diff runs at a time.
        /// </summary>
        private object updateVideoSegmentsLock = new object();
		public void UpdateVideoSegments(CCSegment[] segments)
		{
			try
			{
				// With a zero timeout, a call that arrives while another diff is running returns
				// at once, and its segment list is discarded.
				using (Locker l = Locker.AcquireLock(updateVideoSegmentsLock, 0))
				{
					if (!l.LockAcquired)
						return;
					if (segments != null)
					{
						// The diff works on a copy. Rows matched to an incoming segment are struck
						// from the copy, so whatever remains at the end is stale.
						List<CameraStatusVideoSegment> segmentsCopy = new List<CameraStatusVideoSegment>(_videoSegments);
						long continuousLength = 0;
						// A snapshot taken before the reset lets the recount be compared, so the
						// change notice is raised only when totals differ.
						CameraVideoSegmentsCounter oldSegmentCounter = new CameraVideoSegmentsCounter(_segmentCounter);
						_segmentCounter.Reset();
						for (int i = 0; i < segments.Length; i++)
						{
							CCSegment rawSegment = segments[i];
							if (null != rawSegment)
							{
								// A match requires equal file range, begin and end (see
								// CameraStatusVideoSegment.CompareTo).
								CameraStatusVideoSegment equivalent = segmentsCopy.FirstOrDefault(s => s.CompareTo(rawSegment) == 0);
								if (null != equivalent)
								{
									segmentsCopy.Remove(equivalent);
								}
								else
								{
									equivalent = new CameraStatusVideoSegment(rawSegment);
									SafeAdaptVideoSegmentsList(equivalent, true);
								}
								// File numbers are inclusive, so files 0x10 to 0x1F count as 16.
								int segmentSize = rawSegment.EndFile - rawSegment.BeginFile + 1;
								// Unused segments count as free. Used ones count as locked,
								// protected or continuous in that order of priority, and each used
								// segment adds its End minus Begin to the total time.
								if (!rawSegment.Used)
									_segmentCounter.UpdateCounter(CameraVideoSegmentsCounter.SegmentType.Free, segmentSize);
								else
								{
									if (rawSegment.Locked)
										_segmentCounter.UpdateCounter(CameraVideoSegmentsCounter.SegmentType.Locked, segmentSize);
									else if (rawSegment.Protected)
										_segmentCounter.UpdateCounter(CameraVideoSegmentsCounter.SegmentType.Protected, segmentSize);
									else
										_segmentCounter.UpdateCounter(CameraVideoSegmentsCounter.SegmentType.Continuous, segmentSize);
									continuousLength += rawSegment.End - rawSegment.Begin;
								}
							}
						}
						// Rows that no incoming segment matched are removed.
						for (int i = 0; i < segmentsCopy.Count; i++)
						{
							SafeAdaptVideoSegmentsList(segmentsCopy[i], false);
						}
						if (_segmentCounter.CompareTo(oldSegmentCounter) != 0)
							SafeUpdateCounter();
						// The summed duration is read as ticks. More than a day uses the days
						// format, otherwise the hours format, each with one decimal.
						TimeSpan span = TimeSpan.FromTicks(continuousLength);
						string timeText;
						double timeAmount;
						if (span.Days > 0)
						{
							timeText = Properties.Resources.CameraStatus_SegmentsTextDays;
							timeAmount = span.TotalDays;
						}
						else
						{
							timeText = Properties.Resources.CameraStatus_SegmentsTextHours;
							timeAmount = span.TotalHours;
						}
						// The count is the bound list's size after the adds and removes above.
						SafeSetSegmentsText(string.Format(timeText, _videoSegments.Count, timeAmount.ToString("f1")));
					}
				}
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "CameraStatusOverview UpdateVideoSegments");
			}
		}

		/// <summary>
		/// When SafeInvoke reports handled, the invoker has taken over the call with the same
		/// arguments, so this pass stops; otherwise the row is added or removed here. A null
		/// segment or missing invoker changes nothing.
		/// </summary>
		private void SafeAdaptVideoSegmentsList(CameraStatusVideoSegment segment, bool addSegment)
		{
			if (null == segment || null == visualInvoker)
				return;

			bool handled;
			visualInvoker.SafeInvoke(new Action<CameraStatusVideoSegment, bool>(SafeAdaptVideoSegmentsList), out handled, segment, addSegment);
			if (handled)
				return;
			if (addSegment)
				_videoSegments.Add(segment);
			else
				_videoSegments.Remove(segment);
		}

		/// <summary>
		/// Follows the same invoker pattern as SafeAdaptVideoSegmentsList, raising the counter
		/// notice only where the invoker leaves it unhandled.
		/// </summary>
		private void SafeUpdateCounter()
		{
			if (null == visualInvoker)
				return;

			bool handled;
			visualInvoker.SafeInvoke(new Action(SafeUpdateCounter), out handled);
			if (handled)
				return;

			RaisePropertyChanged(SegmentCounterPropName);

		}

		/// <summary>
		/// Follows the same invoker pattern, setting SegmentsText only where the invoker leaves it
		/// unhandled.
		/// </summary>
		private void SafeSetSegmentsText(string text)
		{
			if (null == visualInvoker)
				return;

			bool handled;
			visualInvoker.SafeInvoke(new Action<string>(SafeSetSegmentsText), out handled, text);
			if (handled)
				return;

			SegmentsText = text;
		}


		/// <summary>
		/// Asks the shared diagnostics helper to refresh segment data for this object's server.
		/// </summary>
		public void ForceVideoSegmentsUpdate()
		{
			var diagnosticsHlp = CamDiagnosticsHelper.GetOrCreate();

			if (null != diagnosticsHlp)
			{
				diagnosticsHlp.ForceUpdate(server);
			}
		}
		/// <summary>
		/// Registers this object as a segment monitor and requests an immediate update, so the list
		/// fills without waiting for the next cycle.
		/// </summary>
		private void AttachVideoSegmentsMonitor()
		{
			if (bVideoSegmentsMonitorAttached == true)
				return;

			var diagnosticsHlp = CamDiagnosticsHelper.GetOrCreate();

			if (null != diagnosticsHlp)
			{
				diagnosticsHlp.AddPlayer(this);
			}
			bVideoSegmentsMonitorAttached = true;

			ForceVideoSegmentsUpdate();
		}

		/// <summary>
		/// Always asks the helper to remove this object and sets the flag to false, so a later
		/// state change registers it again.
		/// </summary>
		private void DetachVideoSegmentsMonitor()
		{
			var diagnosticsHlp = CamDiagnosticsHelper.GetOrCreate();

			if (null != diagnosticsHlp)
			{
				diagnosticsHlp.RemovePlayer(this);
			}
			bVideoSegmentsMonitorAttached = false;
		}
		#endregion
	}

	/// <summary>
	/// Hands out cached view models keyed by camera id and disposes all of them together.
	/// </summary>
	public class CameraOverviewFactory : IDisposable
	{
		public bool TryGetStatusOverview(string camId, string serverName, CameraConfigViewModel camVm, out CameraStatusOverview cameraStatusOverview)
		{
			return CreateVm<CameraStatusOverview>(camId, serverName, camVm, camStatusMap,
				(id, host, camConfigVm) =>
				{
					return new CameraStatusOverview(id, host, camConfigVm);
				}, out cameraStatusOverview);
		}

		public bool TryGetDiagnosticsOverview(string camId, string serverName, CameraConfigViewModel camVm, out CameraStatisticsViewModel camDiagOverview)
		{
			return CreateVm<CameraStatisticsViewModel>(camId, serverName, camVm, camDiagMap, 
				(id, host, camConfigVm) =>
				{
					return new CameraStatisticsViewModel(id, camConfigVm);
				}, out camDiagOverview);
		}

		private Dictionary<string, CameraStatusOverview> camStatusMap = new Dictionary<string, CameraStatusOverview>();
		private Dictionary<string, CameraStatisticsViewModel> camDiagMap = new Dictionary<string, CameraStatisticsViewModel>();

		/// <summary>
		/// Returns false with a null result for an empty id or null camVm. Otherwise it returns the
		/// cached instance, or builds one with instancefunc and caches it.
		/// </summary>
		private bool CreateVm<T>(string camId, string serverName, CameraConfigViewModel camVm, Dictionary<string, T> map, Func<string, string, CameraConfigViewModel, T> instancefunc, out T vm)
			where T : class
		{
			if (string.IsNullOrEmpty(camId) || null == camVm)
			{
				vm = null;
				return false;
			}

			// The key is the camera id alone, so a later call with another server name gets the
			// instance made first.
			if (map.TryGetValue(camId, out vm))
			{
				return true;
			}

			vm = instancefunc(camId, serverName, camVm);

			map.Add(camId, vm);
			return true;
		}

		/// <summary>
		/// Disposes every cached view model of both kinds and empties both maps, so a later request
		/// builds fresh ones.
		/// </summary>
		public void Dispose()
		{
			foreach (var item in camStatusMap)
			{
				item.Value.Dispose();
			}
			camStatusMap.Clear();

			foreach (var item in camDiagMap)
			{
				item.Value.Dispose();
			}
			camDiagMap.Clear();
		}
	}

}
