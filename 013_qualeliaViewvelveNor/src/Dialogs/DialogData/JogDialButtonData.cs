/*
 * Wraps one jog dial button for display. The constructor resolves the button's caption and picture
 * from project resources and stores the enum's integer as ButtonValue. Device, description and
 * ShowCaptionInGrid are fixed for every instance. Button is assigned before LoadImage because that
 * method switches on the property rather than on the argument.
 */
using qualelia.View.velveNor.Axis.ControlBoard;
using qualelia.View.velveNor.Properties;
using System.Drawing;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    public class JogDialButtonData : IAxisButtonData
    {
        public string Caption { get; private set; }

        public int ButtonValue { get; private set; }

        public string DeviceDescription
        {
            get
            {
                return "Jog Dial (T8313)";
            }
        }

        /// <summary>
        /// The setter is public, but assigning a new button later does not refresh Caption,
        /// ButtonValue or ButtonImage, which were computed in the constructor.
        /// </summary>
        public JogDialButton Button { get; set; }

        public AxisDevices Device
        {
            get
            {
                return AxisDevices.JogDial;
            }
        }

        public Image ButtonImage { get; private set; }

        public bool ShowCaptionInGrid
        {
            get
            {
                return true;
            }
        }

        public JogDialButtonData(JogDialButton button)
        {
            Caption = GetJogDialButtonCaption(button);
            // This is the underlying integer of the enum member, so renumbering JogDialButton
            // changes the stored value.
            ButtonValue = (int)button;
            Button = button;
            // Must run after Button is set on the previous line, since LoadImage reads Button.
            LoadImage();
        }

        private void LoadImage()
        {
            // Any member not listed leaves ButtonImage null.
            switch (Button)
            {
                case JogDialButton.ToggleSearchSnapshot:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisJogdialBtn1;
                    break;
                case JogDialButton.Bookmark:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisJogdialBtn2;
                    break;
                case JogDialButton.Previous:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisJogdialBtn3;
                    break;
                case JogDialButton.PlayPause:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisJogdialBtn4;
                    break;
                case JogDialButton.Next:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisJogdialBtn5;
                    break;
                case JogDialButton.SearchRecordings:
                    ButtonImage = qualelia.View.velveNor.Properties.Resources.AxisJogdialBtn6;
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

        private string GetJogDialButtonCaption(JogDialButton button)
        {
            switch (button)
            {
                case JogDialButton.ToggleSearchSnapshot:
                    return qualelia.View.velveNor.Properties.Resources.AxisJogDialButtonSearchToggle;
                case JogDialButton.Bookmark:
                    return qualelia.View.velveNor.Properties.Resources.AxisJogDialButtonBookmark;
                case JogDialButton.Previous:
                    return qualelia.View.velveNor.Properties.Resources.AxisJogDialButtonPrevious;
                case JogDialButton.PlayPause:
                    return qualelia.View.velveNor.Properties.Resources.AxisJogDialButtonPlayPause;
                case JogDialButton.Next:
                    return qualelia.View.velveNor.Properties.Resources.AxisJogDialButtonNext;
                case JogDialButton.SearchRecordings:
                    return qualelia.View.velveNor.Properties.Resources.AxisJogDialButtonSearchRecording;
                // Unmapped buttons get an empty caption, which ToString then also reports as
                // empty.
                default:
                    return string.Empty;
            }
        }
    }
}
