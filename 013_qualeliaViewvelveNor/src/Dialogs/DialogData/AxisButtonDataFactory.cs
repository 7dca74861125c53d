/*
 * Keeps one button-data instance per device and button index in two static lists, so every caller
 * asking for the same button gets the same object. CreateOrGet creates and stores an instance on
 * first request, while the GetButtonData overloads only look up existing instances and return null
 * before creation. GetButtonGroupName maps keypad button indexes to a zone caption and a display
 * order index.
 */
using System.Collections.Generic;
using System.Linq;
using qualelia.View.velveNor.Axis.ControlBoard;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// Instance repository for every kind of axis button data
    /// </summary>
    public static class AxisButtonDataFactory
    {
        /// <summary>
        /// Static and private, and nothing here removes entries, so instances live as long as the
        /// process.
        /// </summary>
        static List<JogDialButtonData> _jogdialButtons = new List<JogDialButtonData>();
        static List<KeypadButtonData> _keypadButtons = new List<KeypadButtonData>();

        public static IAxisButtonData GetButtonData(JogDialButton button)
        {
            // Lookup only; returns null for a button that CreateOrGet has not yet created.
            return _jogdialButtons.FirstOrDefault(btn => btn.Button == button);
        }

        public static IAxisButtonData GetButtonData(KeyPadButton button)
        {
            return _keypadButtons.FirstOrDefault(btn => btn.Button == button);
        }

        public static IAxisButtonData CreateOrGet(AxisDevices deviceInfo, int buttonIndex)
        {
            IAxisButtonData data = null;
            switch (deviceInfo)
            {
                case AxisDevices.JogDial:
                    // Looks up by integer value; a miss creates the instance with the index cast
                    // to the button enum and stores it, so the next call for that index returns
                    // the same object.
                    data = _jogdialButtons.FirstOrDefault(btn => btn.ButtonValue == buttonIndex);
                    if (data == null)
                    {
                        var newData = new JogDialButtonData((JogDialButton)buttonIndex);
                        _jogdialButtons.Add(newData);
                        data = newData;
                    }
                    break;
                case AxisDevices.Keypad:
                    data = _keypadButtons.FirstOrDefault(btn => btn.ButtonValue == buttonIndex);
                    if (data == null)
                    {
                        var newData = new KeypadButtonData((KeyPadButton)buttonIndex);
                        _keypadButtons.Add(newData);
                        data = newData;
                    }
                    break;
            }

            // Devices other than jog dial and keypad get null.
            return data;
        }

        // determines which exclusive group a certain keypad button belongs to and thereby it's layout
        public static string GetButtonGroupName(AxisDevices deviceInfo, int buttonIndex, out int showIndex)
        {
            // -1 means "no group" and remains for any index outside the three ranges and for every
            // non-keypad device.
            showIndex = -1;
            if (deviceInfo == AxisDevices.Keypad)
            {
                // Ranges are checked as 17–21, 12–16, 0–11. For example, index 14 returns the
                // tools zone caption with showIndex 1, index 5 returns the numeric zone with 2,
                // and index 25 returns an empty name with -1.
                if (buttonIndex >= 17 && buttonIndex <= 21)
                {
                    showIndex = 0;
                    return Properties.Resources.AxisKeypadFZone;
                }
                else if (buttonIndex >= 12 && buttonIndex <= 16)
                {
                    showIndex = 1;
                    return Properties.Resources.AxisKeypadToolsZone;
                }
                else if (buttonIndex >= 0 && buttonIndex <= 11)
                {
                    showIndex = 2;
                    return Properties.Resources.AxisKeypadNumericZone;
                }
                return string.Empty;
            }

            // never use this with jogdial
            return string.Empty;
        }
    }
}
