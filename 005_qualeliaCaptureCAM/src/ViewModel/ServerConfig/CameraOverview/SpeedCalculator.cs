/*
 * Estimates the progress of a running transfer in two independent ways that share one stopwatch.
 * AddSample turns successive progress fractions of a byte total into a rate averaged over the last
 * four increases. AddFraction keeps timestamped progress points and estimates the remaining time
 * from the progress gained over roughly the last ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview
{
    class SpeedCalculator
    {
        /// <summary>
        /// A ring buffer of the last MinSamples rates; writeIndex is the next slot to overwrite.
        /// </summary>
        double[] speed;
        int writeIndex;
        Stopwatch sw;
        private double prevBytes;
        private const long MaxDurationTicks = 100000000; // 10 seconds
        private const int MinSamples = 4;

        private Queue<FractionProgress> progressQueue;
        private FractionProgress oldest;
        private FractionProgress current;

        public SpeedCalculator()
        {
            speed = new double[MinSamples];
            writeIndex = 0;
            prevBytes = 0.0;
        }

        public double AddSample(double perc, ulong totalBytes)
        {
            // The first call only records the starting byte count. The stopwatch starts in
            // finally, so timing begins when this call returns.
            if (sw == null)
            {
                sw = new Stopwatch();
                prevBytes = (double) (perc * totalBytes);
            }
            else
                sw.Stop();

            try
            {
                double currBytes = (double) (perc * totalBytes);
                double speedKB;
                // A rate is stored only when progress advanced. Otherwise the stopwatch is not
                // reset, so the next increase is spread over the whole wait. Example: 0.1 → 0.2 of
                // 104857600 bytes after 2 s gives 10485760 / (1048576 × 2) = 5.
                if (currBytes > prevBytes)
                {
                    speed[writeIndex] = (currBytes - prevBytes) / (1024*1024 * sw.Elapsed.TotalSeconds);
                    writeIndex = (writeIndex + 1)%speed.Length;
                    prevBytes = currBytes;

                    sw.Reset();
                }

                // Averages all MinSamples slots, so 4, 6, 5 and 5 give 5. A slot still at 0 ends
                // the loop with a result of 0.
                double avgSpeed = 0.0;
                for (int i = 0; i < speed.Length; i++)
                {
                    // do not show speed if minimum no. of samples has not been collected
                    if (speed[i] == 0)
                    {
                        avgSpeed = 0.0;
                        break;
                    }
                    avgSpeed += speed[i];
                }

                speedKB = avgSpeed/speed.Length;
                return speedKB;
            }
            catch (Exception e)
            {
                // Logs the error and returns -1; finally still restarts the stopwatch.
                Logging.HandleSilent(e, "SpeedCalculator AddSample");
                return -1;
            }
            finally
            {
                sw.Start();
            }
        }

        /// <summary>
        /// perc is a fraction from 0 to 1. The first call creates the queue and starts the
        /// stopwatch.
        /// </summary>
        public bool AddFraction(double perc, out TimeSpan estimatedTimeLeft)
        {
            // act on new measurement only if it's bigger than last one
            if (current != null && current.Progress >= perc)
            {
                estimatedTimeLeft = TimeSpan.MaxValue;
                return false;
            }

            if (sw == null)
            {
                progressQueue = new Queue<FractionProgress>();
                sw = Stopwatch.StartNew();
            }

            var ctks = sw.Elapsed.Ticks;
            var threshold = ctks - MaxDurationTicks;
            // Points older than ten seconds are dropped while more than MinSamples remain, and the
            // last one dropped becomes the reference. No estimate is given until at least one
            // point has aged out.
            while (progressQueue.Count > MinSamples && progressQueue.Peek().Timestamp < threshold)
            {
                oldest = progressQueue.Dequeue();
            }

            current = new FractionProgress(ctks, perc);
            progressQueue.Enqueue(current);

            if (progressQueue.Count < MinSamples || oldest == null)
            {
                estimatedTimeLeft = TimeSpan.MaxValue;
                return false;
            }

            var dt = current.Timestamp - oldest.Timestamp;
            var dp = current.Progress - oldest.Progress;
            // The estimate is remaining fraction × elapsed ticks / progress gained. Example:
            // oldest at 0 ticks with 0.2 and current at 100000000 ticks with 0.4 give 0.6 ×
            // 100000000 / 0.2 = 300000000 ticks, which is 30 s.
            var ticksLeft = (1 - current.Progress) * (dt) / dp;
            estimatedTimeLeft = TimeSpan.FromTicks((long) ticksLeft);

            return true;
        }

        private class FractionProgress
        {
            public long Timestamp { get; private set; }            
            public double Progress { get; private set; }

            public FractionProgress(long ts, double perc)
            {
                Timestamp = ts;
                Progress = perc;
            }
        }
    }
}
