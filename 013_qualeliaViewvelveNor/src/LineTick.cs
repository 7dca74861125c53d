/*
 * Chooses tick spacing and label formats for a time axis and lists the tick times to draw.
 * TimeFormat covers spacings up to half a day and DateFormat covers spacings from one day up. Each
 * snaps a desired spacing to the nearest entry of its fixed ascending ladder. CalcTicks then walks
 * backward from the axis end in steps of that spacing. LineTick pairs a pixel position with its
 * label, and TickCollection holds separate date and time tick arrays, empty until filled.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.velveNor
{
    internal struct TimeFormat
    {
        static readonly TimeFormat[] supported;
        static TimeFormat()
        {
            // Ladder of tick spacings in ascending order, which the nearest-entry search depends
            // on, each with its label format; the first entries are raw TimeSpan ticks of 100 ns,
            // so 10 is one microsecond.
            supported = new TimeFormat[] {
                new TimeFormat(new TimeSpan(10), "HH:mm:ss.ffffff"),
                new TimeFormat(new TimeSpan(20), "HH:mm:ss.ffffff"),
                new TimeFormat(new TimeSpan(50), "HH:mm:ss.ffffff"),
                new TimeFormat(new TimeSpan(100), "HH:mm:ss.fffff"),
                new TimeFormat(new TimeSpan(250), "HH:mm:ss.ffffff"),
                new TimeFormat(new TimeSpan(500), "HH:mm:ss.fffff"),
                new TimeFormat(new TimeSpan(1000), "HH:mm:ss.ffff"),
                new TimeFormat(new TimeSpan(2500), "HH:mm:ss.fffff"),
                new TimeFormat(new TimeSpan(5000), "HH:mm:ss.ffff"),
                new TimeFormat(new TimeSpan(10000), "HH:mm:ss.fff"),
                new TimeFormat(new TimeSpan(25000), "HH:mm:ss.ffff"),
                new TimeFormat(TimeSpan.FromMilliseconds(5), "HH:mm:ss.fff"),
                new TimeFormat(TimeSpan.FromMilliseconds(10), "HH:mm:ss.ff"),
                new TimeFormat(TimeSpan.FromMilliseconds(25), "HH:mm:ss.fff"),
                new TimeFormat(TimeSpan.FromMilliseconds(50), "HH:mm:ss.ff"),
                new TimeFormat(TimeSpan.FromMilliseconds(100), "HH:mm:ss.f"),
                new TimeFormat(TimeSpan.FromMilliseconds(250), "HH:mm:ss.ff"),
                new TimeFormat(TimeSpan.FromMilliseconds(500), "HH:mm:ss.f"),
                new TimeFormat(TimeSpan.FromSeconds(1), "HH:mm:ss"),
                new TimeFormat(TimeSpan.FromSeconds(2), "HH:mm:ss"),
                new TimeFormat(TimeSpan.FromSeconds(5), "HH:mm:ss"),
                new TimeFormat(TimeSpan.FromSeconds(15), "HH:mm:ss"),
                new TimeFormat(TimeSpan.FromSeconds(30), "HH:mm:ss"),
                new TimeFormat(TimeSpan.FromMinutes(1), "HH:mm"),
                new TimeFormat(TimeSpan.FromMinutes(2), "HH:mm"),
                new TimeFormat(TimeSpan.FromMinutes(5), "HH:mm"),
                new TimeFormat(TimeSpan.FromMinutes(15), "HH:mm"),
                new TimeFormat(TimeSpan.FromMinutes(30), "HH:mm"),
                new TimeFormat(TimeSpan.FromHours(1), "HH:mm"),
                new TimeFormat(TimeSpan.FromHours(2), "HH:mm"),
                new TimeFormat(TimeSpan.FromHours(4), "HH:mm"),
                new TimeFormat(TimeSpan.FromHours(6), "HH:mm"),
                new TimeFormat(TimeSpan.FromHours(8), "HH:mm"),
                new TimeFormat(TimeSpan.FromHours(12), "HH:mm")
            };
        }
        TimeFormat(TimeSpan tickSpan, string format)
        {
            this.format = format;
            this.tickSpan = tickSpan;
        }
        public TimeFormat(TimeSpan desiredTickSpan)
        {
            // Zero, or more than a day, leaves format empty and tickSpan zero, which makes
            // CalcTicks return no ticks.
            this.format = "";
            this.tickSpan = new TimeSpan(0);

            // 0 or more than a day?
            if (desiredTickSpan.Ticks == 0 || desiredTickSpan > TimeSpan.FromDays(1.0))
                return;

            // always return the first if smaller
            int i = 0;
            if (desiredTickSpan <= supported[0].tickSpan)
            {
                format = supported[0].format;
                tickSpan = supported[0].tickSpan;
            }
            else
            {
                // The loop stops at the first entry not smaller than the desired span, or at the
                // last entry. The closer of that entry and its predecessor is then chosen, with
                // ties going to the larger. Example: 3 s stops at 5 s; since 3 - 2 = 1 is less
                // than 5 - 3 = 2, 2 s is chosen.
                ++i;
                // keep going till larger than desiredTickSpan
                for ( ; i < supported.Length - 1 && desiredTickSpan > supported[i].tickSpan; ++i) ;

                if (desiredTickSpan - supported[i - 1].tickSpan < supported[i].tickSpan - desiredTickSpan)
                    --i;

                format = supported[i].format;
                tickSpan = supported[i].tickSpan;
            }
        }

        private readonly string format;
        private readonly TimeSpan tickSpan;

        public string Format
        {
            get { return format; }
        }

        public DateTime[] CalcTicks(DateTime dtMax, TimeSpan scaleSpan)
        {
            if (format == "")
                return new DateTime[0]; // return empty list

            // dtMax is rounded down to a multiple of tickSpan counted from DateTime.MinValue.
            // Ticks then step back until they fall below dtMax - scaleSpan, so the array is in
            // descending time order. Example: with 5 s spacing and dtMax 12.3 s past a minute, the
            // ticks are 10 s, 5 s, 0 s and so on.
            var points = new List<DateTime>();

            // modify bounds
            DateTime dtCurrent = dtMax - new TimeSpan(dtMax.Ticks % tickSpan.Ticks);
            DateTime dtMin = dtMax - scaleSpan;

            while (dtCurrent >= dtMin)
            {
                points.Add(dtCurrent);
                dtCurrent -= tickSpan;
            }

            return points.ToArray();
        }
    }

    internal struct DateFormat
    {
        static readonly DateFormat[] supported;
        static DateFormat()
        {
            supported = new DateFormat[] {
                new DateFormat(TimeSpan.FromDays(1), "d", "dd/MM"),
                new DateFormat(TimeSpan.FromDays(2), "d", "dd/MM"),
                new DateFormat(TimeSpan.FromDays(4), "d", "dd/MM"),
                new DateFormat(TimeSpan.FromDays(8), "d", "dd/MM"),
                new DateFormat(TimeSpan.FromDays(16), "d", "dd/MM"),
                new DateFormat(TimeSpan.FromDays(30.436875), "MMM yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(91.310625), "MMM yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(182.62125), "MMM yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(365.2425), "yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(730.485), "yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(1826.2125), "yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(3652.425), "yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(9131.0625), "yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(18262.125), "yyyy", "dd/MM/yyyy"),
                new DateFormat(TimeSpan.FromDays(36524.25), "yyyy", "dd/MM/yyyy")
            };
        }
        DateFormat(TimeSpan tickSpan, string format, string popupformat)
        {
            this.format = format;
            this.tickSpan = tickSpan;
            this.popupformat = popupformat;
        }
        public DateFormat(TimeSpan desiredTickSpan)
        {
            // There is no empty case: any span up to one day, including zero, maps to the first
            // entry, and larger spans use the same nearest-entry search as TimeFormat.
            int i = 0;

            // always return the first if smaller
            if (desiredTickSpan <= supported[0].tickSpan)
            {
                format = supported[0].format;
                tickSpan = supported[0].tickSpan;
                popupformat = supported[0].popupformat;
                return;
            }

            ++i;
            // keep going till larger than desiredTickSpan
            for (; i < supported.Length - 1 && desiredTickSpan > supported[i].tickSpan; ++i) ;

            if (desiredTickSpan - supported[i - 1].tickSpan < supported[i].tickSpan - desiredTickSpan)
                --i;

            format = supported[i].format;
            tickSpan = supported[i].tickSpan;
            popupformat = supported[i].popupformat;
        }

        private readonly string format;
        private readonly string popupformat;
        private readonly TimeSpan tickSpan;

        public string Format
        {
            get { return format; }
        }

        public string PopupFormat
        {
            get { return popupformat; }
        }

        /// <summary>
        /// For month labels a tick moves to the first of its month, or to the first of the next
        /// month after day 15. For year labels it moves to the first of its year, or of the next
        /// year after month 6. Other formats pass through unchanged. Example: day 20 of month 12
        /// becomes day 1 of month 1 of the next year.
        /// </summary>
        private DateTime Process(DateTime dt)
        {
            // process dt
            if (format == "MMM yyyy")
            {
                if (dt.Day > 15)
                {
                    if (dt.Month == 12)
                        dt = new DateTime(dt.Year + 1, 1, 1);
                    else
                        dt = new DateTime(dt.Year, dt.Month + 1, 1);
                }
                else
                    dt = new DateTime(dt.Year, dt.Month, 1);
            }
            else if (format == "yyyy")
            {
                if (dt.Month > 6)
                    dt = new DateTime(dt.Year + 1, 1, 1);
                else
                    dt = new DateTime(dt.Year, 1, 1);
            }

            return dt;
        }

        public DateTime[] CalcTicks(DateTime dtMax, TimeSpan scaleSpan)
        {
            // Ticks are aligned as in TimeFormat and then snapped by Process, so month and year
            // ticks land on calendar starts even though the raw steps have fixed lengths.
            var points = new List<DateTime>();
            // modify bounds
            DateTime dtCurrent = dtMax - new TimeSpan(dtMax.Ticks % tickSpan.Ticks);
            // When the scale reaches back to the start of the DateTime range, dtMin is kept at one
            // tick instead, so the subtraction never goes below it.
            DateTime dtMin = dtMax.Ticks > scaleSpan.Ticks ? 
                dtMax - scaleSpan : new DateTime(1);

            if (dtMin == DateTime.MinValue)
                dtMin = new DateTime(1);

            while (dtCurrent >= dtMin)
            {
                points.Add(Process(dtCurrent));
                dtCurrent -= tickSpan;
            }

            // if empty, add the first pixel
            if (points.Count == 0)
                points.Add(dtMin);

            // The result always holds at least one tick: when no step fell in range, dtMin alone
            // was added.
            return points.ToArray();
        }
    }

    /// <summary>
    /// A tick label and the pixel x where it is drawn.
    /// </summary>
    internal struct LineTick
    {
        public int pixel;
        public string text;
        public LineTick(int pixel, string text)
        {
            this.pixel = pixel;
            this.text = text;
        }
    }

    /// <summary>
    /// Date and time ticks are kept apart, and both start as empty arrays rather than null.
    /// </summary>
    internal class TickCollection
    {
        public LineTick[] DateTicks;
        public LineTick[] TimeTicks;

        public TickCollection()
        {
            DateTicks = new LineTick[0];
            TimeTicks = new LineTick[0];
        }
    }
}
