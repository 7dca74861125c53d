/*
 * Wraps one keypad button for display. The constructor takes the caption from a
 * semicolon-separated resource list, indexed by the button's integer value, and stores that same
 * integer as ButtonValue. It then picks an image by switching on Button. The caption lookup also
 * sets ShowCaptionInGrid, which becomes false only for values 0 to 9 whose list entry is empty,
 * where the caption falls back to the digit itself. Button is assigned before LoadImage because
 * the switch reads it.
 */
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Properties;
using System;
using System.Drawing;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    public class KeypadButtonData : IAxisButtonData
    {
        /// <summary>
        /// Holds the split caption list; it is refilled on every caption lookup and read nowhere
        /// else.
        /// </summary>
        private string[] captionstringCollection;

        public string Caption { get; private set; }

        public int ButtonValue { get; private set; }

        public string DeviceDescription
        {
            get
            {
                return "Keypad (T8312)";
            }
        }

        /// <summary>
        /// The setter is public, but changing it after construction does not recompute Caption,
        /// ButtonValue, ButtonImage or ShowCaptionInGrid.
        /// </summary>
        public KeyPadButton Button { get; set; }

        public AxisDevices Device
        {
            get
            {
                return AxisDevices.Keypad;
            }
        }

        public Image ButtonImage { get; private set; }

        /// <summary>
        /// Set only as a side effect of GetKeypadButtonCaption, never by callers.
        /// </summary>
        public bool ShowCaptionInGrid { get; private set; }

        public KeypadButtonData(KeyPadButton button)
        {
            // Besides returning the caption, this call also sets ShowCaptionInGrid.
            Caption = GetKeypadButtonCaption(button);
            // The same integer is the index into the caption list, so enum values and list
            // positions must stay aligned.
            ButtonValue = (int)button;
            Button = button;
            LoadImage();
        }

        private void LoadImage()
        {
            // Any member not listed leaves ButtonImage null.
            switch (Button)
            {
                case KeyPadButton.Tab:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadTab;
                    break;
                case KeyPadButton.Alt:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadAlt;
                    break;
                case KeyPadButton.Zero:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum0;
                    break;
                case KeyPadButton.One:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum1;
                    break;
                case KeyPadButton.Two:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum2;
                    break;
                case KeyPadButton.Three:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum3;
                    break;
                case KeyPadButton.Four:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum4;
                    break;
                case KeyPadButton.Five:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum5;
                    break;
                case KeyPadButton.Six:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum6;
                    break;
                case KeyPadButton.Seven:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum7;
                    break;
                case KeyPadButton.Eight:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum8;
                    break;
                case KeyPadButton.Nine:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadNum9;
                    break;
                case KeyPadButton.View:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadView;
                    break;
                case KeyPadButton.Camera:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadCamera;
                    break;
                case KeyPadButton.Preset:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadPreset;
                    break;
                case KeyPadButton.Time:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadTime;
                    break;
                case KeyPadButton.AlarmTool:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadAlarm;
                    break;
                case KeyPadButton.F1:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadF1;
                    break;
                case KeyPadButton.F2:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadF2;
                    break;
                case KeyPadButton.F3:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadF3;
                    break;
                case KeyPadButton.F4:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadF4;
                    break;
                case KeyPadButton.F5:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisKeypadF5;
                    break;
            }
        }

        public override string ToString()
        {
            // Never returns null: a null or empty Caption yields string.Empty.
            if (!string.IsNullOrEmpty(Caption))
            {
                return Caption;
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetKeypadButtonCaption(KeyPadButton button)
        {
            // Split keeps empty entries, so two adjacent separators leave an empty string at that
            // position instead of shifting later captions down.
            captionstringCollection = qualelia.View.velveNor.Properties.Resources.AxisKeypadButtonCaptions.Split(';');
            int index = (int)button;
            // Defaults to true; only the digit fallback below turns it off.
            ShowCaptionInGrid = true;
            // Split never returns null, so the bound check is what matters: a value past the end
            // of the list gives an empty caption and leaves the grid flag true.
            if (captionstringCollection != null && index < captionstringCollection.Length)
            {
                string caption = captionstringCollection[index];
                // Example: for button value 4 with an empty entry at index 4, the caption becomes
                // "4" and ShowCaptionInGrid becomes false. An empty entry at index 12 stays empty,
                // and the flag stays true.
                if (string.IsNullOrEmpty(caption))
                    if (index >= 0 && index <= 9)
                    {
                        caption = index.ToString();
                        ShowCaptionInGrid = false;
                    }

                return caption;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
