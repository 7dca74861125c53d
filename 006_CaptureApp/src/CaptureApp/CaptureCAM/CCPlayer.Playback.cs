/*
 * Implements a WinForms control that plays live or recorded video from a server source or from a
 * "(file)" source, driving a native graph manager through an unmanaged pointer. The public setters
 * for command, goto time, speed, key frames and seek check SyncManager for a master. If there is
 * one, the value goes to the master; otherwise the matching *Unsync method applies it here. Replay
 * changes are built into a CStreamCmd under streamCmdLock, then stopEvent is signalled to wake the
 * connect thread. The server version is probed on the thread pool and cached per address in a
 * static dictionary, and default display settings are fetched the same way unless a user display
 * change cancels them. Callbacks from the graph update status and error text, and they are
 * marshalled to the UI thread with BeginInvoke.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Drawing;
using System.ServiceModel;
using System.Threading;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using qualelia.CaptureCAM.Streaming;
using qualelia.CaptureCAM.Synchronization;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Data;

namespace qualelia.CaptureCAM
{
  public partial class CCPlayer : UserControl
  {
    /// <summary>
    /// Shared by every player and keyed by server address. InitServer writes it and
    /// UpdateServerIsV4 reads it, both under ServerVersionCacheLock. Initialize creates both the
    /// cache and the lock, so it has to run before any player touches them.
    /// </summary>
    public static Dictionary<string, bool> ServerAddressIsV4Cache;
    public static object ServerVersionCacheLock;
    /// <summary>
    /// When false, SetCommandUnsync forces every command to Stop, and the constructor shows the
    /// "not installed" error instead of "no connection".
    /// </summary>
    public static bool PlayerInstalled;
    public static string RequiredPlayerVersion;
    /// <summary>
    /// In ActiveX mode, destroying the window handle disposes the player, and focus is returned to
    /// the root window after the login and password dialogs close.
    /// </summary>
    public static bool IsActiveX;

    protected Guid id;
    protected bool bDisposed;
    protected System.Windows.Forms.Timer debugInfoTimer;
    /// <summary>
    /// Raw unmanaged memory from CreateGraphManager. The same pointer is handed to the render
    /// target and the display handler, so all three act on one native graph.
    /// </summary>
    protected unsafe CDSGraphManager* graph;
    protected CCErrorPresenter errorPresenter;

    private string m_sProcessorArchitecture;
    /// <summary>
    /// Starts signalled. DestroyGraph resets it when it has to defer the teardown to the UI thread.
    /// </summary>
    private ManualResetEvent evDestroyGraph;
    private CCPlayerCommand cmd;
    private object cmdLock;
    private string serverAddress;
    private string sourceName;
    private LoginData loginData;
    /// <summary>
    /// 0 means not probed or the last probe failed, 1 means a probe is running, and 2 means the
    /// probe succeeded. InitServer changes it with Interlocked.Exchange, and UpdateServerIsV4
    /// trusts the cache only at 2.
    /// </summary>
    private int iServerInitState;
    private CCRenderTarget renderTarget;
    private bool bGraphCreateError;
    /// <summary>
    /// pendingCreateGraph and pendingDestroyGraph are set to 1 with Interlocked.Exchange, so only
    /// the first caller queues a create or runs a destroy. StopConnectThread and DestroyGraph clear
    /// the create flag, and DestroyGraph clears the destroy flag when it finishes.
    /// </summary>
    private int pendingCreateGraph;
    private int pendingDestroyGraph;
    private bool bKeyFramesOnly;
    private StreamMode liveStreamMode;
    private StreamMode actLiveStreamMode;
    private CCPlayerLiveStream liveStreamSelection;
    private bool bMainstreamAccess;
    private CCLiveStreamData[] liveStreamDatas;
    private CLiveStreamSink liveStream;
    private CCAlternativeLiveStreamPreparer liveStreamPreparer;
    private CReplayStreamSink replayStream;
    private Thread connectThread;
    /// <summary>
    /// Auto-reset wake-up signal for the connect thread. It is set for every new stream command, on
    /// stream loss, on resize while an alternative live stream is being prepared, and when the
    /// connect thread is stopped.
    /// </summary>
    private AutoResetEvent stopEvent;
    private CCStreamingClient streamingClient;
    private VideoFormat format;
    private object statusLock;
    private CCPlayerStatus status;
    private EventHandler statusChanged;
    private EventHandler<CCStatusChangedEventArgs> statusChangedEx;
    private EventHandler<CCCommandChangedEventArgs> commandChanged;
    private EventHandler commandCompleted;
    private EventHandler videoFormatChanged;
    private EventHandler synchronizationUpdated;
    private EventHandler speedChanged;
    private EventHandler keyFramesOnlyChanged;
    private EventHandler eosReached;
    /// <summary>
    /// Start position for the next Replay. The constructor initialises it to the current time.
    /// </summary>
    private long gotoTimeCode;
    /// <summary>
    /// Stored as a signed fraction, so 1.0 is normal speed and -0.5 is half speed backwards. The
    /// public ReplaySpeed property multiplies it by 100.
    /// </summary>
    private double replaySpeed;
    private bool bReversePlay;
    /// <summary>
    /// Set by CheckIfKeyFramesOnlyIsRequiredForSpeed. ActualKeyFramesOnly reads it only during
    /// Replay.
    /// </summary>
    private bool bForcedKeyFrameOnlyForSpeed;
    private object streamCmdLock;
    /// <summary>
    /// Pending playback command, guarded by streamCmdLock. The SetTimestamp flag marks a command
    /// that carries an explicit position; later speed, seek and lag updates check this flag so they
    /// do not overwrite that position.
    /// </summary>
    private CStreamCmd streamCmd;
    private bool bGotoCompleteOnError;
    /// <summary>
    /// Reset whenever a positioned command is issued. OnGotoComplete sets it again only if no newer
    /// positioned command is pending.
    /// </summary>
    private ManualResetEvent gotoCompleteEvent;
    private EventHandler<CCLoginEventArgs> loginChanged;
    private EventHandler exportFileDeleted;
    private EventHandler redrawOverlay;
    private PlayerComponents.DisplayHandler displayHandler;
    private PlayerComponents.ExportManager exportManager;
    private bool bShowDebugInfo;
    private bool bResetDebugInfoCounters;
    /// <summary>
    /// Free-form per-player storage for GetProperty and SetProperty. A missing key reads back as
    /// null because it is a Hashtable.
    /// </summary>
    private Hashtable props;
    private int lastLiveStreamErrorCode;
    private ISyncMonitor syncMonitor;
    private Guid idDiagnoseProvider;
    private EventHandler defaultDisplayLoaded;
    private object oDefaultDisplayLock;
    /// <summary>
    /// bDefaultDisplayPending allows only one default-settings fetch to be queued at a time.
    /// bDefaultDisplayCancelled tells that fetch to discard its result because the user changed
    /// zoom, rotation or flip in the meantime.
    /// </summary>
    private bool bDefaultDisplayPending;
    private bool bDefaultDisplayCancelled;

    /// <summary>
    /// Win32 flag for GetAncestor that returns the root window of the chain.
    /// </summary>
    const uint GA_ROOT = 2;

    [DllImport("user32.dll")]
    static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

    [DllImport("user32.dll")]
    static extern IntPtr SetFocus(IntPtr hWnd);

    private delegate void SetErrorDelegate(string errorMsg, int imageIndex, bool bShowLogin);

    // static methods

    public static void Initialize(bool bActiveX, string logPath, bool bPlayerInstalled, string requiredVersion, string layoutFileName)
    {
      // Each call replaces the static lock and creates an empty version cache, so addresses probed
      // earlier are probed again.
      IsActiveX = bActiveX;
      PlayerInstalled = bPlayerInstalled;
      RequiredPlayerVersion = requiredVersion;
      ServerVersionCacheLock = new object();
      ServerAddressIsV4Cache = new Dictionary<string, bool>();

      if (PlayerInstalled)
      {
        // A logger that fails to open is ignored, and initialisation continues without a log.
        try
        {
          Utility.CCLogger.Open(logPath, layoutFileName);
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Same as the full overload, passing null as the layout file name.
    /// </summary>
    public static void Initialize(bool bActiveX, string logPath, bool bPlayerInstalled, string requiredVersion)
    {
      CCPlayer.Initialize(bActiveX, logPath, bPlayerInstalled, requiredVersion, null);
    }

    /// <summary>
    /// Closes the log opened by Initialize.
    /// </summary>
    public static void Uninitialize()
    {
      Utility.CCLogger.Close();
    }

    /// <summary>
    /// Returns true only if a TCP connection to the fixed port succeeds. Any exception, such as a
    /// refused connection or a name that does not resolve, gives false. The socket is IPv4, and
    /// Close(1000) lingers up to one second for pending data.
    /// </summary>
    public static bool IsQualeliaServer(string address)
    {
      try
      {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Connect(address, 14809);
        socket.Close(1000);
        return true;
      }
      catch (Exception)
      { }
      
      return false;
    }

    // non-static methods
    public unsafe CCPlayer()
    {
      id = Guid.Empty;

      // If any step below throws, the finally block disposes the base control so the child
      // controls already added are released. The exception still reaches the caller.
      bool bSuccess = false;

      try
      {
        id = Guid.NewGuid();

        serverAddress = "";
        sourceName = "";
        // The default login is the user "admin" with an empty password.
        loginData = new LoginData("admin", "");
        iServerInitState = 0;

        cmd = CCPlayerCommand.Stop;
        cmdLock = new object();

        bShowDebugInfo = false;
        bResetDebugInfoCounters = false;
        props = new Hashtable();
        lastLiveStreamErrorCode = 0;

        loginChanged = null;

        syncMonitor = null;

        idDiagnoseProvider = Guid.NewGuid();

        oDefaultDisplayLock = new object();
        bDefaultDisplayPending = false;
        bDefaultDisplayCancelled = false;

        // The graph is created first because the render target and the display handler both
        // receive the pointer.
        graph = CreateGraphManager();
        evDestroyGraph = new ManualResetEvent(true);
        stopEvent = new AutoResetEvent(false);

        connectThread = null;
        streamingClient = null;

        //empty livestream:
        liveStreamMode = StreamMode.Mainstream;
        actLiveStreamMode = StreamMode.Substream;
        liveStreamSelection = CCPlayerLiveStream.Main;
        bMainstreamAccess = true;
        liveStreamDatas = null;

        bForcedKeyFrameOnlyForSpeed = false;

        //by default goto live
        DateTime now = DateTime.Now;
        gotoTimeCode = CCTimeConverter.ConvertToTimestamp(now);

        //speed will be 1 when playing
        replaySpeed = 1.0;
        bReversePlay = false;

        statusLock = new object();
        status = CCPlayerStatus.Stopped;

        format = null;

        streamCmdLock = new object();
        streamCmd = null;

        gotoCompleteEvent = new ManualResetEvent(true);

        // The error presenter fills the control. Its mouse and button events are routed to this
        // control's own handlers, so hosts see a single control.
        errorPresenter = new CCErrorPresenter();
        errorPresenter.Dock = DockStyle.Fill;
        Controls.Add(errorPresenter);
        errorPresenter.MouseDoubleClick += new MouseEventHandler(OnErrorPresenterMouseDoubleClick);
        errorPresenter.MouseUp += new MouseEventHandler(OnErrorPresenterMouseUp);
        errorPresenter.MouseDown += new MouseEventHandler(OnErrorPresenterMouseDown);
        errorPresenter.MouseMove += new MouseEventHandler(OnErrorPresenterMouseMove);
        errorPresenter.LoginButtonClicked += new EventHandler(OnLoginButtonClicked);
        errorPresenter.ChangePwdButtonClicked += new EventHandler(OnChangePwdButtonClicked);

        renderTarget = new CCRenderTarget(graph);
        renderTarget.Size = Size;
        Controls.Add(renderTarget);
        renderTarget.MouseDoubleClick += new MouseEventHandler(OnRenderTargetMouseDoubleClick);
        renderTarget.MouseUp += new MouseEventHandler(OnRenderTargetMouseUp);
        renderTarget.MouseDown += new MouseEventHandler(OnRenderTargetMouseDown);
        renderTarget.MouseMove += new MouseEventHandler(OnRenderTargetMouseMove);

        displayHandler = new PlayerComponents.DisplayHandler(this, graph);
        exportManager = new PlayerComponents.ExportManager(this);

        // The starting error text tells the user whether the player is missing or simply not
        // connected yet.
        if (!PlayerInstalled)
        {
          SetError(Localizer.Format("PlayerNotInstalled", RequiredPlayerVersion), 0);
        }
        else
        {
          SetError(Localizer.GetString("NoConnection"), 0);
        }

        Color cBlack = Color.Black;
        BackColor = cBlack;

        // TargetBuildPlatform records the executing assembly's processor architecture. It becomes
        // empty only if no assembly name is available.
        AssemblyName name = Assembly.GetExecutingAssembly().GetName();
        if (name != null)
        {
          TargetBuildPlatform = name.ProcessorArchitecture.ToString();
        }
        else
        {
          TargetBuildPlatform = String.Empty;
        }
        // The player subscribes to its own command and status events so that every change is
        // passed on to the sync monitor.
        CommandChanged += OnCommandChanged;
        StatusChangedEx += OnStatusChangedEx;
        CreateControl();

        // Registration lets Command and the other synchronised setters look up a master for this
        // player.
        SyncManager.Instance.Register(this);

        bSuccess = true;
      }
      finally
      {
        if (!bSuccess)
        {
          base.Dispose(true);
        }
      }
    }

    //返回正在运行的客户控制的唯一标识ID
    public Guid Id
    {
      get
      {
        return id;
      }
    }

    //目标平台构建标准
    public string TargetBuildPlatform
    {
      get
      {
        return m_sProcessorArchitecture;
      }
      set
      {
        m_sProcessorArchitecture = value;
      }
    }

    public CCPlayerCommand Command
    {
      get
      {
        return cmd;
      }
      set
      {
        // When the player belongs to a group with a master, the value is handed to SyncManager
        // together with the master id instead of being applied here. Only a player without a
        // master applies it directly.
        Guid master = SyncManager.Instance.GetMaster(this);
        if (master != Guid.Empty)
        {
          SyncManager.Instance.ExecSynchronizedCommand(master, SynchronizedCommands.Command, value);
        }
        else
        {
          SetCommandUnsync(value);
        }   
      }
    }

    public string ServerAddress
    {
      get
      {
        return serverAddress;
      }
      set
      {
        // Changing the address stops playback first so nothing keeps streaming from the old
        // server. It also drops the cached live stream list. Then it queues a version probe, which
        // requests default display settings only for non-file sources.
        if (serverAddress != value)
        {
          Command = CCPlayerCommand.Stop;
          serverAddress = value;
          liveStreamDatas = null;
          UpdateServerIsV4(!IsFileSource);
        }
      }
    }

    // 视频通道的名称
    public string SourceName
    {
      get
      {
        return sourceName;
      }
      set
      {
        // Changing the source stops playback and drops the live stream list. It then queues one
        // default-settings fetch unless one is already pending. The lock is released before
        // queuing so the worker can take it at once.
        if (sourceName != value)
        {
          Command = CCPlayerCommand.Stop;
          sourceName = value;
          liveStreamDatas = null;
          using (var lk = new CLock(oDefaultDisplayLock))
          {
            if (!bDefaultDisplayPending)
            {
              bDefaultDisplayPending = true;
              lk.Unlock();
              ThreadPool.QueueUserWorkItem(GetDefaultDisplaySettings);
            }
          }
        }
      }
    }

    public bool KeyFramesOnly
    {
      get
      {
        return bKeyFramesOnly;
      }
      set
      {
        Guid master = SyncManager.Instance.GetMaster(this);
        if (master != Guid.Empty)
        {
          SyncManager.Instance.ExecSynchronizedCommand(master, SynchronizedCommands.KeyFramesOnly, value);
        }
        else
        {
          SetKeyFramesOnlyUnsync(value);
        }     
      }
    }

    /// <summary>
    /// The user's setting wins. Otherwise, only during Replay, high speed can force key frames
    /// through bForcedKeyFrameOnlyForSpeed, and Live and Stop report false.
    /// </summary>
    public bool ActualKeyFramesOnly
    {
      get
      {
        if (bKeyFramesOnly) return true;
        if (Command == CCPlayerCommand.Replay)
        {
          return bForcedKeyFrameOnlyForSpeed;
        }
        else
        {
          return false;
        }
      }
    }

    //显示时保持图像的横纵比
    public bool KeepAspectRatio
    {
      get
      {
        return displayHandler.KeepAspectRatio;
      }
      set
      {
        displayHandler.KeepAspectRatio = value;
      }
    }

    //跳转的时间戳
    public long GotoTimeCode
    {
      get
      {
        return gotoTimeCode;
      }
      set
      {
        Guid master = SyncManager.Instance.GetMaster(this);
        if (master != Guid.Empty)
        {
          SyncManager.Instance.ExecSynchronizedCommand(master, SynchronizedCommands.GotoTimeCode, value);
        }
        else
        {
          SetGotoTimeCodeUnsync(value);
        }  
      }
    }

    //播放速度,
    public double ReplaySpeed
    {
      get
      {
        // Converts the internal fraction back to percent, so 1.0 reads as 100 and -0.5 reads as
        // -50.
        return replaySpeed*100.0; 
      }
      set
      {
        Guid master = SyncManager.Instance.GetMaster(this);
        if (master != Guid.Empty)
        {
          SyncManager.Instance.ExecSynchronizedCommand(master, SynchronizedCommands.ReplaySpeed, value);
        }
        else
        {
          SetReplaySpeedUnsync(value);
        }  
      }
    }

    //完成跳转
    public bool GotoCompleteOnError
    {
      get
      {
        return bGotoCompleteOnError;
      }
      set
      {
        bGotoCompleteOnError = value;
      }
    }

    //登录的名字
    public string UserName
    {
      get
      {
        LoginData data = this.loginData;
        // Reads the field once so a concurrent SetLogin cannot swap it between the null check and
        // the access.
        return (data != null) ? data.UserName : "";
      }
    }

    //登录的密码
    public string Password
    {
      get
      {
        LoginData data = this.loginData;
        return (data != null) ? data.Pwd : "";
      }
    }

    public LoginData LoginData
    {
      get
      {
        return this.loginData;
      }
    }
    
    //如果服务器版本是4或更高,为True

    public bool ServerIsV4
    {
      get
      {
        // An empty address is always false. Otherwise UpdateServerIsV4 returns the cached answer
        // after a successful probe, or queues a probe and returns true. The first call for a new
        // address therefore reports true.
        if (string.IsNullOrEmpty(this.serverAddress))
        {
          return false;
        }
        return this.UpdateServerIsV4(false);
      }
    }

    

    /// <summary>
    /// Replaces the credentials and, unless stopped, reapplies the current command so the stream
    /// reconnects with the new login.
    /// </summary>
    public void SetLogin(LoginData logindata)
    {
      this.loginData = logindata;

      if (Command != CCPlayerCommand.Stop)
      {
        ApplyCommand(Command);
      }
    }

    public void SetLogin(string userName, string password)
    {
      LoginData data = this.loginData;
      // If the previous login succeeded with the same user name (case-insensitive) and the same
      // password, the login is only marked authenticated again and nothing restarts. Any other
      // input creates fresh login data that is authenticated only when the password is non-empty,
      // and restarts the current command.
      if (((data != null) && data.Succeeded) && ((string.Compare(loginData.UserName, userName, true) == 0) && (loginData.Pwd == password)))
      {
        loginData.IsAuthenticated = true;
      }
      else
      {
        this.loginData = new LoginData(userName, password);
        this.loginData.IsAuthenticated = !string.IsNullOrEmpty(password);
        if (Command != CCPlayerCommand.Stop)
        {
          ApplyCommand(Command);
        }
      }
    }

    public event EventHandler<CCLoginEventArgs> LoginChanged
    {
      add { loginChanged += value; }
      remove { loginChanged -= value; }
    }


    /// <summary>
    /// Forwards subscriptions to the export manager. After disposal, adding and removing handlers
    /// are silently ignored.
    /// </summary>
    public event EventHandler ExportFileDeleted
    {
      add
      {
        if (!bDisposed)
        {
          exportManager.ExportFileDeleted += value;
        }
      }
      remove
      {
        if (!bDisposed)
        {
          exportManager.ExportFileDeleted -= value;
        }
      }
    }

    /// <summary>
    /// Moves by whole frames: negative values go backwards, and zero is ignored in SeekUnsync.
    /// </summary>
    public void Seek(int nrFrames)
    {
      Guid master = SyncManager.Instance.GetMaster(this);
      if (master != Guid.Empty)
      {
        SyncManager.Instance.ExecSynchronizedCommand(master, SynchronizedCommands.Seek, nrFrames);
      }
      else
      {
        SeekUnsync(nrFrames);
      }
    }

    /// <summary>
    /// Marked obsolete as an error, so any call from compiled code fails to build. Pause returns
    /// false, and the other members map onto ReplaySpeed and Command.
    /// </summary>
    [Obsolete("This method should not be called since CamView 4.0.4 or higher", true)]
    public bool Pause()
    {
      return false;
    }

    [Obsolete("This method should not be called since CamView 4.0.4 or higher", true)]
    public bool Resume(double speed)
    {
      ReplaySpeed = speed;
      Command = CCPlayerCommand.Replay;
      return true;
    }

    [Obsolete("This method should not be called since CamView 4.0.4 or higher", true)]
    public void StartReplay(double rspeed)
    {
      ReplaySpeed = rspeed;
      Command = CCPlayerCommand.Replay;
    }

    [Obsolete("This method should not be called since CamView 4.0.4 or higher", true)]
    public void InitStatusPaused()
    {
      ReplaySpeed = 0.0;
      Command = CCPlayerCommand.Replay;
    }

    public Rectangle ZoomRectangle
    {
      get
      {
        return displayHandler.ZoomRectangle;
      }
    }

    /// <summary>
    /// When not zoomed, the centre of the render target is returned. For example, a 640×480 target
    /// gives (320,240).
    /// </summary>
    public Point ZoomCenter
    {
      get
      {
        return displayHandler.IsZoomed ? displayHandler.ZoomCenter : 
          new Point(renderTarget.ClientSize.Width / 2, renderTarget.ClientSize.Height / 2);
      }
    }

    public double ZoomFactor
    {
      get
      {
        return displayHandler.ZoomFactor;
      }
    }

    /// <summary>
    /// Cancels any pending default-settings fetch so that a late server result cannot override the
    /// zoom set here. Rotation and Flip do the same.
    /// </summary>
    public void SetZoom(Point zoomCenter, double zoomFactor)
    {
      CancelDefaultDisplaySettings(null, null);
      displayHandler.SetZoom(zoomCenter, zoomFactor);
    }

    public VideoFormat Format
    {
      get
      {
        return format;
      }
    }

    public int ImageWidth
    {
      get
      {
        // Falls back to the render target size until a video format is known.
        return (format != null) ? format.Width : renderTarget.Width;
      }
    }

    public int ImageHeight
    {
      get
      {
        return (format != null) ? format.Height : renderTarget.Height;
      }
    }

    public CImageAdjustment ImageAdjustment
    {
      get
      {
        return displayHandler.ImageAdjustment;
      }
    }

    public unsafe bool IsImageAdjustmentSupported
    {
      get
      {
        return graph->IsImageAdjustmentSupported();
      }
    }

    public int Rotation
    {
      get
      {
        return displayHandler.Rotation;
      }
      set
      {
        CancelDefaultDisplaySettings(null, null);
        displayHandler.Rotation = value;
      }
    }

    public bool Flip
    {
      get
      {
        return displayHandler.Flip;
      }
      set
      {
        CancelDefaultDisplaySettings(null, null);
        displayHandler.Flip = value;
      }
    }

    public event EventHandler DefaultDisplayLoaded
    {
      add { defaultDisplayLoaded += value; }
      remove { defaultDisplayLoaded -= value; }
    }

    public Object GetProperty(String name)
    {
      return props[name];
    }

    public void SetProperty(String name, Object value)
    {
      props[name] = value;
    }

    public CImageOverlay ImageOverlay
    {
      get
      {
        return displayHandler.ImageOverlay;
      }
    }

    public Rectangle DisplayBounds
    {
      get
      {
        return renderTarget.Bounds;
      }
    }

    public event EventHandler RedrawOverlay
    {
      add { redrawOverlay += value; }
      remove { redrawOverlay -= value; }
    }

    /// <summary>
    /// Searches the whole time range and returns the first sequence with that name, or null when
    /// there is none or the query fails.
    /// </summary>
    public CCSequence GetSequence(String name) 
    {
      var list = GetSequences(name, 0, long.MaxValue);
      return list != null && list.Count>0 ? list[0] : null ;
    }

    /// <summary>
    /// A new diagnostics client is created per call and closed in finally. Any failure returns
    /// null, whereas success with no matches returns whatever list the server sends.
    /// </summary>
    public List<CCSequence> GetSequences(String nameFilter, long beginFilter, long endFilter)
    {
      CCDiagnosticsClient diagClient = new CCDiagnosticsClient(ServerAddress);

      try
      {
        return diagClient.GetSequences(this.sourceName, nameFilter, beginFilter, endFilter);
      }
      catch (Exception)
      {
      }
      finally
      {
        diagClient.SafeClose();
      }
      return null;
    }

    public List<CCSequence> GetSequences()
    {
      return GetSequences(null, 0, long.MaxValue);
    }

    public unsafe long CurrentTimeCode
    {
      get
      {
        // Copies the pointer to a local before the null check. Without a graph, the last goto
        // position is returned.
        CDSGraphManager* tmp = graph;
        return tmp != null ? tmp->GetTimeStamp() : gotoTimeCode;
      }
    }

    public long FrameDuration
    {
      get
      {
        if (format != null)
        {
          return format.FrameDuration;
        }
        return 0;
      }
    }

    public CCPlayerStatus Status
    {
      get
      {
        return status;
      }
    }

    public event EventHandler StatusChanged
    {
      add { statusChanged += value; }
      remove { statusChanged -= value; }
    }

    public event EventHandler<CCStatusChangedEventArgs> StatusChangedEx
    {
      add { statusChangedEx += value; }
      remove { statusChangedEx -= value; }
    }

    public event EventHandler<CCCommandChangedEventArgs> CommandChanged
    {
      add { commandChanged += value; }
      remove { commandChanged -= value; }
    }

    public event EventHandler CommandCompleted
    {
      add { commandCompleted += value; }
      remove { commandCompleted -= value; }
    }

    public event EventHandler EosReached
    {
      add { eosReached += value; }
      remove { eosReached -= value; }
    }

    public event EventHandler VideoFormatChanged
    {
      add { videoFormatChanged += value; }
      remove { videoFormatChanged -= value; }
    }

    public event EventHandler SpeedChanged
    {
      add { speedChanged += value; }
      remove { speedChanged -= value; }
    }

    public event EventHandler KeyFramesOnlyChanged
    {
      add { keyFramesOnlyChanged += value; }
      remove { keyFramesOnlyChanged -= value; }
    }

    public void ShowLogFile()
    {
      // Opens the current log file with its shell association, only if the file exists.
      String filePath = CCLogger.CurrentLogFile;
      if (File.Exists(filePath))
        Process.Start(new ProcessStartInfo(filePath));
    }

    public override String ToString()
    {
      // Formats the player as "address\source", which the log messages use to identify it.
      return ServerAddress + "\\" + sourceName;
    }

    public bool IsExportAllowed()
    {
      // On a V4 server the full login data is checked with HasRightV4. If the server rejects that
      // action, the code falls back to HasRight, sending the user name and password only when the
      // login succeeded and empty strings otherwise. Any other exception means not allowed. The V4
      // path disposes the client itself and nulls it so finally does not dispose it twice.
      CCDiagnosticsClient diagClient = null;


      CCLogger.DebugFormat("CCPlayer::IsExportAllowed ENTER");
      try
      {
        if (!String.IsNullOrEmpty(serverAddress) && !IsFileSource)
        {
          diagClient = new CCDiagnosticsClient(serverAddress);

          try
          {
            if (ServerIsV4)
            {
              CCLogger.DebugFormat("CCPlayer::IsExportAllowed Checking {0}, {1}, {2}", loginData.ToString(), loginData.DoWindowsAuth, loginData.IsAuthenticated);
              var result = diagClient.HasRightV4(loginData, sourceName, 65536u);
              diagClient.Dispose();
              diagClient = null;
              return result;
            }
          }
          catch (System.ServiceModel.ActionNotSupportedException)
          {
            CCLogger.DebugFormat("Server {0} is not allowed V4 methods in IsExportAllowed", serverAddress);
          }

          string strUserName = "";
          string strUserPass = "";
          if (loginData != null && loginData.Succeeded)
          {
            strUserName = loginData.UserName;
            strUserPass = loginData.Pwd;
          }

          CCLogger.DebugFormat("CCPlayer::IsExportAllowed Checking pre-V4: <<{0}>>", strUserName);
          return diagClient.HasRight(strUserName, strUserPass, sourceName, 65536u);
        }
      }
      catch (Exception e)
      {
        CCLogger.DebugFormat("CCPlayer::IsExportAllowed Exception on server {0}: {1}", serverAddress, e.Message);
        return false;
      }
      finally
      {
        if (diagClient != null)
        {
          diagClient.Dispose();
        }
      }

      // Reached only for a file source or an empty address, where export is allowed.
      return true;
    }

    
    public bool Export(String destinationFileName, long begin, long end, ICCExportProgress callback)
    {
      return exportManager.Export(destinationFileName, begin, end, callback);
    }

    public unsafe Bitmap GetCurrentImage()
    {
      Bitmap image = null;

      // A frame is grabbed only while Playing; in every other status the result is null.
      if (Status == CCPlayerStatus.Playing)
      {
        CDSGraphManager* tmp = graph;
        if (tmp != null)
        {
          tmp->GetCurrentImage(ref image);
        }
      }

      return image;
    }

    public void GetErrorImageAndText(ref Image errorImage, ref String errorText)
    {
      errorPresenter.GetErrorImageAndText(ref errorImage, ref errorText);
    }

    /// <summary>
    /// Turning debug info on starts a one-second timer and runs one tick at once so the overlay
    /// appears without delay, and extra logging is enabled. Turning it off disables the overlay,
    /// then stops and disposes the timer.
    /// </summary>
    public void ToggleShowDebugInfo()
    {
      if (!bShowDebugInfo)
      {
        bShowDebugInfo = true;
        bResetDebugInfoCounters = false;
        debugInfoTimer = new System.Windows.Forms.Timer();
        debugInfoTimer.Interval = 1000;
        debugInfoTimer.Tick += new EventHandler(DebugInfoTimerEvent);
        debugInfoTimer.Start();
        DebugInfoTimerEvent(debugInfoTimer, EventArgs.Empty);
        CCLogger.LogExtraDebugInfo = true;
      }
      else
      {
        bShowDebugInfo = false;
        bResetDebugInfoCounters = false;
        displayHandler.ImageOverlay.Disable();
        debugInfoTimer.Stop();
        debugInfoTimer?.Dispose();
        debugInfoTimer = null;
        CCLogger.LogExtraDebugInfo = false;
      }
    }

    public void ResetDebugInfoCounters()
    {
      // Only raises a flag, and only while debug info is shown; otherwise the call has no effect.
      if (bShowDebugInfo)
      {
        bResetDebugInfoCounters = true;
      }
    }
    

    //gets or sets the preferred player instance which will be the synchronization master
    public Guid PreferredSynchronizationMaster
    {
      get
      {
        return SyncManager.Instance.GetMaster(this);
      }
      set
      {
        SyncManager.Instance.SetMaster(this, value);
      }
    }

    //indicates if the current player instance is the synchronization master

    public bool IsSynchronizationMaster
    {
      get
      {
        return SyncManager.Instance.IsSynchronizationMaster(this);
      }
    }

    //indicates if the current instance can be master in a synchronization group
    public bool CanBeSynchronizationMaster
    {
      get
      {
        // Only an installed player that is currently playing can lead a group.
        return PlayerInstalled && status == CCPlayerStatus.Playing;
      }
    }

    //forces a synchronization update with the synchronization master
    public  void ForceSynchronizationUpdate()
    {
      SyncManager.Instance.UpdateSynchronization(this);
    }

    //event that is fired each time there is a synchronization update

    public event EventHandler SynchronizationUpdated
    {
      add { synchronizationUpdated += value; }
      remove { synchronizationUpdated -= value; }
    }

    public StreamMode LiveStreamMode
    {
      get
      {
        return liveStreamMode;
      }
      set
      {
        // Stored only; it does not restart a running stream.
        liveStreamMode = value;
      }
    }

    public StreamMode ActualLiveStreamMode
    {
      get
      {
        return actLiveStreamMode;
      }
    }

    public CCPlayerLiveStream LiveStreamSelection
    {
      get
      {
        return liveStreamSelection;
      }
      set
      {
        // A running Live stream is stopped and restarted so the new selection takes effect. Both
        // steps bypass synchronisation because they call SetCommandUnsync directly.
        if (liveStreamSelection != value)
        {
          bool bRestart = (Command == CCPlayerCommand.Live);
          if (bRestart)
            SetCommandUnsync(CCPlayerCommand.Stop);

          liveStreamSelection = value;

          if (bRestart)
            SetCommandUnsync(CCPlayerCommand.Live);
        }
      }
    }

    public int CurrentLiveStream
    {
      get
      {
        var stream = liveStream;
        // The open stream's id wins. Otherwise the selection is used, clamped so that negative
        // enum values read as 0.
        return stream != null ? stream.StreamId : Math.Max(0, (int)liveStreamSelection);
      }
    }

    public CCLiveStreamData[] LiveStreams
    {
      get
      {
        return liveStreamDatas;
      }
    }
    
    //does the user have the right to control the PTZ of the current camera source?

    public bool IsPTZAllowed()
    {
      // Follows the same V4-then-legacy check as IsExportAllowed with a different right mask.
      // Unlike export, a file source, an empty address or any exception all result in false.
      CCDiagnosticsClient diagClient = null;

      CCLogger.DebugFormat("CCPlayer::IsPTZAllowed ENTER");
      try
      {
        if (!String.IsNullOrEmpty(serverAddress) && !IsFileSource)
        {
          diagClient = new CCDiagnosticsClient(serverAddress);

          try
          {
            if (ServerIsV4)
            {
              CCLogger.DebugFormat("CCPlayer::IsPTZAllowed Checking {0}, {1}, {2}", loginData.ToString(), loginData.DoWindowsAuth, loginData.IsAuthenticated);
              var result = diagClient.HasRightV4(loginData, sourceName, 1048576u);
              diagClient.Dispose();
              diagClient = null;
              return result;
            }
          }
          catch (System.ServiceModel.ActionNotSupportedException)
          {
            CCLogger.DebugFormat("Server {0} is not allowed V4 methods in IsPTZAllowed", serverAddress);
          }

          string strUserName = "";
          string strUserPass = "";
          if (loginData != null && loginData.Succeeded)
          {
            strUserName = loginData.UserName;
            strUserPass = loginData.Pwd;
          }

          CCLogger.DebugFormat("CCPlayer::IsPTZAllowed Checking pre-V4: <<{0}>>", strUserName);
          return diagClient.HasRight(strUserName, strUserPass, sourceName, 1048576u);
        }
      }
      catch (Exception e)
      {
        CCLogger.DebugFormat("CCPlayer::IsPTZAllowed Exception for {0} on server {1}: {2}", loginData.ToString(), serverAddress, e.Message);
      }
      finally
      {
        if (diagClient != null)
        {
          diagClient.Dispose();
        }
      }

      return false;
    }

    internal CCStreamingClient StreamingClient
    {
      get
      {
        return this.streamingClient;
      }
    }

    internal void OnStreamLost()
    {
      try
      {
        // Reads the field into a local and ignores exceptions, so a late callback after disposal
        // does not throw.
        var tmp = stopEvent;

        if (tmp != null)
          tmp.Set();
      }
      catch(Exception) { }
    }

    internal IntPtr RenderTargetHandle
    {
      get
      {
        // Creates the render target handle on first use so native code always receives a valid
        // window.
        if (!renderTarget.IsHandleCreated)
          renderTarget.InitializeHandle();
        return renderTarget.Handle;
      }
    }

    internal bool IsFileSource
    {
      get
      {
        // File sources are marked by the literal address "(file)", compared case-insensitively.
        return String.Compare(serverAddress, "(file)", true)==0;
      }
    }

    internal void UpdateSize()
    {
      // May be called from any thread; the resize always runs on the UI thread.
      if (InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(UpdateSize));
        return;
      }

      Rectangle bounds;
      if (displayHandler.KeepAspectRatio)
      {
        bounds = displayHandler.MaintainAspectRatio(ClientRectangle, format);
      }
      else
      {
        bounds = ClientRectangle;
      }

      renderTarget.Bounds = bounds;

      // The overlay is destroyed on every resize because its size depends on the render bounds.
      if (displayHandler.ImageOverlay!=null)
      {
        displayHandler.ImageOverlay.Destroy();
      }

      // While an alternative live stream is being prepared, a resize wakes the connect thread so
      // it can react to the new size.
      if (liveStreamPreparer != null)
      {
        stopEvent.Set();
      }
    }

    //update the player status from the graphmanager
    internal void OnVideoLost()
    {
      // Ignored once stopped, so late graph callbacks cannot put an error over a stopped player.
      if (cmd != CCPlayerCommand.Stop)
      {
        SetError(Localizer.GetString("NoVideo"), 0);
        SetStatus(CCPlayerStatus.NoVideo);
      }  
    }

    internal void OnVideoPlaying()
    {
      if (cmd != CCPlayerCommand.Stop)
      {
        // Clearing the error also tells the graph to show the video again, as SetError does for
        // empty text.
        SetError(null, 0);
        SetStatus(CCPlayerStatus.Playing);

        // After the status becomes Playing, listeners learn about the format, and the render
        // bounds are refitted to it when the aspect ratio is kept.
        if (status == CCPlayerStatus.Playing)
        {
          if (videoFormatChanged != null)
          {
            FireEvent(videoFormatChanged);
          }

          //if keep AspectRatio, update size, hence update renderwindow size
          if (displayHandler.KeepAspectRatio)
          {
            Rectangle bounds = displayHandler.MaintainAspectRatio(ClientRectangle, format);
            renderTarget.Bounds = bounds;
          }
        }
      }
    }

    internal bool OnVideoNoRecords(int noRecordsType)
    {
      return OnVideoNoRecordsWithMessage(noRecordsType, string.Empty);
    }

    internal void OnReplayError(sbyte errorCode)
    {
      // Ignored once stopped. Code -5 becomes AccessDenied and shows the login button; every other
      // code becomes ReplayError, with the code in the message.
      if (cmd != CCPlayerCommand.Stop)
      {
        if (InvokeRequired)
        {
          BeginInvoke(new ReplayErrorDelegate(OnReplayError), errorCode);
          return;
        }

        if (errorCode == -5)
        {
          SetStatus(CCPlayerStatus.AccessDenied);

          SetError(Localizer.GetString("AccessDenied"), 1, true);
        }
        else
        {
          //status error
          SetError(Localizer.Format("ReplayError", errorCode), 1);
          SetStatus(CCPlayerStatus.ReplayError);
        }
      }
    }

    internal void OnGotoComplete()
    {
      CCLogger.DebugFormat("In OnGotoComplete");
      using (CLock lk = new CLock(streamCmdLock))
      {
        // A positioned command still pending means this completion belongs to an older goto, so
        // the event stays reset until the newer one completes.
        CStreamCmd c = streamCmd;
        if (c != null && (c.Flags & StreamCmdFlags.SetTimestamp)!=0)
        {
          //command has been since changed Don't set event 
          return;
        }
        else
        {
          CCLogger.DebugFormat("Setting gotoCompleteEvent");
          gotoCompleteEvent.Set();
          return;
        }
      }
    }

    internal unsafe void OnVideoLagging(long* gotoCode)
    {
      // Takes ownership of a long allocated with AllocHGlobal and frees it straight after reading,
      // so the caller must not touch the pointer afterwards.
      long code = *gotoCode;
      Marshal.FreeHGlobal((IntPtr)gotoCode);

      using (CLock lk = new CLock(streamCmdLock))
      {
        CStreamCmd c = streamCmd;
        // An explicit positioned command from the user takes priority over this internal re-seek.
        if (c != null && (c.Flags & StreamCmdFlags.SetTimestamp)!=0)
        {
          //command has been issued Don't perform internal goto command
          return;
        }

        try
        {
          // Re-seeks to the reported time at the current speed and direction. The command is
          // flagged Internal and gotoCompleteEvent is not reset, unlike user gotos.
          streamCmd = new CStreamCmd(code, bReversePlay, replaySpeed);
          streamCmd.Flags |= StreamCmdFlags.Internal;

          CCLogger.DebugFormat("CCPlayer::OnVideoLagging setting internal goto command: {0}", streamCmd);

          // The lock is released before signalling so the woken thread can read the command
          // immediately.
          lk.Unlock();
          try
          {
            var tmp = stopEvent;

            if (tmp!=null)
              tmp.Set();
          }
          catch (Exception) { }
        }
        catch (Exception) { }
      }
    }

    internal void OnRedrawOverlay()
    {
      FireEvent(redrawOverlay);
    }

    internal void OnOutOfMemory()
    {
      if (cmd != CCPlayerCommand.Stop)
      {
        SetError(Localizer.GetString("OutOfMemory"), 0);
        SetStatus(CCPlayerStatus.NoVideo);
      }
    }

    internal void OnSynchronizationUpdate()
    {
      if (synchronizationUpdated != null)
      {
        FireEvent(synchronizationUpdated);
      }
    }

    internal void OnImageSizeChanged(int width, int height)
    {
      // Updates the cached format size and repositions the graph window to match.
      format.Width = width;
      format.Height = height;
      UpdateGraphWindowPosition();
    }

    unsafe void SetError(string errorMsg, int imageIndex, bool bShowLogin)
    {
      // Marshals itself to the UI thread, because the presenter and the graph window must be
      // touched there.
      if (InvokeRequired)
      {
        BeginInvoke(new SetErrorDelegate(SetError), errorMsg, imageIndex, bShowLogin);
        return;
      }

      if (String.IsNullOrEmpty(errorMsg))
      {
        CCLogger.DebugFormat("Clearing error on player {0}", this);
      }
      else
      {
        Image currentImage = null;
        String currentText = null;
        errorPresenter.GetErrorImageAndText(ref currentImage, ref currentText);
        // Logs only when the text actually changes, so repeated callbacks with the same error do
        // not flood the log.
        if (!errorMsg.Equals(currentText))
        {
          CCLogger.DebugFormat("Setting error on player {0}: {1}", this, errorMsg);
        }
      }

      errorPresenter.SetErrorText(errorMsg, imageIndex, bShowLogin);

      // Empty text means recovered, so the graph window is shown again.
      if (String.IsNullOrEmpty(errorMsg))
      {
        graph->ShowVideo(true, true);
      }
    }

    internal void SetError(string errorMsg, int imageIndex)
    {
      SetError(errorMsg, imageIndex, false);
    }

    /// <summary>
    /// From a worker thread the handler is queued on the UI thread and does not block the caller;
    /// on the UI thread it runs synchronously.
    /// </summary>
    void FireEvent<TEvent>(EventHandler<TEvent> ev, TEvent evArgs) where TEvent : EventArgs
    {
      if (ev != null)
      {
        if (InvokeRequired)
        {
          BeginInvoke(ev, this, evArgs);
        }
        else
        {
          ev(this, evArgs);
        }
      }
    }

    internal void FireEvent(EventHandler ev)
    {
      if (ev != null)
      {
        if (InvokeRequired)
        {
          BeginInvoke(ev, this, EventArgs.Empty);
        }
        else
        {
          ev(this, EventArgs.Empty);
        }
      }
    }

    internal PlayerComponents.DisplayHandler DisplayManager
    {
      get
      {
        return displayHandler;
      }
    }

    internal void CancelDefaultDisplaySettings(Object sender, EventArgs e)
    {
      // A cancel is recorded only while a fetch is pending; GetDefaultDisplaySettings consumes and
      // clears it. The signature lets it be used directly as an event handler.
      using (var lk = new CLock(oDefaultDisplayLock))
      {
        if (bDefaultDisplayPending)
          bDefaultDisplayCancelled = true;
        lk.Unlock();
      }
    }

    internal List<object> DoDiagnoseRequest(DiagnoseRequest request)
    {
      CCDiagnoseProviderCached client = null;
      try
      {
        // Sends a single request through a cached client keyed by this player's diagnose id. Each
        // answer is deserialised into one object, in order. Failures are logged and give an empty
        // list, never null, and the channel is always closed.
        List<DiagnoseRequest> requests = new List<DiagnoseRequest>();
        requests.Add(request);
        client = (CCDiagnoseProviderCached)CachedClientFactory.CreateCachedClient<ICCDiagnoseProvider>(idDiagnoseProvider, serverAddress);
        List<byte[]> answers = client.DoRequest(requests);

        List<object> result = new List<object>();
        if (answers != null)
        {
          foreach (byte[] answer in answers)
          {
            result.Add(ObjectSerializer.ByteArrayToObject(answer));
          }
        }
        return result;
      }
      catch (Exception e)
      {
        Logging.qualeliaLogger.LogFormat(Logging.Level.Exception, "CCPlayer DoDiagnoseRequest failed: {0}", e.Message);
        return new List<object>();
      }
      finally
      {
        if (client != null)
        {
          client.CloseChannel();
        }
      }
    }

    internal ISyncMonitor SyncMonitor
    {
      set
      {
        syncMonitor = value;
      }
    }

    internal void NotifySyncMonitor(SyncMonitorNotifyArgs e)
    {
      if (e != null)
      {
        ISyncMonitor monitor = syncMonitor;
        if (monitor != null)
        {
          monitor.Notify(this, e);
        }
      }
    }

    internal unsafe bool DetachReplaySlave(CCPlayer slave)
    {
      // Detaches the slave's graph from its master. A null slave gives false.
      if (slave != null)
      {
        slave.graph->DetachFromMaster();
        return true;
      }
      return false;
    }

    internal unsafe void SeekUnsync(int nrFrames)
    {
      // Preconditions, in order: the player must be in Replay, the status must be NoRecords,
      // AccessDenied or Playing, the graph must be able to seek, and the frame count must be
      // non-zero. If any of these fails, the call does nothing.
      if (cmd != CCPlayerCommand.Replay)
        return;

      if (Status != CCPlayerStatus.NoRecords && Status != CCPlayerStatus.AccessDenied && Status != CCPlayerStatus.Playing)
        return;

      if (!graph->CanSeek() || nrFrames == 0)
        return;

      // The sign of the frame count sets the direction; for example, -3 switches a forward replay
      // to reverse.
      bool bDirectionChanged = bReversePlay != (nrFrames < 0);
      bReversePlay = nrFrames < 0;

      using (var lk = new CLock(streamCmdLock))
      {
        if (bDirectionChanged)
        {
          CStreamCmd c = streamCmd;
          // On a direction change without a pending position, a positioned command is built at the
          // current time, or at the goto time if the graph reports 0, so reverse starts where the
          // picture is.
          if (c == null || (c.Flags & StreamCmdFlags.SetTimestamp) == 0)
          {
            long code = CurrentTimeCode;
            if (code == 0)
              code = GotoTimeCode;

            streamCmd = new CStreamCmd(code, bReversePlay, replaySpeed);
            gotoCompleteEvent.Reset();
          }

          // The position moves by frames times frame duration. For example, with 400000 per frame
          // and -3 frames, a timestamp T becomes T-1200000.
          streamCmd.Timestamp += Format.FrameDuration * nrFrames;

          CDSGraphManager* tmp = graph;
          // For a single step, a non-zero seek timestamp from the graph replaces the computed one.
          if (tmp != null && (nrFrames == 1 || nrFrames == -1))
          {
            long frameCode = tmp->GetSeekTimeStamp();
            if (frameCode != 0)
              streamCmd.Timestamp = frameCode;
          }

          CCLogger.DebugFormat("Seek to {0}", CCTimeConverter.ConvertToLocalString(streamCmd.Timestamp));
        }
        else if (streamCmd != null)
        {
          // With the same direction, a pending command without a position has its timestamp
          // shifted. A positioned one instead gets a frame-seek request, and the new count
          // replaces any earlier count.
          if ((streamCmd.Flags & StreamCmdFlags.SetTimestamp) == 0)
          {
            streamCmd.Timestamp += Format.FrameDuration * nrFrames;
          }
          else
          {
            streamCmd.Flags |= StreamCmdFlags.DoSeekFrame;
            streamCmd.SeekFrames = nrFrames;
          }
        }
        else
        {
          // With nothing pending, a pure frame-seek command is queued.
          streamCmd = new CStreamCmd(nrFrames);
        }

        lk.Unlock();
        stopEvent.Set();
      }
    }

    internal void SetCommandUnsync(CCPlayerCommand value)
    {
      // Without an installed player, an address or a source, any command degrades to Stop.
      if (!PlayerInstalled || String.IsNullOrEmpty(serverAddress) || String.IsNullOrEmpty(sourceName))
      {
        value = CCPlayerCommand.Stop;
      }

      using (var lk = new CLock(cmdLock))
      {
        // Repeating the current command does nothing and fires no event. The lock is released
        // before ApplyCommand, which takes it again.
        if (cmd == value)
          return;
      }

      ApplyCommand(value);
      FireEvent(commandChanged, new CCCommandChangedEventArgs(value));
    }

    internal void SetGotoTimeCodeUnsync(long value)
    {
      // Outside Replay the value is only stored, for the next Replay start. In Replay it replaces
      // any pending command completely, which also drops a pending speed change or seek.
      gotoTimeCode = value;
      if (Command == CCPlayerCommand.Replay)
      {
        using (var lk = new CLock(streamCmdLock))
        {
          streamCmd = new CStreamCmd(gotoTimeCode, bReversePlay, replaySpeed);
          gotoCompleteEvent.Reset();
          lk.Unlock();
          stopEvent.Set();
        }
      }
    }

    internal void SetReplaySpeedUnsync(double value)
    {
      // Input is in percent. For example, -50 becomes -0.5 in reverse. Magnitudes below 1e-6 snap
      // to 0, but the direction is taken before the snap, so a tiny negative value still counts as
      // reverse.
      value = value / 100.0;
      bool bReverse = value < 0.0;
      if (value > -1e-6 && value < 1e-6)
        value = 0.0;

      // An unchanged speed and direction returns early and fires no SpeedChanged.
      if (replaySpeed == value && bReverse == bReversePlay)
        return;

      bool bDirectionChanged = bReversePlay != bReverse;
      bReversePlay = bReverse;
      replaySpeed = value;

      if (Command == CCPlayerCommand.Replay)
      {
        using (var lk = new CLock(streamCmdLock))
        {
          CStreamCmd c = streamCmd;
          // A pending speed command is updated in place; otherwise a new speed-only command
          // replaces whatever was pending.
          if (c != null && (c.Flags & StreamCmdFlags.SetSpeed) != 0)
          {
            c.Speed = replaySpeed;
            streamCmd.ReversePlay = bReversePlay;
          }
          else
          {
            streamCmd = new CStreamCmd(bReversePlay, replaySpeed);
          }

          // A direction change without a pending position is turned into a positioned command at
          // the current time, so playback reverses from the picture on screen.
          if (bDirectionChanged && (streamCmd.Flags & StreamCmdFlags.SetTimestamp) == 0)
          {
            long code = CurrentTimeCode;
            if (code == 0)
              code = GotoTimeCode;

            streamCmd = new CStreamCmd(code, bReversePlay, replaySpeed);
            gotoCompleteEvent.Reset();
          }

          CCLogger.DebugFormat("CCPlayer::ReplaySpeed::set command: {0}", streamCmd);
          lk.Unlock();
          stopEvent.Set();
        }
      }
      else if (Command == CCPlayerCommand.Live && replaySpeed == 0.0)
      {
        // In Live only a speed of 0 has an effect: it asks for the graph to pause.
        using (var lk = new CLock(streamCmdLock))
        {
          streamCmd = new CStreamCmd(StreamCmdFlags.PauseGraph);
          lk.Unlock();
          stopEvent.Set();
        }
      }

      FireEvent(speedChanged);
    }

    internal void SetKeyFramesOnlyUnsync(bool value)
    {
      if (bKeyFramesOnly == value)
        return;

      // bUpdate is computed before the field changes. For example, in Replay with speed already
      // forcing key frames, setting true does not change the actual mode, so nothing restarts, but
      // the event still fires.
      bool bUpdate = ActualKeyFramesOnly != value;
      bKeyFramesOnly = value;
      if (bUpdate)
        UpdateKeyFrameOnly();
      FireEvent(keyFramesOnlyChanged);
    }

    internal void ForceStatusChange()
    {
      // Re-raises both status events with the unchanged status, for listeners that attach late.
      CCStatusChangedEventArgs e = new CCStatusChangedEventArgs(status);
      FireEvent(statusChanged);
      FireEvent(statusChangedEx, e);
    }

    internal bool IsReversePlay
    {
      get
      {
        return bReversePlay;
      }
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      // In ActiveX mode, losing the handle tears the player down, unless it is already disposed.
      if (IsActiveX && !bDisposed)
      {
        CCLogger.DebugFormat("Handle destroyed of Active-X");
        DisposePlayer();
      }
      base.OnHandleDestroyed(e);
    }

    protected virtual unsafe CDSGraphManager* CreateGraphManager()
    {
      // Allocates raw unmanaged memory the size of the native struct; SetPlayer initialises it and
      // returns the pointer. If initialisation throws, the memory is freed and the exception
      // rethrown. Derived classes can override this.
      CDSGraphManager* graph = (CDSGraphManager*)Marshal.AllocHGlobal(sizeof(CDSGraphManager));
      try
      {
        if (graph != null)
        {
          return graph->SetPlayer(this);
        }
        else
        {
          return null;
        }
      }
      catch
      {
        Marshal.FreeHGlobal((IntPtr)graph);
        throw;
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      UpdateSize();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The player is torn down before the base control, and the finally block ensures the base
        // dispose runs even if the teardown throws.
        try
        {
          DisposePlayer();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    void InitServer(object state)
    {
      // The state is (address, requestDefaultDisplay), as queued by UpdateServerIsV4.
      var sta = (Tuple<string, bool>)state;
      var address = sta.Item1;
      var requestDefaultDisplay = sta.Item2;
      // Exchange to 1 lets only one probe run at a time. A call arriving while state is 1 skips
      // the probe; state 0 or 2 probes again.
      if (!string.IsNullOrEmpty(address) && Interlocked.Exchange(ref iServerInitState, 1) != 1)
      {
        var ok = false;
        try
        {
          int serverVersion;

          using (var server = new CCCommandClient(address))
          {
            serverVersion = server.GetServerVersion();

            // The major version is the top byte of the reported version. For example, 0x04010000
            // gives 4, which counts as V4.
            int majorVersion = (int)((uint)serverVersion >> 24);

            var v4 = majorVersion >= 4;

            // Put in cache for other players
            using (var lk = new CLock(ServerVersionCacheLock))
            {
              ServerAddressIsV4Cache[address] = v4;
            }
            ok = true;
          }
        }
        catch (Exception e)
        {
          CCLogger.Log(qualelia.Logging.Level.Exception, e.ToString());
        }
        finally
        {
          // The state ends at 2 after a successful probe or 0 after a failure, so a failed address
          // is retried on the next request.
          Interlocked.Exchange(ref iServerInitState, ok ? 2 : 0);
        }

        // The settings fetch runs on this same worker after the probe. A skipped probe queues it
        // separately instead.
        if (requestDefaultDisplay)
        {
          GetDefaultDisplaySettings(null);
        }
      }
      else if (requestDefaultDisplay)
      {
        ThreadPool.QueueUserWorkItem(GetDefaultDisplaySettings);
      }
    }

    void ApplyCommand(CCPlayerCommand value)
    {
      // Runs under cmdLock: Stop is set first, then the connect thread is stopped and the graph
      // destroyed (unless a destroy is already pending), and only then is the new command stored.
      // Old streaming is therefore always gone before new streaming starts.
      using (var cl = new CLock(cmdLock))
      {
        cmd = CCPlayerCommand.Stop;

        StopConnectThread();
        if (Interlocked.Exchange(ref pendingDestroyGraph, 1) == 0)
        {
          DestroyGraph();
        }

        CCLogger.LogFormat(Logging.Level.Info, "Setting command {0} for {1}\\{2}", value, serverAddress, sourceName);
        cmd = value;
        if (value == CCPlayerCommand.Live)
        {
          // Live works only for server sources. Live always plays at normal speed, so any other
          // speed is reset to 1.0 and SpeedChanged fires.
          if (!IsFileSource)
          {
            bool bSpeedReset = replaySpeed != 1.0;
            replaySpeed = 1.0;

            StartConnectThread();
            if (bSpeedReset && speedChanged != null) 
              FireEvent(speedChanged);
          }
        }
        else if (value == CCPlayerCommand.Replay)
        {
          // Replay always starts with a positioned command built from the goto time, speed and
          // direction, and resets gotoCompleteEvent.
          using (var lk = new CLock(streamCmdLock))
          {
            streamCmd = new CStreamCmd(gotoTimeCode, bReversePlay, replaySpeed);
            gotoCompleteEvent.Reset();
            lk.Unlock();
            StartConnectThread();
          }
        }
        else
        {
          // For Stop, the lock is released before showing the "no connection" text, because
          // SetError may marshal to the UI thread.
          cl.Unlock();

          SetError(Localizer.GetString("NoConnection"), 0);
        }
      }
    }

    unsafe void DestroyGraph()
    {
      // Runs only while a destroy is pending. Off the UI thread it cancels any queued create,
      // resets evDestroyGraph and re-posts itself to the UI thread, because the native graph is
      // torn down there.
      if (pendingDestroyGraph!=0)
      {
        if (InvokeRequired)
        {
          pendingCreateGraph = 0;
          evDestroyGraph.Reset();
          BeginInvoke(new MethodInvoker(DestroyGraph));
          return;
        }

        graph->Destroy();
        displayHandler.ImageOverlay.Destroy();
        graph->Cleanup();
        pendingDestroyGraph = 0;
      }
    }

    void StopStreaming(bool bDestroyGraph)
    {
      // Closes, in order, the alternative-stream preparer (after unsubscribing its ready event),
      // the live and replay stream sinks, and the streaming client, then forgets the format.
      if (liveStreamPreparer != null)
      {
        liveStreamPreparer.StreamReady -= this.OnAlternativeLiveStreamReady;
        liveStreamPreparer.Close();
        liveStreamPreparer = null;
      }

      var liveStream = this.liveStream;
      if (liveStream != null)
      {
        liveStream.Close();
        this.liveStream = null;
      }

      var replayStream = this.replayStream;
      if (replayStream != null)
      {
        replayStream.Close();
        this.replayStream = null;
      }

      var client = streamingClient;
      if (client!=null)
      {
        client.Dispose();
        streamingClient = null;
      }

      format = null;

      // The graph is destroyed only when asked and when no destroy is already pending.
      if (bDestroyGraph && Interlocked.Exchange(ref pendingDestroyGraph, 1) == 0)
      {
        DestroyGraph();
      }

      bMainstreamAccess = true;
    }

    bool OnVideoNoRecordsWithMessage(int noRecordsType, string message)
    {
      // Ignored once stopped. Type 3 first fires EosReached and then shows NoRecords. Types 1 and
      // 2 mean access denied, with the login button; type 2 uses the panic text. Any other type
      // shows NoRecords. A non-empty message replaces the default text. The method always returns
      // false.
      if (this.cmd == CCPlayerCommand.Stop)
      {
        return false;
      }
      if ((this.eosReached != null) && (noRecordsType == 3))
      {
        this.FireEvent(this.eosReached);
      }
      string str = message;
      switch (noRecordsType)
      {
        case 1:
        case 2:
          if (string.IsNullOrEmpty(message))
          {
            string key;
            if (noRecordsType == 2)
            {
              key = "AccessDeniedPanic";
            }
            else
            {
              key = "AccessDenied";
            }
            str = Localizer.GetString(key);
          }
          SetStatus(CCPlayerStatus.AccessDenied);
          SetError(str, 1, true);
          return false;
      }
      if (string.IsNullOrEmpty(message))
      {
        str = Localizer.GetString("NoRecords");
      }
      SetStatus(CCPlayerStatus.NoRecords);
      SetError(str, 2, false);
      return false;
    }

    void OnAlternativeLiveStreamReady(object sender, EventArgs e)
    {
      // Reads the field once; the signal is sent only while a preparer is still attached.
      var liveStreamPreparer = this.liveStreamPreparer;
      if (liveStreamPreparer != null)
      {
        stopEvent.Set();
      }
    }

    void StartConnectThread()
    {
      this.connectThread = new Thread(this.ConnectThreadRun);
      this.connectThread.Name = "garreNix connect thread";
      this.connectThread.Start();
    }

    void StopConnectThread()
    {
      if (this.connectThread != null)
      {
        // Cancels any queued graph creation, wakes the thread and aborts a blocking Open. It then
        // waits up to 30 seconds, and the reference is dropped whether or not the thread has
        // exited.
        pendingCreateGraph = 0;
        this.stopEvent.Set();
        try
        {
          var client = streamingClient;
          if (client!=null)
          {
            client.AbortOpen();
          }
        }
        catch (Exception){}

        this.connectThread.Join(0x7530); // 30.000 ms
        this.connectThread = null;
      }
    }

    bool CreateStreaming()
    {
      // Returns whether graph creation was requested. CreateGraph is posted to the UI thread at
      // most once, guarded by pendingCreateGraph.
      bool bCreatedGraph = false;

      CCStreamingInfo streamInfo = null;

      try
      {
        //X-reel video file
        if (IsFileSource)
        {
          var newstreamInfo = new CCStreamingInfo();
          if (Interlocked.Exchange(ref pendingCreateGraph, 1) == 0)
          {
            this.BeginInvoke(new Action<CCStreamingInfo>(this.CreateGraph), newstreamInfo);
          }
          bCreatedGraph = true;
        }
        else // camera
        {
          var client = streamingClient;
          // A faulted channel is reported as NotConnected, and its client is discarded so a new
          // one is created below.
          if (client != null && client.State==CommunicationState.Faulted)
          {
            CCLogger.DebugFormat("Stopping streaming for {0} because WCF channel is faulted", this);
            SetStatus(CCPlayerStatus.NotConnected);
            StopStreaming(false);
          }

          client = streamingClient;
          if (client == null)
          {
            CCLogger.DebugFormat("Creating streaming client for {0}", this);
            var newClient = new CCStreamingClient(this.serverAddress);
            streamingClient = newClient;
            // If Open fails, the new client is disposed and the method returns false without
            // setting an error.
            if (!newClient.Open(10000))
            {
              client = streamingClient;
              if (client != null)
              {
                client.Dispose();
              }

              streamingClient = null;

              return false;
            }
          }

          var sourceId = sourceName;
          if (cmd == CCPlayerCommand.Live)
          {
            var selection = liveStreamSelection;

            // For Live, a positive selection is folded into the source id; selection 0 or below
            // uses the plain source name.
            if (selection > 0)
              sourceId = CCLiveStreamData.CreateStreamId(sourceId, (int)selection);
          }

          client = streamingClient;
          streamInfo = client.GetCameraStreamInfo(sourceId);

          // The live stream list is refreshed from each response; a null response clears it.
          liveStreamDatas = streamInfo?.LiveStreams;
          
          if (this.CanServerStream(streamInfo))
          {
            if (this.StartNetworkStreaming(ref streamInfo, this.loginData))
            {
              if (Interlocked.Exchange(ref this.pendingCreateGraph, 1) == 0)
              {
                BeginInvoke(new System.Action<CCStreamingInfo>(this.CreateGraph), streamInfo);
              }
              bCreatedGraph = true;
            }
          }
          else
          {
            // When the server cannot stream, its own error text is shown if a response arrived,
            // otherwise "no connection". The client is then dropped.
            if (streamInfo != null)
            {
              SetError(streamInfo.ErrorMessage, 0);
            }
            else
            {
              SetError(Localizer.GetString("NoConnection"), 0);
            }
            client = streamingClient;
            if (client != null)
            {
              client.Dispose();
            }
            streamingClient = null;
            SetStatus(CCPlayerStatus.NotConnected);
          }
        }
      }

      catch (Exception ex)
      {
        // Any exception leaves the player NotConnected with "no connection" and no client.
        CCLogger.DebugFormat("Error retrieving camera stream info for {0} from {1}: {2}", sourceName, serverAddress, ex.Message);
        var client = streamingClient;
        if (client != null)
        {
          client.Dispose();
          streamingClient = null;
        }
        SetError(Localizer.GetString("NoConnection"), 0);
        SetStatus(CCPlayerStatus.NotConnected);
      }
      return bCreatedGraph;
    }

    void SetStatus(CCPlayerStatus newStatus)
    {
      // Events fire only on a real change and while statusLock is held. From a worker thread they
      // are queued, so handlers run later on the UI thread.
      using (CLock lk = new CLock(statusLock))
      {
        if (status != newStatus)
        {
          status = newStatus;

          CCStatusChangedEventArgs e = new CCStatusChangedEventArgs(newStatus);
          FireEvent(statusChanged);
          FireEvent(statusChangedEx, e);
        }
      }
    }

    void OnStatusChangedEx(Object sender, CCStatusChangedEventArgs e)
    {
      this.NotifySyncMonitor(new SyncMonitorNotifyArgs(NotifyAction.UpdateInfo));
    }

    void OnCommandChanged(Object sender, CCCommandChangedEventArgs e)
    {
      this.NotifySyncMonitor(new SyncMonitorNotifyArgs(NotifyAction.UpdateInfo));
    }

    bool CheckIfKeyFramesOnlyIsRequiredForSpeed(double speed)
    {
      // Forcing applies only in Replay faster than 1.0 in either direction. For example, a frame
      // duration of 400000 gives 1e7/400000 = 25 fps, so the limit is 100/25 = 4.0, and a stored
      // replaySpeed of 4.0 (400%) or more forces key frames. A frame duration of 0 or less is
      // treated as 400000. The method returns whether ActualKeyFramesOnly changed.
      bool oldVal = this.ActualKeyFramesOnly;

      var rspeed = Math.Abs(speed);

      //check if we need key frames only, because of the replay speed
      if (Command == CCPlayerCommand.Replay && rspeed > 1.0)
      {
        var f = this.format;
        if (f != null)
        {
          var frameRate = f.FrameDuration;
          if (frameRate <= 0)
          {
            frameRate = 400000; //40 ms;
          }
          var frameRaten = frameRate;
          var frameRatef = 1e7 / frameRaten;
          var speedlimit = 100.0 / frameRatef;

          bool tmp = this.replaySpeed >= speedlimit;

          bForcedKeyFrameOnlyForSpeed = tmp;

          if (tmp)
          {
            CCLogger.DebugFormat("FORCE KEYFRAMES ONLY: Framerate = {0} fps, speed = {1}, speedlimit = {2}", frameRatef, speed, speedlimit);
          }
        }
        else
        {
          bForcedKeyFrameOnlyForSpeed = false;
        }
      }
      else
      {
        bForcedKeyFrameOnlyForSpeed = false;
      }
      return oldVal != this.ActualKeyFramesOnly;
    }

    void UpdateKeyFrameOnly()
    {
      // In Replay the change takes effect through a re-seek: without a pending position, a
      // positioned command is built at the current time, or at the goto time if the current time
      // is 0. In Live, waking the thread is enough.
      if (Command == CCPlayerCommand.Replay)
      {
        using (var lk = new CLock(streamCmdLock))
        {
          if (streamCmd == null)
            streamCmd = new CStreamCmd(this.bReversePlay, this.replaySpeed);

          long code;
          if ((streamCmd.Flags & StreamCmdFlags.SetTimestamp) == 0)
          {
            code = CurrentTimeCode;
            if (code == 0)
              code = GotoTimeCode;

            streamCmd = new CStreamCmd(code, this.bReversePlay, this.replaySpeed);
            gotoCompleteEvent.Reset();
          }
          lk.Unlock();
          stopEvent.Set();
        }
      }
      else if (Command == CCPlayerCommand.Live)
      {
        stopEvent.Set();
      }
    }

    void OnRenderTargetMouseDoubleClick(Object sender, MouseEventArgs e)
    {
      // With the aspect ratio kept, the render target may be inset, so its offset is added to make
      // coordinates control-relative. For example, a target at (80,0) clicked at (10,5) reports
      // (90,5).
      MouseEventArgs me = new MouseEventArgs(e.Button, e.Clicks, renderTarget.Left + e.X, renderTarget.Top + e.Y, e.Delta);
      OnMouseDoubleClick(me);
    }

    void OnRenderTargetMouseUp(Object sender, MouseEventArgs e)
    {
      MouseEventArgs me = new MouseEventArgs(e.Button, e.Clicks, renderTarget.Left + e.X, renderTarget.Top + e.Y, e.Delta);
      OnMouseUp(me);
    }

    void OnRenderTargetMouseDown(Object sender, MouseEventArgs e)
    {
      // A double click with Shift toggles debug info and one with Ctrl resets its counters; with
      // both keys held, both happen.
      if (e.Clicks >= 2 && ((ModifierKeys & Keys.Shift) != 0))
      {
        ToggleShowDebugInfo();
      }
      if (e.Clicks >= 2 && ((ModifierKeys & Keys.Control) != 0))
      {
        ResetDebugInfoCounters();
      }

      MouseEventArgs me = new MouseEventArgs(e.Button, e.Clicks, renderTarget.Left + e.X, renderTarget.Top + e.Y, e.Delta);
      OnMouseDown(me);
    }

    void OnRenderTargetMouseMove(Object sender, MouseEventArgs e)
    {
      MouseEventArgs me = new MouseEventArgs(e.Button, e.Clicks, renderTarget.Left + e.X, renderTarget.Top + e.Y, e.Delta);
      OnMouseMove(me);
    }

    void OnErrorPresenterMouseDoubleClick(Object sender, MouseEventArgs e)
    {
      OnMouseDoubleClick(e);
    }

    void OnErrorPresenterMouseUp(Object sender, MouseEventArgs e)
    {
      OnMouseUp(e);
    }

    void OnErrorPresenterMouseDown(Object sender, MouseEventArgs e)
    {
      // Double-clicking the error panel opens the log file before the event is passed on.
      if (e.Clicks >= 2)
      {
        ShowLogFile();
      }
      OnMouseDown(e);
    }

    void OnErrorPresenterMouseMove(Object sender, MouseEventArgs e)
    {
      OnMouseMove(e);
    }

    void OnLoginButtonClicked(Object sender, EventArgs e)
    {
      LoginForm loginForm = new LoginForm(ServerAddress);

      loginForm.UserName = UserName;

      // Centres the dialog over the error panel. For example, a 400-pixel-wide panel and a
      // 300-pixel-wide form give an offset of 50.
      loginForm.StartPosition = FormStartPosition.Manual;
      var point = new Point(0, 0);
      var clientCpp = errorPresenter.PointToScreen(point);
      int dX = (errorPresenter.Width - loginForm.Width) / 2;
      clientCpp.X += dX;
      int dY = (errorPresenter.Height - loginForm.Height) / 2;
      clientCpp.Y += dY;

      loginForm.Location = clientCpp;

      if (loginForm.ShowDialog(errorPresenter) == DialogResult.OK)
      {
        CCLogger.DebugFormat("CCPlayer::OnLoginButtonClicked: {0} @ {1}", loginForm.UserName, ServerAddress);
        loginData = loginForm.LoginData;
        // A domain account cannot be used on a pre-V4 server, so it is marked unauthenticated and
        // the user is told. The event and the restart still follow.
        if (loginData.IsDomainAccount && loginData.IsAuthenticated && !ServerIsV4)
        {
          loginData.IsAuthenticated = false;
          MessageBox.Show(qualelia.CaptureCAM.Utility.Localizer.GetString("AdNotSupported"),
          qualelia.CaptureCAM.Utility.Localizer.GetString("ServerVersionError"),
          MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        if (loginChanged != null)
        {
          FireEvent(loginChanged, new CCLoginEventArgs(ServerAddress, loginData));
        }

        ApplyCommand(Command);
      }
      loginForm?.Dispose();
      // In ActiveX mode, focus is given back to the root window after the modal dialog closes.
      if (IsActiveX)
      {
        IntPtr hParentWnd = GetAncestor(Handle, GA_ROOT);
        if (hParentWnd != IntPtr.Zero) SetFocus(hParentWnd);
      }
    }

    void OnChangePwdButtonClicked(Object sender, EventArgs e)
    {
      ChangePwdForm changePwdForm = new ChangePwdForm(ServerAddress);
      changePwdForm.StartPosition = FormStartPosition.Manual;
      var point = new Point(0, 0);
      var clientCpp = errorPresenter.PointToScreen(point);
      int dX = (errorPresenter.Width - changePwdForm.Width) / 2;
      clientCpp.X += dX;
      int dY = (errorPresenter.Height - changePwdForm.Height) / 2;
      clientCpp.Y += dY;
      changePwdForm.Location = clientCpp;
      changePwdForm.ShowDialog(errorPresenter);
      changePwdForm?.Dispose();
      if (IsActiveX)
      {
        IntPtr hParentWnd = GetAncestor(Handle, GA_ROOT);
        if (hParentWnd != IntPtr.Zero) SetFocus(hParentWnd);
      }
    }

    bool UpdateServerIsV4(bool requestDefaultDisplay)
    {
      // Lock order is ServerVersionCacheLock, then oDefaultDisplayLock. A default-settings request
      // is dropped if one is already pending; otherwise this call claims the pending slot.
      using (var lk = new CLock(ServerVersionCacheLock))
      {
        if (requestDefaultDisplay)
        {
          using (var lk1 = new CLock(oDefaultDisplayLock))
          {
            if (bDefaultDisplayPending)
              requestDefaultDisplay = false;
            else
              bDefaultDisplayPending = true;
            lk1.Unlock();
          }
        }

        if (String.IsNullOrEmpty(serverAddress))
          return false;

        // The cache is trusted only after a successful probe and only if it holds this address.
        // Any other case queues InitServer, which carries the settings request, and returns true
        // until the real answer is known.
        if (iServerInitState == 2)
        {
          bool v4;

          if (ServerAddressIsV4Cache.TryGetValue(serverAddress, out v4))
          {
            if (requestDefaultDisplay)
            {
              ThreadPool.QueueUserWorkItem(GetDefaultDisplaySettings);
            }
            return v4;
          }
        }

        ThreadPool.QueueUserWorkItem(InitServer, Tuple.Create(serverAddress, requestDefaultDisplay));

        return true;
      }
    }

    void GetDefaultDisplaySettings(object state)
    {
      // Waits briefly before reading the flags, so that a display change made straight after the
      // source change can still cancel the fetch.
      Thread.Sleep(100);
      using (var lk = new CLock(oDefaultDisplayLock))
      {
        bDefaultDisplayPending = false;
        // A cancel is consumed here, and the server's settings are skipped this time.
        if (bDefaultDisplayCancelled)
        {
          bDefaultDisplayCancelled = false;
        }
        else
        {
          // The lock is released before the network call so cancels are not blocked while it runs.
          lk.Unlock();
          try
          {
            DiagnoseRequest request = new DiagnoseRequest(CCDiagnoseType.DefaultDisplaySettings, -1);
            request.CameraId = sourceName;

            List<object> result = DoDiagnoseRequest(request);
            if (result.Count == 0)
              return;

            string data = result[0] as string;
            if (string.IsNullOrEmpty(data))
              return;

            XmlDocument doc = new XmlDocument();
            // External references in the returned XML are not resolved. A missing
            // DefaultDisplaySettings root, empty data or any error leaves the display unchanged.
            doc.XmlResolver = null;
            doc.LoadXml(data);
            XmlElement root = doc["DefaultDisplaySettings"];
            if (root==null)
              return;

            CameraDisplayConfig config = new CameraDisplayConfig();
            config.LoadFromXml(root, true);

            LoadDefaultDisplaySettings(config);
          }
          catch (Exception)
          { }
        }
      }
    }

    void LoadDefaultDisplaySettings(CameraDisplayConfig config)
    {
      // Skipped once the control is disposing or disposed. Otherwise it runs on the UI thread and
      // applies brightness, contrast, saturation, hue, rotation, flip and relative zoom, then
      // raises DefaultDisplayLoaded synchronously. Any failure is swallowed.
      if (this.Disposing || this.IsDisposed)
        return;
      if (InvokeRequired)
      {
        BeginInvoke(new Action<CameraDisplayConfig>(LoadDefaultDisplaySettings), config);
        return;
      }
      try
      {
        ImageAdjustment.Brightness.SetValue((float)config.Brightness, true);
        ImageAdjustment.Contrast.SetValue((float)config.Contrast, true);
        ImageAdjustment.Saturation.SetValue((float)config.Saturation, true);
        ImageAdjustment.Hue.SetValue((float)config.Hue, true);
        displayHandler.Rotation = config.Rotation;
        displayHandler.Flip = config.Flip;
        displayHandler.SetRelativeZoom(config.ZoomCenter, config.ZoomFactor);

        if (defaultDisplayLoaded!=null)
          defaultDisplayLoaded(this, EventArgs.Empty);
      }
      catch (Exception)
      { }
    }
  }
}
