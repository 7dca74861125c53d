/*
 * Adapts two DevExpress ribbon edit items to the application's commander interfaces: a date/time
 * picker item that hands every picker command to a TimePickerCommander, and a playback speed
 * slider. The slider maps integer track positions to speeds through a list of trackbar items,
 * where each Value is a position and each Tag holds a speed, and it interpolates linearly between
 * neighbouring entries. SetSpeedCollection has to run first because it sets the speed and position
 * limits; until then ChangeSpeed forces speed 0. Speed, currSliderValue and Item.EditValue are
 * kept in step: setting a speed recomputes the position, and moving the position recomputes the
 * speed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    public class DevExpressRibbonDateEditItem : DevExpressRibbonItem<BarEditItem>, IDatetimePickerCommander
    {
        private TimePickerCommander commander;

        public DevExpressRibbonDateEditItem(BarEditItem item, string caption, ICamViewRibbonItem groupItem, Func<Control> getPickerFunc, 
            Func<bool> pickerSetFocusHandler, Action pickerValueUpdatedHandler, int barItemId)
            : base(item, caption, groupItem, barItemId)
        {
            // The commander does all the picker work; this item forwards the three commander calls
            // to it and disposes it together with the item.
            commander = new TimePickerCommander(getPickerFunc, pickerSetFocusHandler, pickerValueUpdatedHandler, false);
        }

        public void FocusNextPickerPart()
        {
            commander.FocusNextPickerPart();
        }

        public void ProcessNewValue()
        {
            commander.ProcessNewValue();
        }

        public void SendKeyboardInputToPicker(int number)
        {
            commander.SendKeyboardInputToPicker(number);
        }

        public override void Dispose()
        {
            if (commander != null)
                commander.Dispose();
            base.Dispose();
        }
    }

    public class DevExpressRibbonSpeedslider : DevExpressRibbonItem<BarEditItem>, ISpeedCommander
    {
        ICamViewRibbonSpeedSliderProps props;
        double _speed;
        public void BeforeShowValueToolTip(object sender, DevExpress.XtraEditors.TrackBarValueToolTipEventArgs e)
        {
            // The tooltip pairs the localized play speed label with the current Speed and an "x"
            // suffix, so speed 2 shows as "... = 2x".
            e.ShowArgs.ToolTip = string.Format("{0} = {1}x", global::qualelia.View.velveNor.Properties.Resources.PlaySpeed, Speed);
        }
        /// <summary>
        /// NaN means the limit is not set yet; the Speed setter then skips clamping, and
        /// ChangeSpeed falls back to speed 0, until SetSpeedCollection reads both limits from the
        /// list.
        /// </summary>
        double minSpeed = double.NaN;
        double maxSpeed = double.NaN;
        /// <summary>
        /// These stay 0 until SetSpeedCollection runs, so before then Increase and Decrease clamp
        /// every step back to position 0.
        /// </summary>
        int minSliderValue;
        int maxSliderValue;
        public double Speed
        {
            get
            {
                return _speed;
            }
            private set
            {
                // Out-of-range values are clamped, not rejected: with limits -16 and 16, a value
                // of 20 stores 16. An equal value skips the write.
                if (_speed != value)
                {
                    if (!Double.IsNaN(minSpeed) && value < minSpeed)
                    {
                        _speed = minSpeed;
                    }
                    else if (!double.IsNaN(maxSpeed) && value > maxSpeed)
                    {
                        _speed = maxSpeed;
                    }
                    else
                        _speed = value;
                }
            }
        }

        List<CamviewRibbonTrackbarItem> speedCollection;

        #region Init

        public DevExpressRibbonSpeedslider(BarEditItem item, string caption, ICamViewRibbonItem groupItem, ICamViewRibbonSpeedSliderProps speedprops)
            : base(item, caption, groupItem, speedprops.BarItemId)
        {
            if (speedprops == null)
                throw new Exception("Unreferenced DevExpressRibbonSpeedslider passed");
            props = speedprops;
        }


        #endregion

        #region Functions
        public void ChangeSpeed(double fraction, bool bForward)
        {
            // A zero fraction or a slider without limits stops at speed 0, and SetSpeed(double)
            // moves currSliderValue to the position that matches, which is then shown.
            if (fraction == 0 || speedCollection == null || Double.IsNaN(minSpeed) || Double.IsNaN(maxSpeed))
            {
                SetSpeed(0.0);
                Item.EditValue = currSliderValue;
            }
            else
            {
                // The sign of fraction is dropped and it is capped at 1, so only bForward sets the
                // direction: with maxSpeed 16, fraction -0.5 forward gives 8, and fraction 3
                // backward gives minSpeed itself.
                if (fraction < 0)
                    fraction = Math.Abs(fraction);
                if (fraction > 1)
                    fraction = 1;
                if (bForward)
                {
                    SetSpeed(fraction * maxSpeed);
                }
                else
                {
                    SetSpeed(fraction * minSpeed);
                }
                Item.EditValue = currSliderValue;
            }

            RaiseEditValueChanged(Speed);
        }

        int currSliderValue;
        int prevCurrSliderValueOnSliderChange;

        public bool Increase()
        {
            // Position 0 is skipped in both directions, so stepping up from -1 lands on 1. The
            // result is clamped to the list's first or last position.
            currSliderValue++;
            if (currSliderValue == 0)
                currSliderValue++;
            if (currSliderValue > maxSliderValue)
                currSliderValue = maxSliderValue;
            prevCurrSliderValueOnSliderChange = currSliderValue;

            RaiseSpeedChangedToTarget();
            return true;
        }

        public bool Decrease()
        {
            currSliderValue--;
            if (currSliderValue == 0)
                currSliderValue--;
            if (currSliderValue < minSliderValue)
                currSliderValue = minSliderValue;
            prevCurrSliderValueOnSliderChange = currSliderValue;
            RaiseSpeedChangedToTarget();
            return true;
        }

        private void RaiseSpeedChangedToTarget()
        {
            // currSliderValue is an int, so this calls the private SetSpeed(int), which derives
            // the speed from the position. The public double overload would instead move the
            // slider to match a speed.
            SetSpeed(currSliderValue);
            Item.EditValue = currSliderValue;
            RaiseEditValueChanged(Speed);
        }

        public void SetSpeed(double speed)
        {
            Speed = speed;
            SetSliderValue();
        }

        public void DetachEvents()
        {
        }

        public double MaxSpeed
        {
            get { return maxSpeed; }
        }
        #endregion

        public void SetSpeedCollection(List<CamviewRibbonTrackbarItem> speeds)
        {
            // A null list is ignored and the previous one is kept. If the first or last Tag is
            // null, the list is stored but the limits stay unchanged. The first and last entries
            // give the minimum and maximum, so the list is expected in ascending order.
            if (speeds == null)
                return;

            this.speedCollection = speeds;

            if (speedCollection != null && speedCollection.Count > 0 && speedCollection[0].Tag != null && speedCollection[speedCollection.Count - 1].Tag != null)
            {
                double d1;
                double d2;
                // If a Tag cannot be parsed, TryParse writes 0, and that limit becomes 0.
                double.TryParse(speedCollection[0].Tag.ToString(), out d1);
                double.TryParse(speedCollection[speedCollection.Count - 1].Tag.ToString(), out d2);
                minSpeed = d1;
                maxSpeed = d2;
                minSliderValue = speedCollection[0].Value;
                maxSliderValue = speedCollection[speedCollection.Count - 1].Value;
            }
        }

        public double OnSliderValueChanged(object editValue)
        {
            int val = 0;
            // Unreadable input returns 0 and leaves the stored position and speed untouched.
            if (editValue == null || !int.TryParse(editValue.ToString(), out val))
                return 0;

            // Position 0 is not a speed step, so it becomes the first step on the side opposite
            // the current position: coming from 2 it becomes -1, coming from -3 it becomes 1.
            if (val == 0)
                val = (currSliderValue > 0) ? -1 : 1;

            prevCurrSliderValueOnSliderChange = currSliderValue;
            currSliderValue = val;
            if (currSliderValue < minSliderValue)
                currSliderValue = minSliderValue;
            else if (currSliderValue > maxSliderValue)
                currSliderValue = maxSliderValue;

            // Unlike Increase and Decrease, this path neither writes Item.EditValue nor raises the
            // change event; the caller gets the new speed as the return value.
            SetSpeed(currSliderValue);
            return Speed;

        }

        /// <summary>
        /// Takes the first entry whose position is above sliderValue and interpolates from the
        /// entry before it. With TickFrequence 2 and entries (position 2, speed 1) and (position 4,
        /// speed 2), slider 3 gives fraction (2-1)/2 = 0.5 and speed 1 + (3-2)*0.5 = 1.5. The step
        /// divides by TickFrequence, so neighbouring entries are expected to lie TickFrequence
        /// positions apart.
        /// </summary>
        private void SetSpeed(int sliderValue)
        {
            if (speedCollection == null)
                return;

            bool wasSet = false;
            for (int i = 0; i < speedCollection.Count; i++)
            {
                if (sliderValue < speedCollection[i].Value)
                {
                    double minValue;
                    double maxValue;
                    // A position below the first entry takes the first entry's speed.
                    if (i == 0 && speedCollection[i].Tag != null && double.TryParse(speedCollection[i].Tag.ToString(), out maxValue))
                    {
                        Speed = maxValue;
                    }
                    else if (i > 0 && speedCollection[i - 1].Tag != null && double.TryParse(speedCollection[i - 1].Tag.ToString(), out minValue) && speedCollection[i].Tag != null && double.TryParse(speedCollection[i].Tag.ToString(), out maxValue))
                    {
                        double fraction = (maxValue - minValue) / props.TickFrequence;
                        double addition = (sliderValue - speedCollection[i - 1].Value) * fraction;
                        Speed = minValue + addition;
                    }
                    // The loop stops at the first higher entry even if its Tag failed to parse,
                    // and Speed then stays unchanged.
                    wasSet = true;
                    break;
                }
            }

            double val;
            // A position at or past the last entry takes the last entry's speed.
            if (!wasSet)
            {
                if (speedCollection.Count > 0)
                    if (speedCollection[speedCollection.Count - 1].Tag != null && double.TryParse(speedCollection[speedCollection.Count - 1].Tag.ToString(), out val))
                        Speed = val;

            }
        }

        /// <summary>
        /// Reverse of SetSpeed(int): it finds the first entry whose speed exceeds the current speed
        /// and places the slider proportionally between that entry and the one before it.
        /// </summary>
        private void SetSliderValue()
        {
            if (speedCollection == null || speedCollection.Count == 0)
            {
                Item.EditValue = 0;
                currSliderValue = 0;
                prevCurrSliderValueOnSliderChange = 0;
                return;
            }
            double currSpeed = Speed;
            for (int i = 0; i < speedCollection.Count; i++)
            {
                double speedValue;
                if (speedCollection[i].Tag != null && double.TryParse(speedCollection[i].Tag.ToString(), out speedValue) && currSpeed < speedValue)
                {
                    if (i == 0)
                    {
                        Item.EditValue = speedCollection[0].Value;
                        currSliderValue = speedCollection[0].Value;
                        prevCurrSliderValueOnSliderChange = currSliderValue;
                        return;
                    }
                    double speedValue2;
                    if (speedCollection[i - 1].Tag != null && double.TryParse(speedCollection[i - 1].Tag.ToString(), out speedValue2))
                    {
                        // With TickFrequence 2 and neighbouring speeds 1 and 2, speed 1.5 gives
                        // (int)(2 / 1 * 0.5) = 1, one position past the previous entry. The cast
                        // truncates, so partial steps round toward the previous entry.
                        int step = (int)(props.TickFrequence / (speedValue - speedValue2) * (currSpeed - speedValue2));
                        currSliderValue = speedCollection[i - 1].Value + step;
                        if (currSliderValue < minSliderValue)
                            currSliderValue = minSliderValue;
                        else if (currSliderValue > maxSliderValue)
                            currSliderValue = maxSliderValue;

                        Item.EditValue = currSliderValue;
                        prevCurrSliderValueOnSliderChange = currSliderValue;
                        return;
                    }
                }
            }
            // A speed that is not below any entry's speed puts the slider on the last entry.
            currSliderValue = speedCollection[speedCollection.Count - 1].Value;
            Item.EditValue = currSliderValue;
            prevCurrSliderValueOnSliderChange = currSliderValue;
        }
    }
}
