/*
 * Declares the WCF service contracts a client uses to talk to the recording server, plus three
 * plain interfaces a client implements to follow it. Most contracts are request and reply;
 * ICCManagement and ICCConfigSession are duplex, so the server calls the client back on
 * ICCManagementCallback and ICCConfigSessionCallback over the same channel. Several operations
 * come in pairs, one taking a user name and password and a V4 one taking LoginData. Operations
 * that change the server take a Guid session id, the type of CCConfigSessionData.SessionId that
 * OpenSession answers with. Operations marked FaultContract(typeof(CCError)) report failures as
 * FaultException<CCError>.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace qualelia.CaptureCAM
{
    /// <summary>Commands to the recording server (protect, lock, panic, ...).</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCCommand
    {
        [OperationContract]
        int GetServerVersion();

        /// <summary>
        /// A FaultContract lets the server send a typed fault, which the client catches as
        /// FaultException&lt;CCError&gt; and reads through Detail.ErrorMessage; commandId carries a
        /// CommandID value as an int.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void DoCommand(int commandId, string cameraId, string userName, string password, string argument, long begin, long end);

        /// <summary>
        /// Same command as DoCommand, with the credentials in one LoginData object instead of two
        /// strings.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void DoCommandV4(int commandId, string cameraId, LoginData login, string argument, long begin, long end);
    }

    /// <summary>Status, licence, segments and configuration of the recording server.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCDiagnostics
    {
        [OperationContract]
        CCStatus GetStatus();

        [OperationContract]
        CameraStatus GetCameraStatus(string cameraId);

        [OperationContract]
        LicenseInfo GetLicenseInfo();

        [OperationContract]
        CCSegment[] GetCameraSegments(string cameraId);

        [OperationContract]
        List<ClientConnectionInfo> GetClientConnections();

        [OperationContract]
        string GetConfiguration();

        [OperationContract]
        List<CCSequence> GetSequences(string cameraId, string nameFilter, long beginFilter, long endFilter);

        /// <summary>
        /// right is one RightId bit value; HasRightV4 asks the same question with LoginData.
        /// </summary>
        [OperationContract]
        bool HasRight(string userName, string password, string cameraId, uint right);

        [OperationContract]
        bool HasRightV4(LoginData login, string cameraId, uint right);
    }

    /// <summary>Diagnose requests; each answer is a serialized object.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCDiagnoseProvider
    {
        [OperationContract]
        List<byte[]> DoRequest(List<DiagnoseRequest> requests);
    }

    /// <summary>Browsing of the server's drives and folders.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCServerBrowse
    {
        [OperationContract]
        List<ServiceReference.ServerDriveInfo> GetDrives();

        [OperationContract]
        List<string> GetDirectories(string path);

        [OperationContract]
        bool DirExists(string path);

        [OperationContract]
        ServiceReference.ServerStorageInfo GetStorageInfo(string location);

        [OperationContract]
        ServiceReference.VideoStorageInfo GetVideoStorageInfo(string location);

        [OperationContract]
        List<ServiceReference.ServerFileInfo> GetFilesInFolder(string path, string filter);
    }

    /// <summary>Download of a file of the server.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCFileRetrieve
    {
        /// <summary>
        /// The caller reads the file from the returned Stream and should dispose it when finished.
        /// </summary>
        [OperationContract]
        Stream RetrieveFile(string path);
    }

    /// <summary>Callback of the management service: reports and the end of an operation.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCManagementCallback
    {
        /// <summary>
        /// One-way: the server sends without waiting for a reply, so an exception in the client's
        /// handler does not reach the server.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OperationFinished(int id);

        [OperationContract(IsOneWay = true)]
        void Report(int id, ValidationMessage[] messages);

        /// <summary>
        /// Two-way, unlike the other two callbacks: the server waits for the client to return the
        /// file's bytes.
        /// </summary>
        [OperationContract]
        byte[] GetFileContent(string filepath);
    }

    /// <summary>Server management: login, capture service start/stop, configuration apply.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM", CallbackContract = typeof(ICCManagementCallback))]
    public interface ICCManagement
    {
        /// <summary>Registers the caller's callback; the answer is the id the reports carry.</summary>
        [OperationContract]
        int RegisterClient();

        [OperationContract]
        bool Login(string userName, string password);

        [OperationContract]
        bool LoginV4(LoginData login);

        /// <summary>
        /// WCF returns the out error string in the same reply as the bool result; a fault arrives
        /// as CCError instead.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        bool ManageCaptureService(Guid sessionId, CaptureServiceManagementCommand command, out string error);

        /// <summary>
        /// Returns nothing itself; progress reaches the client through the callback's Report and
        /// OperationFinished, both tagged with the id from RegisterClient, so the client registers
        /// before it applies.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CCError))]
        void ApplyConfiguration(Guid sessionId, string xmlConfiguration, bool isV4);

        [OperationContract]
        int GetGigEDiagnosticsPort();
    }

    /// <summary>Monitor of one management client (apply progress and result).</summary>
    public interface ICCManagementMonitor : ICCManagementCallback, IDisposable
    {
        Guid ClientId { get; set; }
        int ClientIdAsInt { get; set; }
        bool IsApplyingConfiguration { get; set; }
        string Feedback { get; set; }
        string[] ValidationErrors { get; set; }
        /// <summary>
        /// A ManualResetEvent stays signalled until Reset is called, so a monitor reused for a
        /// second apply has to be reset first or a waiter returns at once.
        /// </summary>
        ManualResetEvent WaitHandle { get; }
        void OnException(Exception ex);
        void OnForciblyClosed();
    }

    /// <summary>Shows the progress of an apply.</summary>
    public interface ICCVisualManagementMonitor
    {
        void CameraFinished(string id, bool isError);
        void ApplyInit(int amount);
        void AddMessages(ValidationMessage[] messages);
    }

    /// <summary>Shows the server and camera status.</summary>
    public interface ICCVisualStatusMonitor
    {
        void UpdateStatus(string servername, CCStatus status);
        void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly);
    }

    /// <summary>Callback of the configuration session service.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCConfigSessionCallback
    {
        [OperationContract(IsOneWay = true)]
        void RegisterSession();

        /// <summary>
        /// Two-way: the server waits for the client's Guid answer, unlike the one-way
        /// RegisterSession.
        /// </summary>
        [OperationContract]
        Guid KeepSessionAlive();
    }

    /// <summary>One configuration session per server at a time.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM", CallbackContract = typeof(ICCConfigSessionCallback))]
    public interface ICCConfigSession
    {
        /// <summary>
        /// Check IsSuccess of the answer before using its SessionId.
        /// </summary>
        [OperationContract]
        CCConfigSessionData OpenSession(string userName);

        [OperationContract]
        void ChangeUserName(Guid sessionId, string userName);

        [OperationContract]
        void CloseSession();
    }

    /// <summary>Users and rights of the server.</summary>
    [ServiceContract(Namespace = "http://qualelia.CaptureCAM")]
    public interface ICCUserManagement
    {
        [OperationContract]
        bool IsUserManagementOn();

        /// <summary>
        /// Answers with a CUserOperationResult rather than the bool of ICCManagement.Login.
        /// </summary>
        [OperationContract]
        CUserOperationResult Login(string userName, string password);

        [OperationContract]
        CUserOperationResult LoginV4(LoginData login);

        [OperationContract]
        void Logout();

        [OperationContract]
        string GetListOfUsers();

        [OperationContract]
        List<MappedAdGroup> GetMappedAdGroups();

        /// <summary>
        /// Unlike the read operations above, SetPassword and ApplyUsers take a session id.
        /// </summary>
        [OperationContract]
        CUserOperationResult SetPassword(string userName, string password, Guid sessionId);

        [OperationContract]
        CUserOperationResult ApplyUsers(string usersXml, Guid sessionId);
    }
}
