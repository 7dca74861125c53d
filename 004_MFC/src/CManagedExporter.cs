/*
 * Exports a recorded time range from a CaptureCAM source to a file, keeping the native progress
 * interface and event handle given at construction for reporting. Connect must run before
 * StartExportVideo, and Close releases the player.
 */
using qualelia.CaptureCAM;

partial class CManagedExporter : ICCExportProgress
{
    /// <summary>
    /// Standard Win32 access-denied HRESULT, returned when the player does not allow export.
    /// </summary>
    private const int E_ACCESSDENIED = unchecked((int)0x80070005);

    public unsafe CManagedExporter(IVideoExporterProgress* pProgress, void* hEvent)
    {
        if (!ManagedHelper.IsActiveXInitialized)
            ManagedHelper.InitActiveX();
        this.pProgress = pProgress;
        this.hEvent = hEvent;
        player = new CCPlayer();
    }

    public void Connect(string controlAddress, string sourceName, string userName, string password)
    {
        // Stops the player before its server address and source are changed.
        player.Command = CCPlayerCommand.Stop;
        player.ServerAddress = controlAddress;
        player.SourceName = sourceName;
        new CLoginHelper(player).SetLogin(userName, password);
    }

    public int StartExportVideo(string filename, long startTime, long endTime)
    {
        exportEndTime = endTime;
        if (!player.IsExportAllowed())
            return E_ACCESSDENIED;

        // A rejected export is reported through Finished, so the method still returns 0.
        if (!player.Export(filename, startTime, endTime, this))
            Finished(false, "Invalid arguments");
        return 0;
    }

    public void Close()
    {
        if (player != null)
        {
            // Nulling after Dispose makes a repeated Close a no-op.
            player.Dispose();
            player = null;
        }
    }

    public string Error
    {
        get
        {
            return error;
        }
    }

    private CCPlayer player = null;
    private unsafe IVideoExporterProgress* pProgress;
    private unsafe void* hEvent;
    private string error = null;
    private long exportEndTime;
}
