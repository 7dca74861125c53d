/*
 * Sends one capture-server command, with begin and end values, to a single server, either once for
 * the whole server or once per added camera. ExecuteAsync runs the work on a task whose result is
 * the caller's server index. When cameras have been added, each camera runs on its own task with
 * its own client, and a callback reports (server index, camera index) as each camera completes.
 * Failures are caught and stored as text: server-level errors go to ErrorMessage and per-camera
 * errors to that camera's progress entry. TryGetCameraProgress reads those entries while the
 * command runs or after it ends.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using qualelia.CaptureCAM;
using qualelia.Logging;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    class ServerCommand
    {
        public string ServerAddress;
        public object Tag;
        private int Command;
        private string UserName;
        private string Password;
        private string CmdArg;
        private bool ServerIsV4;
        public string ErrorMessage;
        private List<CameraProgress> Cameras;
        private long begin;
        private long end;

        public ServerCommand(string serverAddress, int command, string user, string password, string cmdArg, long dtBegin, long dtEnd, bool serverIsV4, object tag = null)
        {
            this.ServerAddress = serverAddress;
            this.Command = command;
            this.UserName = user;
            this.Password = password;
            this.CmdArg = cmdArg;
            this.ServerIsV4 = serverIsV4;
            this.Tag = tag;

            this.ErrorMessage = null;

            this.begin = dtBegin;
            this.end = dtEnd;

            Cameras = new List<CameraProgress>();
        }

        public void AddCamera(CamControl control)
        {
            // A null control is ignored, so CameraAmount counts only real cameras.
            if (control == null)
                return;
            Cameras.Add(new CameraProgress(control));
        }

        public bool TryGetCameraProgress(int index, out bool finished, out string errormsg)
        {
            // Only an index past the end is rejected; finished is then false and errormsg explains
            // why.
            if (Cameras.Count <= index)
            {
                finished = false;
                errormsg = "Index out of range";
                return false;
            }
            CameraProgress pr = Cameras[index];
            // Finished becomes true once the camera's attempt ends, whether it succeeded or not;
            // ErrorMessage stays null on success.
            finished = pr.Finished;
            errormsg = pr.ErrorMessage;
            return true;
        }

        public bool TryGetCameraProgress(int index, out bool finished, out string errormsg, out string camname)
        {
            if (!TryGetCameraProgress(index, out finished, out errormsg))
            {
                camname = string.Empty;
                return false;
            }
            CameraProgress pr = Cameras[index];
            camname = pr.CamControl.GetCameraName();
            return true;
        }

        public int CameraAmount
        {
            get
            {
                return Cameras.Count;
            }
        }

        public Task<int> ExecuteAsync(CancellationToken cancelToken, int index, Action<int, int> cameraExectionFinishedCallback)
        {
            // The index travels as task state and comes back as the result, so a caller waiting on
            // several servers can tell which one completed; a token already cancelled keeps the
            // task from running at all.
            return Task.Factory.StartNew<int>(
                (state) =>
                {
                    int i = (int)state;
                    Execute(cancelToken, i, cameraExectionFinishedCallback);
                    return i;
                }, index, cancelToken
            );
        }

        private LoginData GetLoginData()
        {
            // A cached login for this server address takes precedence; otherwise the constructor's
            // user name and password are sent, marked as authenticated.
            UserCacheEntryEx user = UsersCache.GetUser(ServerAddress) as UserCacheEntryEx;
            if (user != null)
                return user.GetLoginData();
            return new LoginData(UserName, Password) { IsAuthenticated = true };
        }

        private void Execute(CancellationToken ct, int serverIndex, Action<int, int> cameraExectionFinishedCallback)
        {
            qualeliaLogger.DebugFormat("ExecuteServerCommand with id {0} for server {1} STARTED", Command, ServerAddress);
            CCCommandClient client = null;
            try
            {
                // Without cameras, a single command goes to the server with a null camera id.
                if (Cameras.Count == 0)
                {
                    ct.ThrowIfCancellationRequested();
                    try
                    {
                        client = new CCCommandClient(ServerAddress);
                        // V4 servers take a LoginData object; other servers get the plain user
                        // name and password through the legacy call, whose obsolete-member warning
                        // is suppressed.
                        if (ServerIsV4)
                        {
                            client.DoCommandV4(Command, null, GetLoginData(), CmdArg, begin, end);
                        }
                        else
                        {
#pragma warning disable 612
                            client.DoCommand(Command, null, UserName, Password, CmdArg, begin, end);
#pragma warning restore 612
                        }
                    }
                    catch (FaultException<CCError> fault)
                    {
                        // A fault returned by the server is kept as its error text rather than
                        // rethrown.
                        ErrorMessage = fault.Detail.ErrorMessage;
                    }
                }
                else
                {
                    var tasks = new Task<int>[Cameras.Count];
                    for (int i = 0; i < Cameras.Count; i++)
                    {
                        // Camera tasks start with CancellationToken.None so that every camera task
                        // runs and records a result; the per-camera Execute checks cancellation
                        // itself and marks the camera as cancelled.
                        var task = Task.Factory.StartNew<int>(
                            (state) =>
                            {
                                int j = (int)state;
                                Execute(Cameras[j], ct, j);
                                return j;
                            }, i, CancellationToken.None
                        );
                        // The per-camera Execute catches every exception, so tasks normally
                        // complete and the callback fires once per camera with its index; this
                        // continuation runs independently of the WaitAll below.
                        task.ContinueWith((t) =>
                        {
                            if (!t.IsFaulted && cameraExectionFinishedCallback != null)
                            {
                                cameraExectionFinishedCallback(serverIndex, t.Result);
                            }
                        });
                        tasks[i] = task;
                    }

                    Task[] wait = tasks;
                    // Blocks this server's task until every camera attempt has finished.
                    Task.WaitAll(wait);
                }
            }
            catch (EndpointNotFoundException endpointnotfound)
            {
                // With an inner exception the server is reported as not connected; without one the
                // OldServer status text is used.
                if (endpointnotfound.InnerException != null)
                    ErrorMessage = Resources.StatusForm_Error_NotConnected;
                else
                    ErrorMessage = Resources.StatusForm_Error_OldServer;
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Mono's net.tcp channel throws the socket error itself where .NET wraps it in an
                // EndpointNotFoundException: the server can't be reached.
                ErrorMessage = Resources.StatusForm_Error_NotConnected;
            }
            catch (OperationCanceledException)
            {
                qualeliaLogger.DebugFormat("Command with ID {0} was cancelled on server {1}", Command, ServerAddress);
                ErrorMessage = Resources.StatusForm_Error_Cancelled;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                // The client is closed on every path, including cancellation and errors.
                if (client != null)
                    client.SafeClose();
                qualeliaLogger.DebugFormat("ExecuteServerCommand with id {0} for server {1} FINISHED", Command, ServerAddress);
            }
        }

        private void Execute(CameraProgress cam, CancellationToken ct, int camIndex)
        {
            CCCommandClient client = null;
            try
            {
                // Cancellation is checked before connecting, after opening and after the command,
                // so a cancel that arrives during the call still skips the video segment refresh.
                ct.ThrowIfCancellationRequested();
                client = new CCCommandClient(ServerAddress);
                client.Open();
                ct.ThrowIfCancellationRequested();
                if (ServerIsV4)
                {
                    client.DoCommandV4(Command, cam.CamControl.CameraId, GetLoginData(), CmdArg, begin, end);
                }
                else
                {
#pragma warning disable 612
                    client.DoCommand(Command, cam.CamControl.CameraId, UserName, Password, CmdArg, begin, end);
#pragma warning restore 612
                }
                ct.ThrowIfCancellationRequested();
                // Video segments are refreshed only after the command returned without error.
                cam.CamControl.UpdateVideoSegments();
            }
            catch (FaultException<CCError> fault)
            {
                cam.ErrorMessage = fault.Detail.ErrorMessage;
            }
            catch (OperationCanceledException)
            {
                qualeliaLogger.DebugFormat("Command with ID {0} was cancelled on camera {1}", Command, cam.CamControl.CameraId);
                cam.ErrorMessage = Resources.StatusForm_Error_Cancelled;
            }
            catch (Exception ex)
            {
                cam.ErrorMessage = ex.Message;
            }
            finally
            {
                // Set in finally so that progress polling sees the camera as finished after
                // success, a fault, cancellation or any other error.
                cam.Finished = true;
                if (client != null)
                    client.SafeClose();
            }
        }

        /// <summary>
        /// Per-camera state that a worker task writes and TryGetCameraProgress reads.
        /// </summary>
        class CameraProgress
        {
            public CamControl CamControl;
            public string ErrorMessage;
            public bool Finished;

            public CameraProgress(CamControl control)
            {
                this.CamControl = control;
                this.Finished = false;
                this.ErrorMessage = null;
            }
        }
    }
}
