/*
 * Holds native key-frame and P-frame buffers and a list of NoRecordsFrameInfo entries that callers
 * walk with NextFrame and Current. Size helpers derive buffer lengths from the frame dimensions in
 * 32-by-8 pixel blocks, and return fixed sizes for the ColorFormat codes that isH264orAVC1
 * accepts. GenerateBlackFramesGOP emits one intra frame followed by P frames across a time span.
 * Free, reached through Dispose, hands both buffers to GlobalFunctions.jld and empties the list.
 */
using System;
using System.Collections.Generic;

namespace qualelia.CaptureCAM.NoRecordsFrames
{
    partial class BlackFrame : IDisposable
    {
        static byte EOS = 0xEF;
        static int widthIndexInHeader = 25;
        static int heightIndexInHeader = 27;
        unsafe byte* pData;
        unsafe byte* pPFrameData;
        int sizeOfData;
        int blocksTotal;
        int ColorFormat;
        int sizeOfPFrameData;
        NoRecordsFrameInfo currentNoRecFrameInfo = null;
        List<NoRecordsFrameInfo> alFrames;
        /// <summary>
        /// -1 means NextFrame has not been called since construction or Clear.
        /// </summary>
        int iCurrentFrameInList;

        public BlackFrame()
        {
            sizeOfData = 0;
            blocksTotal = 0;
            alFrames = new List<NoRecordsFrameInfo>();
            iCurrentFrameInList = -1;
        }

        /// <summary>
        /// Both pointers are set to null whether or not they were released, so a second call
        /// releases nothing.
        /// </summary>
        private unsafe void Free()
        {
            if (pData != null)
            {
                GlobalFunctions.jld(pData);
            }
            pData = null;

            if (pPFrameData != null)
            {
                GlobalFunctions.jld(pPFrameData);
            }
            pPFrameData = null;
            alFrames.Clear();
        }

		/// <summary>
		/// The first call selects entry 0 and later calls advance by one. At the last entry it
		/// returns false and leaves Current on that entry.
		/// </summary>
		public bool NextFrame()
		{
			if (alFrames.Count > 0)
			{
				if (iCurrentFrameInList == -1)
				{
					iCurrentFrameInList = 0;
				}
				else
				{
					int tempCount = alFrames.Count - 1;
					int tempIndex;
					tempIndex = iCurrentFrameInList;
					if (tempIndex >= tempCount)
						return false;
					else
						iCurrentFrameInList = tempIndex + 1;
				}
				currentNoRecFrameInfo = alFrames[iCurrentFrameInList];
				return true;
			}
			else
				return false;
		}

        /// <summary>
        /// Current keeps returning the last selected entry until NextFrame selects another.
        /// </summary>
        public void Clear()
        {
            alFrames.Clear();
            iCurrentFrameInList = -1;
        }

        public NoRecordsFrameInfo Current
        {
            get { return currentNoRecFrameInfo; }
        }

        /// <summary>
        /// Read-modify-write through GetTimerCode and SetTimerCode.
        /// </summary>
        private void IncrementTimeStamp(int incrValue)
        {
            int tc = GetTimerCode();
            tc += incrValue;
            SetTimerCode(tc);
        }

        private void SetTimeStamp(int newValue)
        {
            SetTimerCode(newValue);
        }

        private int GetKeyFrameDataLength()
        {
            return sizeOfData;
        }

        private int GetPFrameDataLength()
        {
            return sizeOfPFrameData;
        }

        /// <summary>
        /// Also stores the block count in blocksTotal, except in the fixed-size path. Example:
        /// 640x480 gives 20 x 60 = 1200 blocks, 1200 * 22 - 16 = 26384 bits, 3298 bytes, plus 62 =
        /// 3360.
        /// </summary>
        private int CalculateSizeOfKeyFrame(int width, int height)
        {
            if (isH264orAVC1())
                return 1632 + 1;
            int blocksInRow = width / 32;
            int blockColumns = height / 8;
            int nBlocksInKeyFrame = blocksInRow * blockColumns;
            blocksTotal = nBlocksInKeyFrame;
            int nHeaderBits = 16;
            int nBitsOfStartTimes = 22;
            int nSizeInBits = nBlocksInKeyFrame * nBitsOfStartTimes - nHeaderBits;
            return (nSizeInBits / 8) + 31 * 2;
        }

