/*
 * Reads a byte array as a bit stream, most significant bit first, through one bit cursor shared by
 * every read. GetBits and the Exp-Golomb decoders Uev and Sev move the cursor, NextBits peeks
 * without moving it, and SkipBits only moves it. No bounds are checked, so reading past the end
 * throws from the array access.
 */
namespace qualelia.OnvifLib.Rtsp
{
    internal class BitStreamReader
    {
        /// <summary>
        /// Counts bits: the byte is position &gt;&gt; 3, the bit within it position &amp; 7.
        /// </summary>
        private int position;
        private byte[] binaryData;   

        public BitStreamReader(byte[] data)
        {
            position = 0;
            this.binaryData = data;
        }

        public void SkipBits(int n)
        {
            for (int i = 0; i < n; i++)
            {
                SkipBit();
            }
        }

        public int GetBits(int n)
        {
            int result = 0;
            for (int i = 0; i < n; i++)
            {
                // Builds the value MSB first, so bits 1, 0, 1 give 5.
                result = result * 2 + GetBit();
            }
            return result;
        }

        public int NextBits(int n)
        {
            int result = 0;
            for (int i = 0; i < n; i++)
            {
                result = result * 2 + NextBit(i);
            }
            return result;
        }

        public uint Uev()
        {
            return (uint)Ev(false);
        }

        public int Sev()
        {
            return Ev(true);
        }

        private void SkipBit()
        {
            position++;
        }

        private int GetBit()
        {
            // Position 10 reads byte 1 with mask 0x20.
            int mask = 1 << (7 - (position & 7));
            int index = position >> 3;
            position++;
            if ((binaryData[index] & mask) != 0)
                return 1;
            return 0;
        }

        private int NextBit(int offset)
        {
            int shiftedPosition = position + offset;
            int mask = 1 << (7 - (shiftedPosition & 7));
            int index = shiftedPosition >> 3;
            if ((binaryData[index] & mask) != 0)
                return 1;
            return 0;
        }

        private int Ev(bool isItSigned)
        {
            int leadingZeroBits = 0;
            // The first 1 is consumed here, and codeNum starts at 1 to stand for it; bits 00101
            // give 5 - 1 = 4.
            while (GetBit() == 0)
            {
                leadingZeroBits++;
            }

            int codeNum = 1;
            for (int i = 0; i < leadingZeroBits; i++)
            {
                int bit = GetBit();
                codeNum = codeNum * 2 + bit;
            }
            codeNum -= 1;

            if (isItSigned)
                codeNum = (codeNum + 1) / 2 * ((codeNum % 2 == 0) ? -1 : 1);
            return codeNum;
        }
    }
}
