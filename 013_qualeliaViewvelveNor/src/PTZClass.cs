// PTZ control of one camera tile (qualelia.View.velveNor, where its callers look for it): PTZ mode by the mouse wheel button, pan/tilt by
// dragging from the tile centre, zoom by the wheel, the overlay showing the move, mouse and joystick
// settings, joystick button actions. The Axis joystick module is a device asked through its worker
// (AxisJoystickWorker). Home, presets, status and moves go to the PTZ service (CCPTZClient) of the
// tile's server for its camera, with the player's login, as the PTZ configuration calls it: Goto with
// a null token for home or the preset token, GetPresets, GetStatus, and for a mouse move an
// AbsoluteMove one step of the speed vector from the position the status reports. A failed call is
// logged and answers null.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Mouse PTZ settings: speed factor per axis (negative = inverted) and dead zone in pixels.
    /// </summary>
    public class MousePTZConfiguration
    {
        public float xSensitivity = 1f;
        public float ySensitivity = 1f;
        public float zSensitivity = 1f;
        public int xDeadZone = 10;
        public int yDeadZone = 10;

        public MousePTZConfiguration Clone()
        {
            return (MousePTZConfiguration)MemberwiseClone();
        }
    }

    /// <summary>
    /// Settings of one joystick axis.
    /// </summary>
    public class AxisJoystickConfiguration
    {
        public int DeadZone { get; set; }
        public int Overlap { get; set; }
        public int Threshold { get; set; }
        public float Sensitivity { get; set; }
        public float CurveCoeff { get; set; }
        public bool Inverted { get; set; }

        public static AxisJoystickConfiguration CreateDefault()
        {
            return new AxisJoystickConfiguration() { DeadZone = 10, Overlap = 0, Threshold = 0, Sensitivity = 1f, CurveCoeff = 1f, Inverted = false };
        }
    }

    /// <summary>
    /// Geometry of the PTZ overlay: cross hair corners around the tile centre, the zoom pointer and
    /// the arrow giving the move direction.
    /// </summary>
    public class PTZGfxData
    {
        private const int CrossHairRadius = 30;
        private const int CornerLength = 10;
        private const int ZoomPointerMax = 25;
        private const int ArrowLength = 12;

        private Point center;

        public Point[] CrossHairPointsLeftTop { get; private set; }
        public Point[] CrossHairPointsRightTop { get; private set; }
        public Point[] CrossHairPointsLeftBottom { get; private set; }
        public Point[] CrossHairPointsRightBottom { get; private set; }
        public Point[] ZoomPointerPointsLeftTop { get; private set; }
        public Point[] ZoomPointerPointsRightTop { get; private set; }
        public Point[] ZoomPointerPointsRightBottom { get; private set; }
        public Point[] ZoomPointerPointsLeftBottom { get; private set; }
        public Rectangle CrosshairRect { get; private set; }
        public float VectorAngleInDegrees { get; private set; }
        public Point[] ArrowPointPoints { get; private set; }

        public PTZGfxData()
        {
            DoCalc(Point.Empty);
            DoCalcZoomPointer(0);
            DoCalcArrow(1, 0);
        }

        private static Point[] Corner(Point c, int d, int sx, int sy, int len)
        {
            return new Point[]
            {
                new Point(c.X + sx * d, c.Y + sy * (d - len)),
                new Point(c.X + sx * d, c.Y + sy * d),
                new Point(c.X + sx * (d - len), c.Y + sy * d),
            };
        }

        public void DoCalc(Point center)
        {
            this.center = center;
            CrossHairPointsLeftTop = Corner(center, CrossHairRadius, -1, -1, CornerLength);
            CrossHairPointsRightTop = Corner(center, CrossHairRadius, 1, -1, CornerLength);
            CrossHairPointsLeftBottom = Corner(center, CrossHairRadius, -1, 1, CornerLength);
            CrossHairPointsRightBottom = Corner(center, CrossHairRadius, 1, 1, CornerLength);
            CrosshairRect = new Rectangle(center.X - CrossHairRadius, center.Y - CrossHairRadius, 2 * CrossHairRadius, 2 * CrossHairRadius);
        }

        /// <summary>
        /// z in -1..1: zooming in draws the pointer inside the cross hair, zooming out outside it.
        /// </summary>
        public void DoCalcZoomPointer(float z)
        {
            z = Math.Max(-1f, Math.Min(1f, z));
            int d = CrossHairRadius - (int)(z * ZoomPointerMax);
            if (d < CornerLength) d = CornerLength;
            ZoomPointerPointsLeftTop = Corner(center, d, -1, -1, CornerLength / 2);
            ZoomPointerPointsRightTop = Corner(center, d, 1, -1, CornerLength / 2);
            ZoomPointerPointsRightBottom = Corner(center, d, 1, 1, CornerLength / 2);
            ZoomPointerPointsLeftBottom = Corner(center, d, -1, 1, CornerLength / 2);
        }

        /// <summary>
        /// Direction of (x, y) with y up; the arrow point sits on the cross hair circle.
        /// </summary>
        public void DoCalcArrow(float x, float y)
        {
            double angle = Math.Atan2(-y, x);
            VectorAngleInDegrees = (float)(angle * 180.0 / Math.PI);
            Point tip = new Point(center.X + (int)Math.Round(Math.Cos(angle) * CrossHairRadius), center.Y + (int)Math.Round(Math.Sin(angle) * CrossHairRadius));
            double back1 = angle + Math.PI * 0.85, back2 = angle - Math.PI * 0.85;
            ArrowPointPoints = new Point[]
            {
                new Point(tip.X + (int)Math.Round(Math.Cos(back1) * ArrowLength), tip.Y + (int)Math.Round(Math.Sin(back1) * ArrowLength)),
                tip,
                new Point(tip.X + (int)Math.Round(Math.Cos(back2) * ArrowLength), tip.Y + (int)Math.Round(Math.Sin(back2) * ArrowLength)),
            };
        }
    }

    internal class PTZClass : IDisposable
    {
        public enum JoystickButtonActions
        {
            None,
            GotoPreset,
            MoveLeft,
            MoveRight,
            MoveUp,
            MoveDown,
            ZoomIn,
            ZoomOut,
            NextCam,
            PrevCam,
        }

        private const int JoystickAxisCount = 3;
        private const float ZoomStep = 0.25f;
        /// <summary>
        /// Part of the speed vector a mouse move request moves the camera by.
        /// </summary>
        private const float MoveStep = 0.1f;

        private static readonly AxisJoystickWorker joystickWorker = new AxisJoystickWorker();

        public static bool IsJoystickAvailable
        {
            get { return joystickWorker.IsActivated; }
        }

        private static readonly Dictionary<int, KeyValuePair<JoystickButtonActions, int>> sharedButtonActions = new Dictionary<int, KeyValuePair<JoystickButtonActions, int>>();

        private CamControl cam;
        private ICamPlayer player;
        private MousePTZConfiguration mouseConfiguration = new MousePTZConfiguration();
        private AxisJoystickConfiguration[] axisConfiguration;
        private readonly Dictionary<int, KeyValuePair<JoystickButtonActions, int>> buttonActions = new Dictionary<int, KeyValuePair<JoystickButtonActions, int>>();
        private bool moving;
        private bool joystickActive;
        private float zoom;

        public PTZClass(CamControl cam)
        {
            this.cam = cam;
            JoystickAxisConfigurationReset();
        }

        public void Initialize(ICamPlayer player)
        {
            StopMove();
            this.player = player;
            if (!Supported)
                Mode = false;
        }

        public bool Mode { get; private set; }

        public bool Supported
        {
            get
            {
                var qp = player as qualeliaPlayer;
                return qp != null && qp.PTZSupported;
            }
        }

        public bool HomeSupported
        {
            get { return Supported; }
        }

        public bool Allowed
        {
            get
            {
                var qp = player as qualeliaPlayer;
                return qp != null && qp.PTZAllowed;
            }
        }

        public MousePTZConfiguration MouseConfiguration
        {
            get { return mouseConfiguration.Clone(); }
            set { if (value != null) mouseConfiguration = value.Clone(); }
        }

        public AxisJoystickConfiguration[] AxisConfiguration
        {
            get { return axisConfiguration; }
        }

        #region mouse
        /// <summary>
        /// The wheel button toggles PTZ mode on a camera that supports and allows PTZ.
        /// </summary>
        public void MouseWheelUp()
        {
            if (Mode)
            {
                StopMove();
                Mode = false;
            }
            else if (Supported && Allowed)
            {
                Mode = true;
            }
            if (cam != null)
                cam.DoDrawPTZOverlay(!Mode, 0, 0, 0);
        }

        public void MouseDown(MouseEventArgs e, Rectangle clientRect)
        {
            if (!Mode || e.Button != MouseButtons.Left)
                return;
            moving = true;
            Move(e.Location, clientRect);
        }

        public void MouseMove(MouseEventArgs e, Rectangle clientRect, Rectangle playerBounds)
        {
            if (!Mode || !moving)
                return;
            Move(e.Location, playerBounds.IsEmpty ? clientRect : playerBounds);
        }

        public void MouseUp()
        {
            if (!moving)
                return;
            StopMove();
        }

        public void MouseWheel(MouseEventArgs e)
        {
            if (!Mode)
                return;
            zoom = Math.Max(-1f, Math.Min(1f, zoom + Math.Sign(e.Delta) * ZoomStep * mouseConfiguration.zSensitivity));
            SendMove(0, 0, zoom);
        }

        /// <summary>
        /// Pan/tilt speed from the distance to the centre, beyond the dead zone, scaled to -1..1.
        /// </summary>
        private void Move(Point location, Rectangle area)
        {
            if (area.Width <= 0 || area.Height <= 0)
                return;
            int dx = location.X - (area.Left + area.Width / 2);
            int dy = (area.Top + area.Height / 2) - location.Y;
            float x = Speed(dx, mouseConfiguration.xDeadZone, area.Width / 2, mouseConfiguration.xSensitivity);
            float y = Speed(dy, mouseConfiguration.yDeadZone, area.Height / 2, mouseConfiguration.ySensitivity);
            SendMove(x, y, zoom);
        }

        private static float Speed(int distance, int deadZone, int half, float sensitivity)
        {
            int abs = Math.Abs(distance);
            if (abs <= deadZone || half <= deadZone)
                return 0f;
            float v = (float)(abs - deadZone) / (half - deadZone) * sensitivity;
            v = Math.Max(-1f, Math.Min(1f, v));
            return Math.Sign(distance) * v;
        }

        private void SendMove(float x, float y, float z)
        {
            if (cam != null)
                cam.DoDrawPTZOverlay(false, x, y, z);
            RemoteCall((client, qp) =>
            {
                PTZStatus status = client.GetStatus(qp.CameraId);
                if (status == null || status.position == null)
                    return;
                var position = new PanTiltZoomVector() { x = status.position.x + x * MoveStep, y = status.position.y + y * MoveStep, z = status.position.z + z * MoveStep };
                client.AbsoluteMoveV4(qp.CameraId, position, new PanTiltZoomVector(), qp.GetLoginData());
            });
        }

        private void StopMove()
        {
            moving = false;
            zoom = 0;
            if (Mode && cam != null)
                cam.DoDrawPTZOverlay(false, 0, 0, 0);
        }
        #endregion

        #region presets
        public void GotoHome()
        {
            RemoteCall((client, qp) => client.GotoV4(qp.CameraId, null, new PanTiltZoomVector(), qp.GetLoginData()));
        }

        public void GotoPreset(string presetToken)
        {
            RemoteCall((client, qp) => client.GotoV4(qp.CameraId, presetToken, new PanTiltZoomVector(), qp.GetLoginData()));
        }

        public PTZPreset[] GetPresets()
        {
            return RemoteCall((client, qp) => client.GetPresets(qp.CameraId));
        }

        public PTZStatus GetStatus()
        {
            return RemoteCall((client, qp) => client.GetStatus(qp.CameraId));
        }
        #endregion

        #region remote methods
        private void RemoteCall(Action<CCPTZClient, qualeliaPlayer> method)
        {
            RemoteCall((client, qp) => { method(client, qp); return true; });
        }

        /// <summary>
        /// Opens a PTZ client on the tile's server for the call, as the player's diagnostics calls
        /// do; a failure is logged and gives default.
        /// </summary>
        private T RemoteCall<T>(Func<CCPTZClient, qualeliaPlayer, T> method)
        {
            var qp = player as qualeliaPlayer;
            if (qp == null)
                return default(T);

            CCPTZClient client = null;
            try
            {
                client = new CCPTZClient(qp.Server);
                client.Open();
                return method(client, qp);
            }
            catch (Exception ex)
            {
                ex.HandleException("PTZ of camera <<{0}>> on server <<{1}>>", qp.CameraId ?? string.Empty, qp.Server ?? string.Empty);
                return default(T);
            }
            finally
            {
                if (client != null)
                    client.SafeClose();
            }
        }
        #endregion

        #region joystick
        public void ActivateAxisJoystick()
        {
            joystickActive = IsJoystickAvailable;
        }

        public void DeactivateAxisJoystick()
        {
            joystickActive = false;
        }

        public string[] GetJoystickButtons()
        {
            return joystickWorker.GetButtonNames();
        }

        public JoystickButtonActions[] GetJoystickButtonActions()
        {
            return (JoystickButtonActions[])Enum.GetValues(typeof(JoystickButtonActions));
        }

        public JoystickButtonActions GetJoystickButtonAction(int button, out int preset_index)
        {
            KeyValuePair<JoystickButtonActions, int> action;
            if (buttonActions.TryGetValue(button, out action) || sharedButtonActions.TryGetValue(button, out action))
            {
                preset_index = action.Value;
                return action.Key;
            }
            preset_index = -1;
            return JoystickButtonActions.None;
        }

        public void SetJoystickButtonAction(int button, JoystickButtonActions action, int preset_index, bool applyToAll)
        {
            var value = new KeyValuePair<JoystickButtonActions, int>(action, preset_index);
            buttonActions[button] = value;
            if (applyToAll)
                sharedButtonActions[button] = value;
        }

        public void SetJoystickConfiguration(int axisNr, int deadZone, int overlap, int threshold, float sensitivity, float curveCoeff, bool inverted)
        {
            if (axisNr < 0 || axisNr >= axisConfiguration.Length)
                return;
            axisConfiguration[axisNr] = new AxisJoystickConfiguration() { DeadZone = deadZone, Overlap = overlap, Threshold = threshold, Sensitivity = sensitivity, CurveCoeff = curveCoeff, Inverted = inverted };
        }

        public void JoystickAxisConfigurationReset()
        {
            axisConfiguration = Enumerable.Range(0, JoystickAxisCount).Select(i => AxisJoystickConfiguration.CreateDefault()).ToArray();
        }
        #endregion

        public void Dispose()
        {
            StopMove();
            Mode = false;
            player = null;
            cam = null;
        }
    }
}
