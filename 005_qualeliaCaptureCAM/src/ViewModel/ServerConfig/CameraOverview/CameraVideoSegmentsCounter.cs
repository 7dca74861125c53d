/*
 * Tallies video segments of four kinds (locked, protected, continuous, free) for one camera and
 * reports each as a percentage of the total. UpdateCounter adds to the running totals, Reset
 * zeroes them, and the indexer converts them to percentages. Static lookups give each kind's fill
 * colour, text colour and legend text. CompareTo orders counters by their totals, starting with
 * free.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview
{
    public class CameraVideoSegmentsCounter : IComparable<CameraVideoSegmentsCounter>
    {
        /// <summary>
        /// EnumStart and EnumEnd only bound the real kinds. UpdateCounter ignores them, the indexer
        /// returns 0 for them, and the lookups give their fallback values.
        /// </summary>
        public enum SegmentType
        {
            EnumStart,
            Locked,
            Protected,
            Continuous,
            Free,
            EnumEnd
        }

        #region Fields
        private int totalFree;
        private int totalLocked;
        private int totalProtected;
        private int totalContinuous;
        #endregion

        #region CTor

        public CameraVideoSegmentsCounter()
        {
            Reset();
        }

        /// <summary>
        /// Copies the four totals; a null source gives a zeroed counter.
        /// </summary>
        public CameraVideoSegmentsCounter(CameraVideoSegmentsCounter org)
        {
            if (org == null)
            {
                Reset();
                return;
            }

            totalFree = org.totalFree;
            totalLocked = org.totalLocked;
            totalProtected = org.totalProtected;
            totalContinuous = org.totalContinuous;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// amount is added as given, so a negative amount lowers the total.
        /// </summary>
        public void UpdateCounter(SegmentType type, int amount)
        {
            switch (type)
            {
                case SegmentType.Locked:
                    totalLocked += amount;
                    break;
                case SegmentType.Protected:
                    totalProtected += amount;
                    break;
                case SegmentType.Continuous:
                    totalContinuous += amount;
                    break;
                case SegmentType.Free:
                    totalFree += amount;
                    break;
            }
        }

        public void Reset()
        {
            totalFree = 0;
            totalLocked = 0;
            totalProtected = 0;
            totalContinuous = 0;
        }
        #endregion

        #region Public Properties
        // [] operator for quick indexing
        public double this[SegmentType type]
        {
            get
            {
                // With no segments every kind reports 0, which avoids a division by zero.
                var totals = totalFree + totalLocked + totalProtected + totalContinuous;
                if (totals == 0.0)
                    return 0.0;

                // Dividing a count by one hundredth of the total gives its percentage. Example: 25
                // locked out of 200 gives 200 / 100 = 2, then 25 / 2 = 12.5.
                var MagicConst = totals / 100.0; // fraction of 1 percent

                double percent;
                switch (type)
                {
                    case SegmentType.Locked:
                        percent = totalLocked / MagicConst;
                        break;
                    case SegmentType.Protected:
                        percent = totalProtected / MagicConst;
                        break;
                    case SegmentType.Continuous:
                        percent = totalContinuous / MagicConst;
                        break;
                    case SegmentType.Free:
                        percent = totalFree / MagicConst;
                        break;
                    default:
                        percent = 0.0;
                        break;
                }
                // Rounds to one decimal with Math.Round's default to-even midpoint rule, so 1 of 3
                // gives 33.333… → 33.3. The four results need not add up to exactly 100.
                return Math.Round(percent, 1);
            }
        }

        private static Dictionary<SegmentType, Color> segmentColors = new Dictionary<SegmentType, Color>()
        {
            { SegmentType.Locked, Utility.FormSkinManager.QualeliaColors.Blue },
            { SegmentType.Protected, Utility.FormSkinManager.QualeliaColors.Green },
            { SegmentType.Continuous, Utility.FormSkinManager.QualeliaColors.Orange },
            { SegmentType.Free, Color.White }
        };

        /// <summary>
        /// Kinds without an entry get Transparent.
        /// </summary>
        public static Color GetColor(SegmentType type)
        {
            Color tmpColor = Color.Empty;
            if (segmentColors.TryGetValue(type, out tmpColor))
                return tmpColor;
            return Color.Transparent;
        }

        private static Dictionary<SegmentType, Color> segmentTextColors = new Dictionary<SegmentType, Color>()
        {
            { SegmentType.Locked, Utility.FormSkinManager.QualeliaColors.Blue },
            { SegmentType.Protected, Utility.FormSkinManager.QualeliaColors.Green },
            { SegmentType.Continuous, Utility.FormSkinManager.QualeliaColors.Orange },
            { SegmentType.Free, Utility.FormSkinManager.DefaultColors.ForeGroundDark }
        };

        /// <summary>
        /// Uses the same palette except that free text gets the dark foreground colour instead of
        /// white; unknown kinds get Black.
        /// </summary>
        public static Color GetTextColor(SegmentType type)
        {
            Color tmpColor = Color.Empty;
            if (segmentTextColors.TryGetValue(type, out tmpColor))
                return tmpColor;
            return Color.Black;
        }

        private static Dictionary<SegmentType, string> segmentTexts = new Dictionary<SegmentType, string>()
        {
            { SegmentType.Locked, Properties.Resources.CameraStatus_LegendLockedVideo },
            { SegmentType.Protected, Properties.Resources.CameraStatus_LegendProtectedVideo },
            { SegmentType.Continuous, Properties.Resources.CameraStatus_LegendContinuousVideo },
            { SegmentType.Free, Properties.Resources.CameraStatus_LegendFreeVideo }
        };

        /// <summary>
        /// Kinds without an entry give the empty string.
        /// </summary>
        public static string GetText(SegmentType type)
        {
            string tmpText = string.Empty;
            if (segmentTexts.TryGetValue(type, out tmpText))
                return tmpText;
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Compares totals in the order free, locked, protected, continuous, and the first
        /// difference decides. Any counter sorts after null.
        /// </summary>
        public int CompareTo(CameraVideoSegmentsCounter other)
        {
            if (other == null)
                return 1;

            int result = 0;
            if ((result = totalFree.CompareTo(other.totalFree)) != 0)
                return result;

            if ((result = totalLocked.CompareTo(other.totalLocked)) != 0)
                return result;

            if ((result = totalProtected.CompareTo(other.totalProtected)) != 0)
                return result;

            result = totalContinuous.CompareTo(other.totalContinuous);

            return result;
        }
    }
}
