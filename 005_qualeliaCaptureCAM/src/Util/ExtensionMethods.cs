/*
 * Extension helpers used across the UI. They cover exception reporting through the logger and an
 * error dialog, small string and control lookups, lock acquisition through Locker, cross-thread
 * calls on forms, range clamping for spin edits and track bars, and deep copying of lists. The
 * public SafeInvoke overloads share a private core. It takes the form's InvokeLock for up to 500
 * ms, checks the form's state, queues the delegate with BeginInvoke and, when asked to wait,
 * collects the result with EndInvoke. The CheckSpinValue overloads read bounds from a control, a
 * tuple or a two-element array, and each ends in the int or double overload that does the
 * clamping.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.CaptureCAM.Utility.Forms;
using System.Linq;

namespace qualelia.CaptureCAM.Util
{
    
    public static class ExtensionMethods
    {

        /// <summary>
        /// Show error form for any exception
        /// </summary>
        public static void HandleWithErrorForm(this Exception ex, string localizedMessage, string messageFormat, params object[] args)
        {
            // A null exception produces neither a log entry nor a dialog.
            if (ex == null)
                return;
            // When the formatted detail text is empty, only the exception is logged. The dialog is
            // shown in either case, owned by Program.Base.
            string detailMessage = Logging.FormatMessage(messageFormat, args);
            if (!string.IsNullOrEmpty(detailMessage))
                qualeliaLogger.Log(ex, detailMessage);
            else
                qualeliaLogger.Log(ex);
            DialogForm.ShowException(Program.Base, localizedMessage, ex, detailMessage);
        }

        /// <summary>
        /// Count occurrences of char in string 
        /// </summary>
        public static int CountCharOccurences(this string input, char chrToFind)
        {
            int iOccurences = 0;

            // A null or empty input, or char.MinValue as the search character, gives 0. Example:
            // "a,b,c" with ',' gives 2.
            if (!string.IsNullOrEmpty(input) && chrToFind != char.MinValue)
            {
                for (int i = 0; i < input.Length; i++)
                    if (input[i] == chrToFind)
                        iOccurences++;
            }
            return iOccurences;
        }

        /// <summary>
        /// Returns string representation of exception including inner exceptions
        /// </summary>
        public static string GetFullExceptionMessage(this Exception ex)
        {
            if (ex == null)
                return string.Empty;

            // Messages are joined outermost first with CRLF. Example: an outer "A" wrapping an
            // inner "B" gives "A\r\nB"; a null Message contributes an empty line.
            string sOut = ex.Message ?? string.Empty;
            if (ex.InnerException != null)
                sOut += "\r\n" + GetFullExceptionMessage(ex.InnerException);

            return sOut;
        }

        /// <summary>
        /// Follows ActiveControl down through nested containers and returns the deepest focused
        /// control. If a nested container has no active control, the result is null rather than
        /// that container.
        /// </summary>
        public static Control GetActiveControl(this IContainerControl control)
        {
            if (control == null)
                return null;

            Control subcontrol = control.ActiveControl;
            if (subcontrol == null)
                return null;

            IContainerControl subcontainer = subcontrol as IContainerControl;
            if (subcontainer == null)
                return subcontrol;

            return GetActiveControl(subcontainer);
        }
        /// <summary>
        /// Locks the object (see Locker); the lock is released when the result is disposed.
        /// </summary>
        public static Locker AcquireLock(this object locker)
        {
            return Locker.AcquireLock(locker);
        }

        #region SafeInvoker

        /// <summary>
        /// Outcomes: bIsInvoked false means the caller is already on the form's thread and must run
        /// the method itself. bIsDisposed true means the form is disposed or disposing. Every other
        /// early exit reports bIsInvoked true with a null result, so the caller treats the call as
        /// handled.
        /// </summary>
        private static object SafeInvoke(this IFormInvoker frm, bool waitForFinish, Delegate method, out bool bIsDisposed, out bool bIsInvoked, params object[] args)
        {
            object invoker = frm?.InvokeLock;
            if (invoker == null)
            {
                bIsDisposed = false;
                bIsInvoked = true;
                return null;
            }
            string formname = null;
            IAsyncResult iAsyncResult = null;
            // The lock is held only while the form's state is checked and the call is queued.
            // EndInvoke runs after the using block has released it.
            using (Locker l = Locker.AcquireLock(invoker, 500))
            {
                if (!l.LockAcquired)
                {
                    bIsDisposed = false;
                    bIsInvoked = true;
                    return null;
                }
                // The form and its lock are checked again under the lock, because they may have
                // changed since the first read.
                if (frm == null || method == null || frm.FormObject == null || frm.InvokeLock == null)
                {
                    bIsDisposed = false;
                    bIsInvoked = true;
                    return null;
                }
                formname = frm.FormName;
                if (frm.FormObject.IsDisposed || frm.FormObject.Disposing)
                {
                    bIsDisposed = true;
                    bIsInvoked = true;
                    return null;
                }
                // The caller is already on the form's thread, so nothing is queued.
                if (!frm.FormObject.InvokeRequired)
                {
                    bIsDisposed = false;
                    bIsInvoked = false;
                    return null;
                }

                bIsInvoked = true;
                try
                {
                    iAsyncResult = frm.FormObject.BeginInvoke(method, args);
                    bIsDisposed = false;
                    if (!waitForFinish)
                        return null;
                }
                catch (Exception e)
                {
                    // A failing BeginInvoke is logged without a dialog and leaves bIsInvoked true,
                    // so the caller gets null and does not run the method itself.
                    Logging.HandleSilent(e, "{0} SafeInvoke", frm.FormName);
                    bIsDisposed = false;
                    return null;
                }
            }

            if (iAsyncResult != null)
            {
                try
                {
                    return frm.FormObject.EndInvoke(iAsyncResult);
                }
                catch (Exception e)
                { Logging.HandleSilent(e, "{0} SafeInvoke", formname); return null; }
            }
            return null;
        }

        /// <summary>
        /// Waits for the delegate to finish and returns its result, or null on any early exit or
        /// failure.
        /// </summary>
        public static object SafeInvoke(this IFormInvoker frm, Delegate method, out bool bIsInvoked, params object[] args)
        {
            bool bIsDisposed;
            return frm.SafeInvoke(true, method, out bIsDisposed, out bIsInvoked, args);
        }

        /// <summary>
        /// Returns defaultValue when the form is disposed, when the call was not invoked, when the
        /// result is null, or when the result is not a T. On bIsInvoked false the caller must still
        /// run the method directly.
        /// </summary>
        public static T SafeInvoke<T>(this IFormInvoker frm, T defaultValue, Delegate method, out bool bIsDisposed, out bool bIsInvoked, params object[] args)
        {
            object objReturn = frm.SafeInvoke(true, method, out bIsDisposed, out bIsInvoked, args);
            if (bIsDisposed || !bIsInvoked)
                return defaultValue;
            if (objReturn == null)
                return defaultValue;

            try
            {
                return (T)objReturn;
            }
            catch (Exception e)
            {
                Logging.HandleSilent(e, "Error during casting object type {0} to type {1}",
                    objReturn.GetType(), typeof(T));
                return defaultValue;
            }
        }

        #endregion

        #region CheckSpinValue

        public static double CheckSpinValue(this double value, SpinEdit se)
        {
            if (se == null)
                return value;
            // The SpinEdit bounds are decimals and are converted to the value's type before
            // clamping.
            double max = (double)se.Properties.MaxValue;
            double min = (double)se.Properties.MinValue;

            return value.CheckSpinValue(min, max);
        }

        public static int CheckSpinValue(this int value, SpinEdit se)
        {
            if (se == null)
                return value;
            int max = (int)se.Properties.MaxValue;
            int min = (int)se.Properties.MinValue;

            return value.CheckSpinValue(min, max);
        }

        public static int CheckSpinValue(this int value, Tuple<decimal, decimal> tuple)
        {
            if (tuple == null)
                return value;
            // The decimal-to-int cast truncates toward zero, so a bound of 2.9 becomes 2. The
            // bounds may be given in either order.
            int iFirstValue = (int)tuple.Item1;
            int iSecondValue = (int)tuple.Item2;
            if (iFirstValue > iSecondValue)
            {
                int tmp = iFirstValue;
                iFirstValue = iSecondValue;
                iSecondValue = tmp;
            }
            return value.CheckSpinValue(iFirstValue, iSecondValue);
        }

        public static int CheckSpinValue(this int value, Tuple<int, int> tuple)
        {
            if (tuple == null)
                return value;
            int iFirstValue = (int)tuple.Item1;
            int iSecondValue = (int)tuple.Item2;
            if (iFirstValue > iSecondValue)
            {
                int tmp = iFirstValue;
                iFirstValue = iSecondValue;
                iSecondValue = tmp;
            }
            return value.CheckSpinValue(iFirstValue, iSecondValue);
        }

        public static int CheckSpinValue(this int value, int[] MinMax)
        {
            // Any array that does not have exactly two elements leaves the value unchanged.
            if (MinMax == null || MinMax.Length != 2)
                return value;
            int iFirstValue = (int)MinMax[0];
            int iSecondValue = (int)MinMax[1];
            if (iFirstValue > iSecondValue)
            {
                int tmp = iFirstValue;
                iFirstValue = iSecondValue;
                iSecondValue = tmp;
            }
            return value.CheckSpinValue(iFirstValue, iSecondValue);
        }

        public static double CheckSpinValue(this double value, double[] MinMax)
        {
            if (MinMax == null || MinMax.Length != 2)
                return value;
            double iFirstValue = (double)MinMax[0];
            double iSecondValue = (double)MinMax[1];
            if (iFirstValue > iSecondValue)
            {
                double tmp = iFirstValue;
                iFirstValue = iSecondValue;
                iSecondValue = tmp;
            }
            return value.CheckSpinValue(iFirstValue, iSecondValue);
        }

        /// <summary>
        /// With a min above zero, clamps the absolute value and keeps the sign (a negative value
        /// marks a setting switched off, e.g. the storage's day limit), e.g. with range 1..10, -15
        /// becomes -10 and -3 becomes -3. With a min of zero or below, the value itself is clamped,
        /// e.g. with range 0..10, -3 becomes 0.
        /// </summary>
        public static int CheckSpinValue(this int value, int min, int max)
        {
            int sign = 1;
            if (value < 0 && min > 0)
            {
                sign = -1;
                value = (-1) * value;
            }
            if (value > max)
                return (max * sign);
            if (value < min)
                return (min * sign);
            return (value * sign);
        }

        /// <summary>
        /// Uses the same rule as the int overload. Example with range 0.5..2: -3.0 gives sign -1
        /// and value 3.0, which is above 2, so the result is -2.0.
        /// </summary>
        public static double CheckSpinValue(this double value, double min, double max)
        {
            int sign = 1;
            if (value < 0 && min > 0)
            {
                sign = -1;
                value = (-1) * value;
            }
            if (value > max)
                return (max * sign);
            if (value < min)
                return (min * sign);
            return (value * sign);
        }

        public static int CheckSpinValue(this int value, TrackBarControl tb)
        {
            if (tb == null)
                return value;
            // Uses the track bar's Minimum and Maximum as the range.
            int max = tb.Properties.Maximum;
            int min = tb.Properties.Minimum;

            return value.CheckSpinValue(min, max);
        }

        #endregion


        /// <summary>
        /// Deep clone a List of ICloneable items
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listToClone"></param>
        /// <returns></returns>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            // Returns a new List<T> holding each item's Clone result cast to T. A null list or a
            // null item makes the call throw.
            return listToClone.Select(item =>
            {
                return (T)item.Clone();
            }).ToList();
        }
    }

}
