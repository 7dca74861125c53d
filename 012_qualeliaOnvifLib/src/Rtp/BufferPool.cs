using qualelia.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// We use the .Net memory heap to allocate memory blocks to prevent memory fragmentation.
    /// A segment is 1536 bytes (2.6 MB/s).
    /// A segment can contain: 7 RTP packets with  188 bytes of data (.ts packet size) + 12 byte RTP header +  4 byte RTP header-extension
    ///                     OR 8 RTP packets with 188 bytes of data (.ts packet size) + 12 byte RTP header
    /// When a block is obsolete (pool contains at least minNrOfAllocatedBlocks blocks) and the
    /// last block is full free, we remove the last block from the heap.
    /// If there should be a new allocation request, a new block will be allocated when there is no space left in the free segment pool.
    /// 
    /// A segment is the smallest possible piece of heap used by this component. It is also the maximum size of a RTP packet.
    /// </summary>
    internal class BufferPool
    {
        private string logPrefix;
        /// <summary>
        /// One segment holds one packet, so any request above 1536 bytes bypasses the pool.
        /// </summary>
        const int segmentSize = 1536;
        const int unitSize = 8 * segmentSize; // 12288 bytes ( 12 KB)
        const int nrOfSegmentsInUnit = 8;
        const int nrOfUnitsInBlock = 64;
        const int nrOfSegmentsInBlock = nrOfSegmentsInUnit * nrOfUnitsInBlock;  // 512;
        const int blockSize = nrOfSegmentsInBlock * segmentSize;  // 786432 bytes (768 KB)
        /// <summary>
        /// Extra free segments kept in reserve beyond one whole block before shrinking is
        /// considered.
        /// </summary>
        const int minNrOfFreeSegments = 64;
        private long unfittedPacketsSize = 0;
        private List<byte[]> blocks;
        private int minNrOfAllocatedBlocks = 0;
        private Timer cleanupTimer;
        private readonly object syncRoot = new object();
        private ConcurrentQueue<SegmentItem> free_segments;
        private ConcurrentQueue<SegmentItem> free_segments_inLastBlock;
        private bool bPrepareLastBlockToRemove = false;
        private int nrOfCalmPeriods = 0;
        private bool extendedLogging = false;
        private List<int> nrOfFreeSegmentsLastTime = null;
        public event OnNewBlockAllocatedDelegate OnNewBlockAllocated;

        internal BufferPool(string logPrefix, bool extendedLogging, int minNrOfAllocatedBlocks)
        {
            this.logPrefix = logPrefix;
            this.extendedLogging = extendedLogging;

            this.minNrOfAllocatedBlocks = minNrOfAllocatedBlocks;
            if (this.minNrOfAllocatedBlocks == 0)
            {
                // At least one block is always kept, so the cleanup never shrinks the pool to
                // empty.
                this.minNrOfAllocatedBlocks = 1;
            }

            if (extendedLogging)
            {
                nrOfFreeSegmentsLastTime = new List<int>();
            }

            free_segments_inLastBlock = new ConcurrentQueue<SegmentItem>();
            free_segments = new ConcurrentQueue<SegmentItem>();

            blocks = new List<byte[]>();
            for (int i = 0; i < this.minNrOfAllocatedBlocks; i++)
            {
                AllocateNewBlock();
            }
            // The first cleanup runs 30 s after construction, then every 60 s; each run counts as
            // one "period".
            cleanupTimer = new Timer(CleanupTimerCallback, null, 30000, 60000);
        }

        private void AllocateNewBlock()
        {
            byte[] newBlock = new byte[blockSize];
            blocks.Add(newBlock);
            // Block indices are list positions. Only the last block is ever removed, so the
            // positions of earlier blocks stay valid.
            int iIndex = blocks.IndexOf(newBlock);
            for (int i = 0; i < nrOfSegmentsInBlock; i++)
            {
                SegmentItem segment = new SegmentItem { arrayIndex = iIndex, Offset = segmentSize * i };
                free_segments.Enqueue(segment);
            }
            qualeliaLogger.DebugFormat("{0}. RTP buffer pool. New memory block allocated ({1} bytes; {2} segments). Total: {3} memory blocks.", logPrefix, blockSize, nrOfSegmentsInBlock, blocks.Count);
        }        

        internal ArraySegment<byte> Allocate(int size)
        {
            lock (syncRoot)
            {
            SegmentItem segmentItem;
            if (size > segmentSize)
            {
                unfittedPacketsSize += size;
                qualeliaLogger.DebugFormat("{0}. Requested size ({1} bytes) does not fit in a segment. Total unfitted packet sizes: {2} bytes", logPrefix, size, unfittedPacketsSize);
                // An oversized request gets its own array outside the pool. Free recognises it
                // because that array is not one of the blocks.
                return new ArraySegment<byte>(new byte[size]);
            }

            if (free_segments.TryDequeue(out segmentItem))
            {
                // Skips a stale segment whose block has been removed. The segment is dropped, and
                // the next source is tried.
                if (blocks.Count > segmentItem.arrayIndex)
                {
                    return new ArraySegment<byte>(blocks[segmentItem.arrayIndex], segmentItem.Offset, size);
                }
            }
            if (free_segments_inLastBlock.TryDequeue(out segmentItem))
            {
                // Using the last block cancels its pending removal. Its segments keep coming from
                // this queue until they are used up.
                if (bPrepareLastBlockToRemove)
                {
                    bPrepareLastBlockToRemove = false;  // one segment is requested -> no need to remove block
                }
                return new ArraySegment<byte>(blocks[segmentItem.arrayIndex], segmentItem.Offset, size);
            }

            qualeliaLogger.DebugFormat("{0}. RTP buffer pool. There is no free memory!", logPrefix);
            AllocateNewBlock();
            }
            OnNewBlockAllocated?.Invoke();
            // Recurses once; the new block's 512 segments are now queued, so the retry is served
            // from them.
            return Allocate(size);
        }

        internal void Free(ArraySegment<byte> buffer)
        {
            lock (syncRoot)
            {
            // Contains and IndexOf compare array references, so this costs a linear scan over the
            // blocks on every free.
            if (!blocks.Contains(buffer.Array))   // this packet did not fit in a normal segment
            {
                long packetSize = buffer.Array.Length;
                unfittedPacketsSize -= packetSize;
                qualeliaLogger.DebugFormat("{0}. Freeing {1} unfitted packet bytes. Total unfitted packet sizes: {2} bytes", logPrefix, packetSize, unfittedPacketsSize);
                return;
            }

            SegmentItem segmentItem = new SegmentItem
            {
                arrayIndex = blocks.IndexOf(buffer.Array),
                Offset = buffer.Offset
            };
            // While removal is pending, freed segments of the last block are parked here, away
            // from the general queue, so the last block can drain completely.
            if (bPrepareLastBlockToRemove && segmentItem.arrayIndex == (blocks.Count - 1))
            {
                // don't use the last block anymore -> it can be freed in next clean-up
                free_segments_inLastBlock.Enqueue(segmentItem);
            }
            else
            {
                free_segments.Enqueue(segmentItem);
            }
            }
        }

        internal void Clear()
        {
            cleanupTimer.Dispose();
            // Drops every block, after which Allocate indexes an empty list.
            blocks.Clear();
        }

        /// <summary>
        /// call this function on memory-handling threads only
        /// </summary>
        /// <param name="state"></param>
        private void CleanupTimerCallback(object state)
        {
            lock (syncRoot)
            {
            // For example, with two blocks the total is 1024 segments, and removal starts once
            // more than 576 are free.
            int iFree = free_segments.Count + free_segments_inLastBlock.Count;
            int nrOfBlocks = blocks.Count;
            int nrOfTotalSegments = nrOfBlocks * nrOfSegmentsInBlock;

            if (extendedLogging)
            {
                nrOfFreeSegmentsLastTime.Add(iFree);

                if (nrOfFreeSegmentsLastTime.Count >= 15)
                {
                    DateTime now = DateTime.Now;
                    int minutes = -(nrOfFreeSegmentsLastTime.Count - 1);
                    var divisionFactor = 4;
                    StringBuilder sb = new StringBuilder();
                    foreach (var freeSegmentsWas in nrOfFreeSegmentsLastTime)
                    {
                        var hashes = freeSegmentsWas / divisionFactor;

                        sb.Append(logPrefix);
                        sb.AppendFormat(" {0,9} ", now.AddMinutes(minutes++).ToShortTimeString());
                        sb.AppendFormat("({0,4}) ", freeSegmentsWas);
                        sb.Append('█', hashes / 2);
                        sb.Append('▌', hashes % 2);
                        sb.AppendLine();
                    }
                    nrOfFreeSegmentsLastTime.Clear();
                    qualeliaLogger.DebugFormat("{0}. RTP buffer pool: free segments in the last period{1}{2}", logPrefix, Environment.NewLine, sb.ToString());
                }
            }

            if (iFree > (nrOfSegmentsInBlock + minNrOfFreeSegments) &&      // 1 block free and 8 segments (units) to start with => 576 in total
                !bPrepareLastBlockToRemove &&
                blocks.Count > minNrOfAllocatedBlocks)
            {
                bPrepareLastBlockToRemove = true;
                nrOfCalmPeriods = 0;
            }

            if (bPrepareLastBlockToRemove)
            {
                nrOfCalmPeriods++;

                // The last block is removed only after more than seven periods (about 8 minutes)
                // with removal pending, and only when all 512 of its segments are parked.
                if (nrOfCalmPeriods > 7 &&   // for 8 unsuccessfull periods (8 minutes) the pool is calm,
                                             // then the last block is free and it can be freed (removed from the heap)
                    free_segments_inLastBlock.Count == nrOfSegmentsInBlock)
                {
                    // The parked segments are discarded only if free segments remain. Otherwise
                    // the block stays, and the count check below skips the removal.
                    if (iFree > minNrOfFreeSegments)
                    {
                        while (free_segments_inLastBlock.Count > 0)
                        {
                            SegmentItem segmentItem;
                            free_segments_inLastBlock.TryDequeue(out segmentItem);
                        }
                    }

                    if (free_segments_inLastBlock.Count == 0)
                    {
                        blocks.RemoveAt(blocks.Count - 1);
                        nrOfBlocks = blocks.Count;
                        nrOfTotalSegments = nrOfBlocks * nrOfSegmentsInBlock;
                        bPrepareLastBlockToRemove = false;

                        qualeliaLogger.DebugFormat("{0}. RTP buffer pool: one memory block removed. Remains {1} memory block(s) with {2} segments.", logPrefix, nrOfBlocks, nrOfTotalSegments);
                    }
                }
            }
            }
        }
    }

    /// <summary>
    /// Locates a segment: the position of its block in the list, and its byte offset in that block.
    /// </summary>
    internal class SegmentItem
    {
        public int arrayIndex;
        public int Offset;
    }
}
