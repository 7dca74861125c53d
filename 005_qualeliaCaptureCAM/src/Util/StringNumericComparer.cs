/*
 * Orders strings naturally. Nulls come first, then empty strings, then strings starting with a
 * symbol before those starting with a letter or digit. Letters compare case-insensitively, other
 * characters compare by code, and runs of digits compare by numeric value. A digit at a position
 * sorts before a letter or symbol there. A string that is a prefix of the other sorts first.
 * Results are character differences or -1/1, not only -1/0/1.
 */
using System.Collections.Generic;

namespace qualelia.CaptureCAM.Util
{
    public class StringNumericComparer : IComparer<string>
    {
        public int Compare(string s1, string s2)
        {
            // Nulls sort before everything, and empty strings sort before non-empty ones.
            if(s1 == null && s2 == null)
                return 0;
            if (s1 == null)
                return -1;
            if (s2 == null)
                return 1;
            if (s1.Length == 0 && s2.Length == 0)
                return 0;
            if (s1.Length == 0)
                return -1;
            if (s2.Length == 0)
                return 1;

            //check if they start with digit/char
            bool bSymbFirst_1 = char.IsLetterOrDigit(s1, 0);
            bool bSymbFirst_2 = char.IsLetterOrDigit(s2, 0);
            // Example: "_x" sorts before "a", whatever follows.
            if (bSymbFirst_1 && !bSymbFirst_2)
                return 1;
            if (!bSymbFirst_1 && bSymbFirst_2)
                return -1;

            int limit1 = 0, limit2 = 0, chRes = 0;
            do
            {
                bool bIsDigit_1 = char.IsDigit(s1, limit1);
                bool bIsDigit_2 = char.IsDigit(s2, limit2);
                if (!bIsDigit_1 && !bIsDigit_2)
                {
                    //moving in comparions
                    bool bIsLetter_1 = char.IsLetter(s1, limit1);
                    bool bIsLetter_2 = char.IsLetter(s2, limit2);
                    // Two letters compare case-insensitively, so "a" and "A" are equal here. Two
                    // non-letters compare by code; a letter sorts after a non-letter.
                    if ((bIsLetter_1 && bIsLetter_2) || (!bIsLetter_1 && !bIsLetter_2))
                    {
                        if (bIsLetter_1 && bIsLetter_2)
                            chRes = char.ToLower(s1[limit1]) - char.ToLower(s2[limit2]);
                        else
                            chRes = s1[limit1] - s2[limit2];

                        if (chRes != 0)
                            return chRes;
                    }
                    else if (bIsLetter_1 && !bIsLetter_2)
                        return 1;
                    else if (!bIsLetter_1 && bIsLetter_2)
                        return -1;
                }
                else if (bIsDigit_1 && bIsDigit_2)
                {
                    // CompareNum moves limit1 and limit2 to the last digit of each run, so the
                    // increment below steps past the whole number.
                    chRes = CompareNum(s1, ref limit1, s2, ref limit2);
                    if (chRes != 0)
                        return chRes;
                }
                else if (bIsDigit_1)
                    return -1;
                else if (bIsDigit_2)
                    return 1;
              
                limit1++; limit2++;
                // When the strings agree up to the end of one of them, the shorter one sorts
                // first.
                if (limit1 >= s1.Length && limit2 >= s2.Length)
                    return 0;
                else if (limit1 >= s1.Length)
                    return -1;
            }
            while (limit2 < s2.Length);
            return 1;
        }

        /// <summary>
        /// Compares two digit runs by value and moves both indexes to the last digit of their runs.
        /// Example: "9" vs "10" gives significant lengths 1 and 2, so -1. For "007" vs "7" the
        /// values are equal and the tie-break puts "007" first.
        /// </summary>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            int nzStart1 = i1, nzStart2 = i2; // nz = non zero
            int end1 = i1, end2 = i2;

            ScanNumEnd(s1, i1, out end1, out nzStart1);
            ScanNumEnd(s2, i2, out end2, out nzStart2);
            int start1 = i1; i1 = end1 - 1;
            int start2 = i2; i2 = end2 - 1;


            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;
            if (nzLength1 < nzLength2)
                return -1;
            if (nzLength1 > nzLength2)
                return 1;

            // Both runs have the same number of significant digits here, so j stays in range while
            // i walks to the last digit.
            for (int i = nzStart1, j = nzStart2; i <= i1; i++, j++)
            {
                int result = s1[i] - s2[j];
                if (result != 0)
                    return result;
            }

            // Equal values are ordered by total run length, so the run with more leading zeros
            // sorts first.
            int length1 = end1 - start1;
            int length2 = end2 - start2;
            if (length1 == length2)
                return 0;
            if (length1 > length2)
                return -1;
            return 1;
        }

        /// <summary>
        /// end is exclusive. nzStart is the first non-zero digit, or end when the run is all zeros.
        /// Example: "00120" starting at 0 gives nzStart 2 and end 5; zeros after the first non-zero
        /// digit are not skipped.
        /// </summary>
        private static void ScanNumEnd(string s, int start, out int end, out int nzStart)
        {
            nzStart = start;
            end = start;
            bool countZeros = true;
            while (char.IsDigit(s, end))
            {
                if (countZeros && s[end] == '0')
                    nzStart++;
                else
                    countZeros = false;
                end++;
                if (end >= s.Length)
                    break;
            }

        }

    }
}
