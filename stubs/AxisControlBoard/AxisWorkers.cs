// Stand-in for the Axis control board's device modules (jog dial, keypad, joystick), compiled into the viewer (013).
// The modules are hardware: these workers are plain stand-ins for "no device attached" (never activated,
// no button events, no buttons), so the view's code runs without them.
using System;

namespace qualelia.View.velveNor
{
    internal delegate void JogDialButtonHandler(JogDialButton button);
    internal delegate void JogMoveHandler(JogDialDirection direction);
    internal delegate void ShuttleMoveHandler(JogDialDirection direction, JogDialState state);
    internal delegate void KeyPadButtonHandler(KeyPadButton button);

    /// <summary>
    /// Stand-in for the Axis jog dial module: no device attached.
    /// </summary>
    internal class AxisJogDialWorker : IDisposable
    {
        public event JogDialButtonHandler OnJogDialButtonUp;
        public event JogMoveHandler OnJogMove;
        public event ShuttleMoveHandler OnShuttleMove;

        public bool IsActivated { get { return false; } }

        public void Dispose()
        {
            OnJogDialButtonUp = null;
            OnJogMove = null;
            OnShuttleMove = null;
        }
    }

    /// <summary>
    /// Stand-in for the Axis keypad module: no device attached.
    /// </summary>
    internal class AxisKeypadWorker : IDisposable
    {
        public event KeyPadButtonHandler OnKeyPadButtonUp;

        public bool IsActivated { get { return false; } }

        public bool HasAccessViolation { get { return false; } }

        /// <summary>
        /// Zero to Nine and the two keys after them (Tab, Alt) are the numeric block.
        /// </summary>
        public static bool IsNumeric(int buttonIndex)
        {
            return buttonIndex >= (int)KeyPadButton.Zero && buttonIndex <= (int)KeyPadButton.Alt;
        }

        public void SetBackLight(int buttonIndex, bool turnOn)
        {
        }

        public void Dispose()
        {
            OnKeyPadButtonUp = null;
        }
    }

    /// <summary>
    /// Stand-in for the Axis joystick module: no device attached.
    /// </summary>
    internal class AxisJoystickWorker
    {
        public bool IsActivated { get { return false; } }

        public string[] GetButtonNames()
        {
            return new string[0];
        }
    }
}
