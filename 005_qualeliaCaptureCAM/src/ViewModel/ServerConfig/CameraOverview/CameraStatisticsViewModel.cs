/*
 * Turns camera statistics packets into a framerate and bitrate grid and a time-stamped bitrate
 * chart. UpdateStats passes the first buffer of a reply to UpdateStatsHistory, which reads eight
 * floats into the two StatGridValue rows and then the trailing bitrate history;
 * CreateVisiblePoints then gives times to the newest history values. The timing rests on shared
 * state: swReceive measures time between updates, minticks and maxticks bound the shown window in
 * DateTime ticks, and avgStep is the running mean spacing of points. The first packet with history
 * only starts the clock and plots the current bitrate. Later packets grow the chart until
 * MAX_POINTS values are shown, then slide the window. Pause starts a clock whose time the next
 * update either turns into skipped points or drops.
 */
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ST = System.Threading;
using System.Reflection;
using System.Diagnostics;

using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview
{

    /// <summary>
    /// Holds the grid rows and chart points for one camera, fed by UpdateStats and Pause.
    /// </summary>
    [Obfuscation]
    public class CameraStatisticsViewModel : BaseBindingObject, IDisposable
    {
        /// <summary>
        /// Position, in the list given to UpdateStats, of the buffer that holds statistics and
        /// history.
        /// </summary>
        const int CAMERA_STATS_HISTORY_INDEX = 0;
        /// <summary>
        /// Cap on nPointsShown, the number of newest history values taken from each packet.
        /// </summary>
        const int MAX_POINTS = 121;

        /// <summary>
        /// One chart point: X is its estimated time, Y the bitrate value taken from the history.
        /// </summary>
        public class BitratePoint
        {
            public DateTime X { get; private set; }
            public float Y { get; private set; }

            public BitratePoint(DateTime dt, float bitrate)
            {
                this.X = dt;
                this.Y = bitrate;
            }
        }

        /// <summary>
        /// One grid row. Each float setter refreshes its text twin only when the value changes,
        /// formatting it with the row's format string. The text is left empty when the value is
        /// zero or negative, so a value of 0 shows blank.
        /// </summary>
        public class StatGridValue : BaseBindingObject
        {
            private string _formatter;
            public string Description { get; private set; }

            private float _current = 0f;
            public float Current
            {
                get { return this._current; }
                set {
                    if(this._current != value)
                    {
                        this._current = value;
                        this._currText = this._current > 0 ? this._current.ToString(this._formatter) : String.Empty;
                        this.RaisePropertyChanged("CurrentText");
                    }
                }
            }

            private float _min = 0f;
            public float Min
            {
                get { return this._min; }
                set
                {
                    if(this._min != value)
                    {
                        this._min = value;
                        this._minText = this._min > 0 ? this._min.ToString(this._formatter) : String.Empty;
                        this.RaisePropertyChanged("MinText");
                    }
                }
            }

            private float _max = 0f;
            public float Max
            {
                get { return this._max; }
                set
                {
                    if(this._max != value)
                    {
                        this._max = value;
                        this._maxText = this._max > 0 ? this._max.ToString(this._formatter) : String.Empty;
                        this.RaisePropertyChanged("MaxText");
                    }
                }
            }

            private float _avg = 0f;
            public float Avg
            {
                get { return this._avg; }
                set
                {
                    if(this._avg != value)
                    {
                        this._avg = value;
                        this._avgText = this._avg > 0 ? this._avg.ToString(this._formatter) : String.Empty;
                        this.RaisePropertyChanged("AvgText");
                    }
                }
            }

            private string _currText = String.Empty;
            private string _minText = String.Empty;
            private string _maxText = String.Empty;
            private string _avgText = String.Empty;

            /// <summary>
            /// formatter is used as the float format string for all four values of the row.
            /// </summary>
            public StatGridValue(string description, string formatter)
            {
                this.Description = description;
                this._formatter = formatter;
            }

            public string CurrentText { get { return _currText; } }
            public string MinText { get { return _minText; } }
            public string MaxText { get { return _maxText; } }
            public string AvgText { get { return _avgText; } }

            /// <summary>
            /// Setting all four values to zero blanks every text, but raises a change only for
            /// values that were not already zero.
            /// </summary>
            public void Clear()
            {
                this.Current = 0;
                this.Min = 0;
                this.Max = 0;
                this.Avg = 0;
            }
        }
        /// <summary>
        /// Chart series kept across updates; CreateVisiblePoints appends to it or trims it, and the
        /// getter returns this same list.
        /// </summary>
        private List<BitratePoint> _visiblePoints = new List<BitratePoint>();
        public List<BitratePoint> VisiblePoints { get { return this._visiblePoints; } }

        public List<DiagnoseRequest> DiagnoseRequests { get; private set;}
        public List<StatGridValue> StatGridValues { get; private set; }

        /// <summary>
        /// Grid rows, filled from the first four and the next four floats of each packet.
        /// </summary>
        private StatGridValue fpsStats;
        private StatGridValue bitrateStats;
        public StatGridValue BitrateStats { get { return this.bitrateStats; } }

        public string CameraId { get; private set; }

        public CameraConfigViewModel CamConfigVm { get; private set; }

         /// <summary>
         /// swReceive times the gap since the first packet or the last restart. swPaused is
         /// non-null only between Pause and the next history update after the first.
         /// </summary>
         private Stopwatch swReceive = null;
         private Stopwatch swPaused = null;

         /// <summary>
         /// minticks and maxticks bound the visible window in DateTime ticks. prevmaxticks is
         /// maxticks after the previous update, the point from which new points are spaced.
         /// </summary>
         private long minticks = 0;
         private long maxticks = 0;
         private long prevmaxticks = 0;
         /// <summary>
         /// Running sum and count of point spacings; avgStep, the mean ticks between points, is
         /// derived from them. The sliding path resets all three to zero.
         /// </summary>
         private long totalSteps = 0;
         private long totalCounts = 0;
         private long avgStep = 0;
         /// <summary>
         /// Set once the window starts sliding. nPointsShown is how many trailing history values
         /// are charted and is kept at or below MAX_POINTS.
         /// </summary>
         private bool bFullRangeReached = false;
         private int nPointsShown = 0;

        /// <summary>
        /// Throws for a null camVm, then sets up the single diagnose request and the two grid rows,
        /// framerate first.
        /// </summary>
        public CameraStatisticsViewModel(string id, CameraConfigViewModel camVm)
        {
            if (camVm == null)
            {
                throw new Exception("Unreferenced CameraConfigViewModel passed in CameraStatisticsViewModel ctor");
            }
            this.CamConfigVm = camVm;

            this.CameraId = id;
            this.InitRequests(id);
            this.StatGridValues = new List<StatGridValue>(2);
            this.fpsStats = new StatGridValue(Resources.CameraDiagnostics_FramerateText, Resources.CameraDiagnostics_FramerateLabel);
            this.bitrateStats = new StatGridValue(Resources.CameraDiagnostics_BitrateText, Resources.CameraDiagnostics_BitrateLabel);
            this.StatGridValues.Add(this.fpsStats);
            this.StatGridValues.Add(this.bitrateStats);
        }

        /// <summary>
        /// Builds one request of type CameraStatistics for this camera only.
        /// </summary>
        private void InitRequests(string id)
        {
            DiagnoseRequests = new List<DiagnoseRequest>()
            {
                new DiagnoseRequest()
                {
                    Type = CCDiagnoseType.CameraStatistics,
                    CameraId = id,
                }
            };
        }

        /// <summary>
        /// Only the first buffer is used. A null or empty list leaves everything unchanged, while a
        /// buffer that fails to parse blanks both grid rows but keeps the chart.
        /// </summary>
        public void UpdateStats(List<byte[]> data)
        {
            if (data != null && data.Count > 0)
            {
                if (!UpdateStatsHistory(data[CAMERA_STATS_HISTORY_INDEX]))
                {
                    ClearStats();
                }
            }
        }

        private void ClearStats()
        {
            this.fpsStats.Clear();
            this.bitrateStats.Clear();
        }

        /// <summary>
        /// Returns false on a null buffer or on any exception. The layout is eight floats
        /// (framerate current, average, maximum, minimum, then the same four for bitrate), followed
        /// by the bitrate history as floats.
        /// </summary>
        private bool UpdateStatsHistory(byte[] data)
        {
            if (data == null)
            {
                return false;
            }

            BinaryReader br = null;
            MemoryStream ms = null;
            try
            {
                int statSize = Marshal.SizeOf(typeof(RawCameraStatistics));

                // A buffer no longer than the statistics header carries no history and is
                // rejected, as is a tail that is not made of whole floats; for example, the header
                // plus 6 bytes fails.
                if (data.Length <= statSize)
                {
                    throw new Exception("corrupt data received: no RawCameraStatistics");
                }

                if ((data.Length - statSize) % sizeof(float) != 0)
                {
                    throw new Exception(String.Format("corrupt data received: invalid size: {0}, size of RawCameraStatistics: {1}",
                        data.Length, statSize));
                }

                ms = new MemoryStream(data);
                ms.Seek(0, SeekOrigin.Begin); // Make sure we are at the beginning of the byte stream!
                br = new BinaryReader(ms);

                this.fpsStats.Current = br.ReadSingle();
                this.fpsStats.Avg = br.ReadSingle();
                this.fpsStats.Max = br.ReadSingle();
                this.fpsStats.Min = br.ReadSingle();

                this.bitrateStats.Current = br.ReadSingle();
                this.bitrateStats.Avg = br.ReadSingle();
                this.bitrateStats.Max = br.ReadSingle();
                this.bitrateStats.Min = br.ReadSingle();

                // Number of history floats after the header; 4 is sizeof(float).
                int nHistoryCount = (data.Length - statSize) / 4;
                if (nHistoryCount > 0)
                {
                    // First packet: starts the clock, anchors minticks at now and seeds the chart
                    // with the current bitrate. The history itself is not read here.
                    if (swReceive == null)
                    {
                        this.minticks = DateTime.Now.Ticks;
                        this.swReceive = new Stopwatch();
                        this.swReceive.Start();
                        this._visiblePoints.Clear();
                        this._visiblePoints.Add(new BitratePoint(DateTime.Now, this.bitrateStats.Current));
                    }
                    else
                    {
                        // Time since the clock started or was last restarted.
                        long elapsedTicks = this.swReceive.Elapsed.Ticks;

                        List<float> allPoints = new List<float>(nHistoryCount);
                        for (int i = 0; i < nHistoryCount; i++)
                        {
                            allPoints.Add(br.ReadSingle());
                        }

                        // Growing phase: each packet widens the shown range until MAX_POINTS
                        // values are charted.
                        if (this.nPointsShown < MAX_POINTS)
                        {
                            bool bMaximumDone = true;
                            if (this.swPaused != null)
                            {
                                // Pause time is turned into skipped points at the mean spacing;
                                // for example, a 10 s pause with an avgStep of 1 s adds 10 to
                                // nPointsShown. Without a known spacing, the pause adds nothing.
                                if (this.avgStep > 0)
                                {
                                    double nPointsPaused = (double)swPaused.Elapsed.Ticks / (double)avgStep;
                                    if (nPointsPaused < (double)Int32.MaxValue)
                                    {
                                        this.nPointsShown += (int)nPointsPaused;
                                        // On overshoot, the count is clamped to MAX_POINTS and the
                                        // chart jumps straight to the sliding phase. maxticks
                                        // becomes now, minticks is placed that many mean steps
                                        // earlier, and the clock restarts so later elapsed times
                                        // count from here.
                                        if (this.nPointsShown > MAX_POINTS)
                                        {
                                            this.bFullRangeReached = true;
                                            this.nPointsShown = MAX_POINTS;
                                            this.maxticks = this.minticks + elapsedTicks; bMaximumDone = false;
                                            this.minticks = this.maxticks - this.avgStep * this.nPointsShown;
                                            this.swReceive.Restart();
                                        }
                                    }
                                }
                                this.swPaused.Stop();
                                this.swPaused = null;
                            }
                            else
                            {
                                // Normal case: one more history value is shown per packet.
                                this.nPointsShown++;
                            }

                            // Skipped when the overshoot path has already set maxticks from the
                            // elapsed time taken before the restart.
                            if (bMaximumDone)
                            {
                                this.maxticks = this.minticks + elapsedTicks; // Streaming time in ticks
                            }
                        }
                        else
                        {
                            // Sliding phase: a pending pause is discarded, because the window
                            // moves by real elapsed time anyway.
                            if (this.swPaused != null)
                            {
                                this.swPaused.Stop();
                                this.swPaused = null;
                            }

                            long newTicks = 0;
                            // Once sliding, the shift is the time since the last restart. On the
                            // first sliding packet, the shift is instead the time since the last
                            // plotted point: elapsed time since the clock start minus the span
                            // already plotted, never negative.
                            if (this.bFullRangeReached)
                            {
                                newTicks = elapsedTicks;
                            }
                            else
                            {
                                this.maxticks = this._visiblePoints.Count > 0 ? this._visiblePoints[this._visiblePoints.Count - 1].X.Ticks : this.minticks;
                                newTicks = Math.Max(0, elapsedTicks - (this.maxticks - this.minticks));
                                this.bFullRangeReached = true;
                            }

                            // Both bounds move by the same amount, so the window width stays
                            // fixed.
                            this.minticks += newTicks;
                            this.maxticks += newTicks;
                            this.swReceive.Restart();
                        }

                        // Keeps the newest nPointsShown history values. If the packet holds fewer,
                        // the negative index throws and the update reports failure.
                        List<float> data1 = new List<float>(nPointsShown);
                        int start = allPoints.Count - this.nPointsShown;
                        for (int i = 0; i < this.nPointsShown; i++)
                        {
                            data1.Add(allPoints[start + i]);
                        }

                        this.CreateVisiblePoints(data1);

                        // Remembered so that the next packet spaces its new points from this end
                        // time.
                        this.prevmaxticks = this.maxticks;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and the caller then clears both grid rows.
                Logging.HandleSilent(e, "CameraStatisticsViewModel UpdateStatsHistory");
                return false;
            }
            finally
            {
                if (br != null)
                {
                    br.Dispose();
                    br = null;
                }
                if (ms != null)
                {
                    ms.Dispose();
                    ms = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Gives times to the chosen history values and appends or replaces chart points, updating
        /// the mean spacing that the pause handling relies on.
        /// </summary>
        private void CreateVisiblePoints(List<float> data)
        {
            // Single value: it is placed at maxticks, and its gap to the previous point feeds the
            // running mean.
            if (data.Count == 1)
            {
                this._visiblePoints.Add(new BitratePoint(new DateTime(this.maxticks), data[0]));
                if (this._visiblePoints.Count > 1)
                {
                    this.totalSteps += maxticks - this._visiblePoints[this._visiblePoints.Count - 2].X.Ticks;
                    this.avgStep = this.totalSteps / ++this.totalCounts;
                }
            }
            else if (data.Count > 1)
            {
                // Empty chart: the values are spread evenly from minticks. For example, a
                // 1000-tick span and 4 values give a step of 250 and times 0, 250, 500 and 750
                // after minticks.
                if (this._visiblePoints.Count == 0)
                {
                    this.totalSteps = Math.Max(0, this.maxticks - this.minticks);
                    this.totalCounts = data.Count;
                    this.avgStep = this.totalSteps / this.totalCounts;
                    long mn = Math.Min(this.minticks, this.maxticks);
                    for (int i = 0; i < data.Count; i++)
                    {
                        this._visiblePoints.Add(new BitratePoint(new DateTime(mn), data[i]));
                        mn += avgStep;
                    }
                }
                else if(!this.bFullRangeReached)
                {
                    // Growing chart: only values beyond those already plotted are added, evenly
                    // spaced between prevmaxticks and maxticks. For example, 3 plotted and 5
                    // given, over a span from 1000 to 1400 ticks, adds points at 1200 and 1400.
                    int prevCount = this._visiblePoints.Count;
                    if (prevCount < data.Count)
                    {
                        long avgstep = (this.maxticks - this.prevmaxticks) / (data.Count - prevCount);
                        long curmaxticks = this.prevmaxticks + avgstep;
                        for (int i = prevCount; i < data.Count; i++)
                        {
                            this._visiblePoints.Add(new BitratePoint(new DateTime(curmaxticks), data[i]));
                            curmaxticks += avgstep;
                            this.totalSteps += avgstep;
                            this.totalCounts++;
                        }
                        this.avgStep = this.totalSteps / this._visiblePoints.Count;
                    }
                }
                else
                {
                    // Sliding chart: points at or before minticks are dropped, then as many of the
                    // newest values as were dropped are appended, spaced up to maxticks. If
                    // nothing is dropped, nothing changes. For example, 2 dropped with
                    // prevmaxticks 5000 and maxticks 5400 adds points at 5200 and 5400.
                    this.totalCounts = 0;
                    this.totalSteps = 0;
                    this.avgStep = 0;
                    int start = 0;
                    for (; start < this._visiblePoints.Count; start++)
                    {
                        if (this._visiblePoints[start].X.Ticks > this.minticks)
                        {
                            break;
                        }
                    }
                    if (start > 0)
                    {
                        this._visiblePoints.RemoveRange(0, start);
                        int datafrom = data.Count - start;
                        if (datafrom >= 0)
                        {
                            // A window that has moved past the last end time starts the new
                            // spacing at minticks instead.
                            if (this.minticks > this.prevmaxticks)
                            {
                                this.prevmaxticks = this.minticks;
                            }
                            long avgstep = (this.maxticks - this.prevmaxticks) / start;
                            long curmaxticks = this.prevmaxticks + avgstep;
                            for (int i = datafrom; i < data.Count; i++)
                            {
                                this._visiblePoints.Add(new BitratePoint(new DateTime(curmaxticks), data[i]));
                                curmaxticks += avgstep;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts timing a pause; calling this again restarts the measurement.
        /// </summary>
        public void Pause()
        {
            this.swPaused = new Stopwatch();
            this.swPaused.Start();
        }

        #region Dispose

        public void Dispose()
        {

        }

        #endregion
    }
}
