/*
 * Links a joystick button to the action it triggers. JoystickHotkeyAction keeps
 * ButtonAction.Button pointing at its own JoystickButton, whichever of the two properties is
 * assigned first. JoystickButton pairs a display name with an index. ButtonActionClass stores the
 * action and, for preset moves, the preset index, token and name. It builds its display text from
 * a static table of localized action names indexed by the action's numeric value.
 */
using System;
using System.Linq;
using System.Text;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// This class contains a Joystick button and the associated action.
    /// </summary>
    internal class JoystickHotkeyAction
    {
        private JoystickButton jButton = null;
        public JoystickButton JoystickButton
        {
            get { return jButton; }
            set
            {
                // The button is always pushed into the current action, including null, so clearing
                // the button also clears the action's Button.
                jButton = value;
                if (buttonAction != null)
                    buttonAction.Button = jButton;
            }
        }

        private ButtonActionClass buttonAction;
        public ButtonActionClass ButtonAction
        {
            get { return buttonAction; }
            set
            {
                buttonAction = value;
                // Unlike the button setter, this copies the button only when one is set. An action
                // assigned while there is no button keeps whatever Button it already had.
                if (jButton != null && buttonAction != null)
                    buttonAction.Button = jButton;
            }
        }
    }

    /// <summary>
    /// This class contains a joystick button and its index.
    /// </summary>
    internal class JoystickButton
    {
        private string buttonName;
        private int buttonIndex;

        public JoystickButton(string name, int index)
        {
            buttonName = name;
            buttonIndex = index;
        }
        public int Index
        {
            get { return buttonIndex; }
        }
        /// <summary>
        /// The name is the display text of the button.
        /// </summary>
        public override string ToString()
        {
            return buttonName;
        }
    }

    /// <summary>
    /// This class contains an action for a joystick button and the settings for the specific action.
    /// </summary>
    internal class ButtonActionClass
    {
        /// <summary>
        /// The default action is None with empty preset token and name. The preset index keeps its
        /// default of 0.
        /// </summary>
        public ButtonActionClass()
        {
            action = PTZClass.JoystickButtonActions.None;
            presetToken = string.Empty;
            presetName = string.Empty;
        }

        public ButtonActionClass(PTZClass.JoystickButtonActions action, int preset_index, string preset_token, string name)
        {
            this.action = action;
            presetName = name;
            presetToken = preset_token;
            this.preset_index = preset_index;
        }

        /// <summary>
        /// This is filled in by JoystickHotkeyAction when the action is attached to a button.
        /// </summary>
        public JoystickButton Button
        {
            get;
            set;
        }

        private PTZClass.JoystickButtonActions action;
        public PTZClass.JoystickButtonActions Action
        {
            get { return action; }
            set { action = value; }
        }

        private int preset_index;
        public int PresetIndex
        {
            get { return preset_index; }
            set { preset_index = value; }
        }

        private string presetToken;
        public string Token
        {
            get { return presetToken; }
            set { presetToken = value; }
        }

        private string presetName;
        public string PresetName
        {
            get { return presetName; }
            set { presetName = value; }
        }

        /// <summary>
        /// Only GotoPreset appends the preset name. With a preset named "Home" the result is the
        /// localized GotoPreset text followed by " 'Home'". All other actions show only their
        /// localized name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetLocalizedJoystickActionName(action));

            if (action == PTZClass.JoystickButtonActions.GotoPreset)
            {
                sb.AppendFormat(" '{0}'", presetName);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The lookup casts the action to int and uses it as an index, so the order of these ten
        /// entries must follow the numeric values of JoystickButtonActions.
        /// </summary>
        static string[] localizedJoystickActionName = new string[]
            {
                Properties.Resources.PTZ_JoystickAction_None, 
                Properties.Resources.PTZ_JoystickAction_GotoPreset, 
                Properties.Resources.PTZ_JoystickAction_MoveLeft, 
                Properties.Resources.PTZ_JoystickAction_MoveRight, 
                Properties.Resources.PTZ_JoystickAction_MoveUp, 
                Properties.Resources.PTZ_JoystickAction_MoveDown, 
                Properties.Resources.PTZ_JoystickAction_ZoomIn, 
                Properties.Resources.PTZ_JoystickAction_ZoomOut,
                Properties.Resources.PTZ_JoystickAction_NextCam,
                Properties.Resources.PTZ_JoystickAction_PrevCam
                };

        public static string GetLocalizedJoystickActionName(PTZClass.JoystickButtonActions action)
        {
            // Values at or beyond the table length, 10 or more, fall back to the None text.
            if ((int)action < localizedJoystickActionName.Length)
                return localizedJoystickActionName[(int)action];

            return Properties.Resources.PTZ_JoystickAction_None;
        }
    }
}
