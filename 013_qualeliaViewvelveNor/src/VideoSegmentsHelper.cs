/*
 * Turns each registered player's recorded time segments into display ranges, both per player and
 * merged across all selected or all unselected players. UpdateVideoSegments builds one player's
 * ranges at once and stores its raw segments, and UpdateSelections refreshes the selection flags.
 * Both then start a background grouping pass. That pass takes a snapshot of every player's
 * segments under collectionlock, merges overlapping or touching segments across the players of
 * each group, and publishes the two results under grouplock for GetGroupedVideoSegments. An
 * interlocked state flag runs one pass at a time and reruns once if more requests arrive
 * meanwhile; a pending callback fires after the last pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;

namespace qualelia.View.velveNor
{
    class VideoSegmentsHelper : IDisposable
    {
        #region fields
        private CamView view;

        /// <summary>
        /// Per-player ranges, with consecutive segments that share flags already joined into one
        /// range; replaced whole on each update, never edited in place except for IsSelected.
        /// </summary>
        private Dictionary<ICamPlayer, LineData> _lineDatacollection = new Dictionary<ICamPlayer, LineData>();
        /// <summary>
        /// Raw segment arrays kept for the grouping pass; null until the player's first update.
        /// </summary>
        private Dictionary<ICamPlayer, CCSegment[]> _segmentsCollection = new Dictionary<ICamPlayer, CCSegment[]>();
        private object collectionlock = new object();
        /// <summary>
        /// Last published grouping results; each stays null until a pass finds at least one player
        /// in that group.
        /// </summary>
        private GroupedLineData groupedSelected;
        private GroupedLineData groupedUnselected;
        private object grouplock = new object();
        /// <summary>
        /// 0 = idle, 1 = grouping pass running, 2 = running with another pass requested.
        /// </summary>
        private int iUpdateGroupedState = 0;
        /// <summary>
        /// Callback waiting to be fired once after the next grouping pass that is not followed by a
        /// rerun.
        /// </summary>
        private Action _callback;
        private object callbacklock = new object();

        private bool bDisposed = false;
        #endregion

        public VideoSegmentsHelper(CamView camview)
        {
            if (camview == null) return;
            view = camview;
        }

        #region public methods
        public void RegisterPlayer(ICamPlayer player)
        {
            // The flag is checked before the lock to avoid locking after disposal, and again
            // inside it because Dispose may have cleared the collections while this call waited.
            if (player != null && !bDisposed)
            {
                lock (collectionlock)
                {
                    if (bDisposed)
                        return;
                    // A second registration keeps the existing entries, so data already stored for
                    // the player survives.
                    if (!_lineDatacollection.ContainsKey(player))
                        _lineDatacollection.Add(player, new LineData());
                    if (!_segmentsCollection.ContainsKey(player))
                        _segmentsCollection.Add(player, null);
                }
            }
        }

        public void UnRegisterPlayer(ICamPlayer player)
        {
            if (player != null && !bDisposed)
            {
                lock (collectionlock)
                {
                    if (bDisposed)
                        return;
                    _lineDatacollection.Remove(player);
                    _segmentsCollection.Remove(player);
                }
            }
        }

        public DateTime ConvertTimeCode(long timeCode)
        {
            try
            {
                // On failure the error is reported and DateTime.MinValue comes back, so callers
                // always get a value.
                return CCTimeConverter.ConvertToLocal((long)timeCode);
            }
            catch (Exception e)
            {
                e.HandleException("Could not ConvertTimeCode <<{0}>>", timeCode);
                return DateTime.MinValue;
            }
        }

        public bool TryGetLineData(ICamPlayer player, out LineData data)
        {
            // A null player yields a fresh empty LineData rather than an unset out value.
            if (player == null)
            {
                data = new LineData();
                return false;
            }
            lock (collectionlock)
            {
                // An unregistered player gets false and the dictionary's default value.
                if (_lineDatacollection.TryGetValue(player, out data))
                    return true;
                else
                    return false;
            }
        }

        public void UpdateVideoSegments(ICamPlayer player, CCSegment[] segments, bool isSelected)
        {
            DoUpdate(player, segments, isSelected);
        }

        /// <summary>
        /// Merges runs of used segments into LineRanges and then stores both forms for the player;
        /// the indexer assignment also adds a player that was never registered.
        /// </summary>
        private void DoUpdate(ICamPlayer player, CCSegment[] segments, bool isSelected)
        {
            try
            {
                LineData renewedData = new LineData() { IsSelected = isSelected };
                LineRange currentRange = new LineRange();
                if (segments != null)
                {
                    // convert to lineranges
                    long lastEnd = 0;
                    // Two used segments join only when the second begins exactly one tick after
                    // the previous end and both have the same Protected and Locked flags, e.g.
                    // [10,20] and [21,30] give one range, but [35,40] starts a new one. Unused
                    // segments are skipped without resetting lastEnd.
                    foreach(var seg in segments)
                    {
                        if (!seg.Used)
                            continue;
                        if (currentRange.IsEmpty())
                        {
                            currentRange = new LineRange(ConvertTimeCode(seg.Begin), ConvertTimeCode(seg.End), seg.Protected, seg.Locked);
                        }
                        else if (seg.Begin - lastEnd == 1 && currentRange.Protected == seg.Protected && currentRange.Locked == seg.Locked)
                        {
                            currentRange.End = ConvertTimeCode(seg.End);
                        }
                        else
                        {
                            renewedData.AddNonIntersecting(currentRange);
                            currentRange = new LineRange(ConvertTimeCode(seg.Begin), ConvertTimeCode(seg.End), seg.Protected, seg.Locked);
                        }
                        lastEnd = seg.End;
                    }
                }
                if (!currentRange.IsEmpty())
                    renewedData.AddNonIntersecting(currentRange);
                lock (collectionlock)
                {
                    _lineDatacollection[player] = renewedData;
                    _segmentsCollection[player] = segments;
                }
            }
            catch (Exception ex)
            {
                ex.HandleException("Unknown exception");
            }
            finally
            {
                // Started from finally so grouping is requested even when conversion or storing
                // failed.
                Task.Factory.StartNew(DoGroupSegments);
            }
        }

        public void UpdateSelections(Action callback)
        {
            lock (collectionlock)
            {
                foreach (var pair in _lineDatacollection)
                {
                    // Copies the live player flag into the per-player data; the grouping pass
                    // reads the player flag directly.
                    pair.Value.IsSelected = pair.Key.IsSelected;
                }
            }
            // A null callback leaves any earlier pending callback in place.
            if (callback != null)
                lock (callbacklock)
                    _callback = callback;
            Task.Factory.StartNew(DoGroupSegments);
        }

        public void GetGroupedVideoSegments(out GroupedLineData selected, out GroupedLineData unselected)
        {
            // Both results are read under one lock so the pair always comes from the same pass.
            lock (grouplock)
            {
                selected = groupedSelected;
                unselected = groupedUnselected;
            }
        }
        #endregion
        #region private methods

        private void DoGroupSegments()
        {
            // Only the caller that moves the state from 0 to 1 runs the pass. Any other caller
            // marks 1 as 2, which asks the running pass to repeat, and returns at once.
            if (Interlocked.CompareExchange(ref iUpdateGroupedState, 1, 0) != 0)
            {
                //quick escape
                Interlocked.CompareExchange(ref iUpdateGroupedState, 2, 1);
                return;
            }
            try
            {
                GroupedLineData groupSelected = null;
                GroupedLineData groupUnselected = null;

                //step 1: split up in list for easier calculating
                CCSegment[][] allSegments = null;
                bool[] arrSelected = null;
                // Groups are created only for selections present among the players, so an absent
                // group stays null and is published as null.
                CollectGroupData(ref groupSelected, ref groupUnselected, out allSegments, out arrSelected);

                if (allSegments != null)
                {
                    // Offsets are shared by both passes, but each pass only touches entries whose
                    // selection matches its own group.
                    var offsets = new int[allSegments.Length];
                    if (groupSelected != null)
                        CalcGroup(allSegments, arrSelected, groupSelected, offsets, true);
                    if (groupUnselected != null)
                        CalcGroup(allSegments, arrSelected, groupUnselected, offsets, false);
                }

                lock (grouplock)
                {
                    groupedSelected = groupSelected;
                    groupedUnselected = groupUnselected;
                }
            }
            finally
            {
                // Resetting to 0 and reading the old state in one step means a request made during
                // the pass is never lost. On 2 the pass repeats on this thread, and the callback
                // waits until a pass ends with no request pending.
                if (Interlocked.Exchange(ref iUpdateGroupedState, 0) == 2)
                    DoGroupSegments();//general calculating has been discarded
                else
                    lock(callbacklock)
                        if (_callback != null)
                        {
                            _callback.FireAndForget();
                            _callback = null;
                        }
            }
        }

        /// <summary>
        /// Snapshots segments and selection flags into parallel arrays indexed by dictionary order,
        /// replacing null segment arrays with empty ones, and counts players per group.
        /// </summary>
        private void CollectGroupData(ref GroupedLineData selectedGroup, ref GroupedLineData unselectedGroup, out CCSegment[][] segments, out bool[] isSelected)
        {
            int nPlayers = 0;
            lock (collectionlock)
            {
                segments = new CCSegment[_segmentsCollection.Count][];
                isSelected = new bool[_segmentsCollection.Count];
                foreach (var pair in _segmentsCollection)
                {
                    var segs = pair.Value;
                    if (segs == null)
                        segs = new CCSegment[] { };
                    segments[nPlayers] = segs;
                    isSelected[nPlayers] = pair.Key.IsSelected;

                    if (pair.Key.IsSelected)
                    {
                        if (selectedGroup == null)
                            selectedGroup = new GroupedLineData(true);
                        selectedGroup.GroupedAmount++;
                    }
                    else
                    {
                        if (unselectedGroup == null)
                            unselectedGroup = new GroupedLineData(false);
                        unselectedGroup.GroupedAmount++;
                    }
                    nPlayers++;
                }
            }
        }

        /// <summary>
        /// Repeats until every player in the group has no used segments left. Each round seeds a
        /// range from the oldest remaining segment, then grows it with every player's segments
        /// until none touches it, and adds the result as one LineRange.
        /// </summary>
        private void CalcGroup(CCSegment[][] segments, bool[] selections, GroupedLineData group, int[] offsets, bool bIsSelected)
        {
            while (InitNewSegmentGroup(segments, selections, group, bIsSelected, offsets, out long[] range))
            {
                bool bCheckFirst;
                do
                {
                    bCheckFirst = false;
                    for (int nCr = 0; nCr < segments.Length; nCr++)
                    {
                        if (selections[nCr] == bIsSelected)
                        {
                            int newOffset;
                            if (TryExtendRange(segments[nCr], offsets[nCr], range, out newOffset))
                            {
                                offsets[nCr] = newOffset;
                                // After any growth the scan restarts from the first player, since
                                // the wider range may now reach segments that earlier players had
                                // not matched.
                                bCheckFirst = true;
                                break;
                            }
                            // On failure the player's offset is still replaced by the position the
                            // search ended at.
                            offsets[nCr] = newOffset;
                        }
                    }
                } while (bCheckFirst);

                group.AddNonIntersecting(new LineRange(ConvertTimeCode(range[0]), ConvertTimeCode(range[1])));
            }
        }

        /// <summary>
        /// Takes the next used segment from each player of the group and keeps the earliest range,
        /// joining any that overlap it. Segments not used in the result are handed back by stepping
        /// that player's offset back one, so a later round takes them again.
        /// </summary>
        private bool InitNewSegmentGroup(CCSegment[][] segments, bool[] selections, GroupedLineData group, bool isSelected, int[] offsets, out long[] oldestRange)
        {
            if (group == null)
            {
                oldestRange = null;
                return false;
            }
            long[] newSegmentRange = null;
            int oldestIndex = -1;
            var mergedIndices = new List<int>();
            for (int nCr = 0; nCr < segments.Length; nCr++)
            {
                if (selections[nCr] == isSelected)
                {
                    if (!FindOldestSegment(segments[nCr], offsets[nCr], out CCSegment oldestSegment, out int newOffset))
                    {
                        // A player with nothing left gets -1, which makes later lookups for it
                        // fail at once.
                        offsets[nCr] = -1;
                        continue;
                    }
                    offsets[nCr] = newOffset;
                    if (newSegmentRange == null)
                    {
                        newSegmentRange = new long[2];
                        newSegmentRange[0] = oldestSegment.Begin;
                        newSegmentRange[1] = oldestSegment.End;
                        oldestIndex = nCr;
                    }
                    else if (!TryMerge(ref newSegmentRange, oldestSegment, out bool bIsOlder))
                    {
                        // The segment lies after the range, so it is handed back for a later
                        // group.
                        if (!bIsOlder)
                            offsets[nCr]--;
                        else
                        {
                            // The new segment ends at or before the range start, so the current
                            // range and everything merged into it is handed back, and the range
                            // restarts from this segment.
                            if (oldestIndex > -1)
                                offsets[oldestIndex]--;
                            foreach (int idx in mergedIndices)
                                offsets[idx]--;
                            mergedIndices.Clear();
                            oldestIndex = nCr;
                            newSegmentRange[0] = oldestSegment.Begin;
                            newSegmentRange[1] = oldestSegment.End;
                        }
                    }
                    else if (oldestIndex != nCr)
                        mergedIndices.Add(nCr);
                }
            }
            if (newSegmentRange != null)
            {
                oldestRange = newSegmentRange;
                return true;
            }
            else
            {
                oldestRange = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the first used segment at or after offset and an offset one past it.
        /// </summary>
        private bool FindOldestSegment(CCSegment[] segments, int offset, out CCSegment segment, out int newOffset)
        {
            if (segments == null || offset < 0 || offset >= segments.Length)
            {
                newOffset = -1;
                segment = null;
                return false;
            }

            for (int i = offset; i < segments.Length; i++)
            {
                var seg = segments[i];
                if (seg.Used)
                {
                    segment = seg;
                    newOffset = i + 1;
                    return true;
                }
            }
            newOffset = -1;
            segment = null;
            return false;
        }

        /// <summary>
        /// Binary search from offset for a used segment that overlaps the range or touches it
        /// within one tick; on success the range is widened in place. The search only works if each
        /// array is ordered by time. Example: range [100,120] with segments (50,60),(121,130) from
        /// offset 0 checks (50,60), moves right, then meets (121,130), which touches 120+1, so the
        /// range becomes [100,130] and newOffset is 2.
        /// </summary>
        private bool TryExtendRange(CCSegment[] segments, int offset, long[] range, out int newOffset)
        {
            if (range == null)
                throw new Exception("Empty range not allowed in FindExtendingSegment");
            if (segments == null || offset < 0 || offset >= segments.Length)
            {
                newOffset = -1;
                return false;
            }
            int iMin = offset;
            int iMax = segments.Length - 1;
            int iPos = 0;
            while (iMin <= iMax)
            {
                iPos = (iMin + iMax) / 2;
                // Rounds the midpoint up past an unused slot at iMin, so that iMin always changes
                // when the loop continues and the search cannot stall.
                if (iMin == iPos && iMin < iMax && !segments[iMin].Used) //for phrase range up
                    iPos++;
                if (iPos > iMax)
                    break;
                var seg = segments[iPos];
                if (!seg.Used)
                {
                    // An unused slot at the upper bound leaves nothing left to test.
                    if (iMax <= iPos)
                        break;
                    iMin = iPos;
                }
                else if (range[0] >= seg.Begin)
                {
                    // The segment starts before the range and reaches at least one tick before its
                    // start, so it can lower the start as well as raise the end.
                    if (range[0] <= seg.End + 1)
                    {
                        range[0] = seg.Begin;
                        if (range[1] < seg.End)
                            range[1] = seg.End;
                        newOffset = iPos + 1;
                        return true;
                    }
                    else
                    {
                        if (iMin == iPos + 1)
                            break;
                        iMin = iPos + 1;
                    }
                }
                else if (range[1] + 1 < seg.Begin)
                {
                    if (iMax == iPos - 1)
                        break;
                    iMax = iPos - 1;
                    // The search has fallen below the player's offset, so the offset is kept
                    // unchanged.
                    if (iMax < offset)
                    {
                        newOffset = offset;
                        return false;
                    }
                }
                else
                {
                    // Here the segment starts inside the range or right after its end, so only the
                    // end can grow.
                    if (range[1] < seg.End)
                        range[1] = seg.End;
                    newOffset = iPos + 1;
                    return true;
                }
            }
            newOffset = iMax;
            return false;
        }

        /// <summary>
        /// Merges only on real overlap, with no one-tick tolerance, because touching segments are
        /// joined later by TryExtendRange. When there is no overlap, isOlder tells whether the
        /// segment lies before the range.
        /// </summary>
        private bool TryMerge(ref long[] oldRange, CCSegment newRange, out bool isOlder)
        {
            if (oldRange[0] == newRange.Begin && oldRange[1] == newRange.End)
            {
                isOlder = false;
                return true;
            }
            if (oldRange[0] >= newRange.Begin && oldRange[0] <= newRange.End)
            {
                oldRange[0] = newRange.Begin;
                if (oldRange[1] < newRange.End)
                    oldRange[1] = newRange.End;
                isOlder = false;
                return true;
            }
            if (oldRange[0] <= newRange.Begin && oldRange[1] >= newRange.Begin)
            {
                if (oldRange[1] < newRange.End)
                    oldRange[1] = newRange.End;
                isOlder = false;
                return true;
            }

            // Example: range [10,20] and segment [5,9] do not overlap, and 9 <= 10 makes the
            // segment older.
            isOlder = newRange.End <= oldRange[0];
            return false;
        }
        #endregion

        public void Dispose()
        {
            // Set before taking the lock so that register calls waiting on it bail out once they
            // get in.
            bDisposed = true;
            lock (collectionlock)
            {
                if (_lineDatacollection != null)
                    _lineDatacollection.Clear();
                if (_segmentsCollection != null)
                    _segmentsCollection.Clear();
            }
            _callback = null;
            view = null;
        }
    }
}