        private int CalculateSizeOfPFrame(int width, int height)
        {
            if (isH264orAVC1())
                return 11 + 1;
            // Room for ten P-frame blocks.
            int sizeOfBlockInBytes = CalculateSizeOfPFrameBlock(width, height);
            int numOfBlocks = 10;
            return sizeOfBlockInBytes * numOfBlocks;
        }

        /// <summary>
        /// The row count is rounded up to an even number and the bit count up to a whole byte.
        /// Example: 640x480 gives 1200 blocks + 52 header bits = 1252, padded to 1256 bits = 157
        /// bytes; a height of 488 gives 61 rows, counted as 62.
        /// </summary>
        private int CalculateSizeOfPFrameBlock(int width, int height)
        {
            int nBlocksInRow = width / 32;
            int nBlockColumns = height / 8;
            if (nBlockColumns % 2 > 0)
                nBlockColumns = nBlockColumns + 1;
            int nBlocksInP = nBlocksInRow * nBlockColumns;
            int nHeaderBits = 52;
            int nSizeInBits = nBlocksInP + nHeaderBits;
            int nRemainder = nSizeInBits % 8;
            if (nRemainder > 0)
                nSizeInBits = nSizeInBits + (8 - nRemainder);

            return nSizeInBits / 8;
        }

        /// <summary>
        /// Uses the same count as CalculateSizeOfPFrameBlock without the byte padding, so 640x480
        /// gives bit 1252.
        /// </summary>
        private int CalculatePFrameEndBitIndex(int width, int height)
        {
            int nBlocksInRow = width / 32;
            int nBlockColumns = height / 8;
            if (nBlockColumns % 2 > 0)
                nBlockColumns = nBlockColumns + 1;
            int nHeaderBits = 52;
            int nBlocksInP = nBlocksInRow * nBlockColumns;
            int bitIndex = nBlocksInP + nHeaderBits; //eos marker index
            return bitIndex;
        }

        /// <summary>
        /// Always emits the intra frame, even when the start time is already at or past endTime. It
        /// then emits P frames while the start is before endTime, so the last frame may end after
        /// endTime. *pStartTime advances by one duration per frame, so the caller gets the time
        /// after the last frame. Example: start 0, end 100, duration 40 gives frames 0-40, 40-80
        /// and 80-120 and leaves the start at 120.
        /// </summary>
        private unsafe void GenerateBlackFramesGOP(long* pStartTime, long endTime, long llFrameDuration, short* pFrameIndex)
        {
            long ts1 = (long)*pStartTime;
            long ts2 = ts1 + llFrameDuration;
            GenerateBlackFrame(ts1, ts2, pFrameIndex, 1); //Intra frame = type 1
            *pStartTime = *pStartTime + llFrameDuration;
            ts1 = (long)*pStartTime;
            if (ts1 < endTime)
            {
                do
                {
                    ts2 = ts1 + llFrameDuration;
                    GenerateBlackFrame(ts1, ts2, pFrameIndex, 2); //P frame = type 2
                    *pStartTime = *pStartTime + llFrameDuration; 
                    ts1 = (long)*pStartTime;
                }
                while (ts1 < endTime);
            }
        }

        private bool isH264orAVC1()
        {
            switch (ColorFormat)
            {
                case 875967048: //H264
                case 875967080: //h264
                case 826496577: //AVC1
                case 828601953: //avc1
                    //h264 format
                    return true;
                default:
                    return false;
            }
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Free();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // tell the GC not to bother to call the Finalize
            // method since all resources have been disposed already
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
