/*
 * Validates a pending camera change against the whole server configuration, sends the
 * configuration to the server, and handles the end of that send. ValidateConfig drives validation
 * under serverConfigLock. It either confirms that every camera will be cleared, or it adds the
 * camera's CamConfig to serverConfiguration.Cameras for the time being. It then runs the name,
 * storage, file-size, stream and video-format checks in that order, and takes the camera out again
 * on the first failure. The duplicate checks gather offenders through AddDuplicate into
 * dictionaries keyed by directory or port, and ValidateConfig turns them into messages.
 * ApplyConfigToServer logs in when user management is active and sets iIsApplyingConfig;
 * OnApplyConfigFinished clears that flag, refreshes the UI state and recomputes the total frame
 * rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using qualelia.CaptureCAM.Controls;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.LiveView;
using DevExpress.XtraTreeList;
using System.ServiceModel;
using qualelia.Logging;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using System.Windows.Forms;
using qualelia.CaptureCAM.Utility.AD;
using qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement;
using CamConfig = qualelia.CaptureCAM.CameraConfig;
using System.Threading;
using qualelia.CaptureCAM.Services;
using System.Security.Principal;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    public partial class ServerConfigViewmodel : BaseBindingObject, TreeList.IVirtualTreeListData, CameraConfig.IOnvifLoaderMonitor, IProgress
    {
        #region validation

        /// <summary>
        /// Returns true when the change may go ahead. On success, and on the file-size and
        /// video-format failures that the user decides in a dialog, error is null; otherwise it
        /// holds the messages to show. A null camVm validates the configuration as it stands. A
        /// non-null camVm is checked against the other cameras and, on success, stays in
        /// serverConfiguration.Cameras and replaces any view model with the same CamConfigVmId. A
        /// progress step is added under validationTreeNode as each check starts.
        /// </summary>
        private bool ValidateConfig(CameraConfigViewModel camVm, ValidationMessageTreeNode validationTreeNode, out string [] error)
        {
            // serverConfigLock is held for the whole validation, dialogs included, so code that
            // also takes this lock cannot change the camera list between the temporary add and its
            // removal on failure.
            using (Locker locker = Locker.AcquireLock(serverConfigLock))
            {
                // A failed acquisition is reported as a generic validation error instead of
                // running the checks without the lock.
                if (!locker.LockAcquired)
                {
                    qualeliaLogger.Log(Level.Exception, "ServerConfigViewmodel TryAddNewCamera No lock acquired");
                    error = new string[] { Properties.Resources.CameraConfiguration_Validation_UnknownException };
                    return false;
                }

                // Without a configuration there is nothing to validate against, so this is
                // reported as the same generic error.
                if (serverConfiguration == null)
                {
                    qualeliaLogger.Log(Level.Exception, "Unreferenced serverConfiguration");
                    error = new string[] { Properties.Resources.CameraConfiguration_Validation_UnknownException };
                    return false;
                }

                // When an existing camera is edited, or the whole configuration is validated, and
                // no cameras are left, the server would be cleared, so the user must confirm. A
                // new camera never reaches this dialog because it is about to be added.
                if (camVm == null || !camVm.IsNewCamera) //check for deleting all cameras
                {
                    if (serverConfiguration.Cameras == null || serverConfiguration.Cameras.Count == 0)
                    {
                        // result starts as YesNo, which is not Yes, so anything other than an
                        // explicit Yes from one of the dialogs cancels the clear.
                        ExtendedDialogResult result = ExtendedDialogResult.YesNo;
                        bool success = false; //else Dialog cannot pop up
                        IFormInvoker formInvoker = serverConfigControl;
                        if (formInvoker != null)
                        {
                            bool isDeadLocked;
                            // The dialog is marshalled through the control's SafeInvoke. success
                            // reports whether that worked; if it did not, or there is no control,
                            // the dialog is shown directly below.
                            result = formInvoker.SafeInvoke(ExtendedDialogResult.YesNo, new Func<Form, string, bool, System.Windows.Forms.IWin32Window, bool, ExtendedDialogResult>(DialogForm.ShowYesNo), out isDeadLocked, out success, (Form)Program.Base, Properties.Resources.ClearServerConfiguration_Warning, true, formInvoker as System.Windows.Forms.IWin32Window, false);
                        }
                        if (!success)
                            result = DialogForm.ShowYesNo((Form)Program.Base, Properties.Resources.ClearServerConfiguration_Warning, true, false);

                        // A confirmed clear returns at once with no error, and the later checks do
                        // not run.
                        if (result == ExtendedDialogResult.Yes)
                        {
                            error = null;
                            return true;
                        }

                        // Declining yields a single error holding the cancel message.
                        error = new string[] { Properties.Resources.ApplyForm_CancelClear };
                        return false;
                    }
                }

                // newCamconfig stays null in the whole-configuration case, which is what every
                // later failure branch tests before it removes the temporary entry.
                CamConfig newCamconfig = null;
                if (camVm != null) //not clear all situation
                {
                    //check for duplicate camera names
                    newCamconfig = camVm.CamConfig;
                    if (newCamconfig == null)
                    {
                        qualeliaLogger.Log(Level.Exception, "ServerConfigViewmodel TryAddNewCamera Unreferenced Camconfig received");
                        error = new string[] { Properties.Resources.CameraConfiguration_Validation_UnknownException };
                        return false;
                    }
                    if (serverConfiguration.Cameras == null)
                        serverConfiguration.Cameras = new List<CamConfig>();
                    // The candidate joins the list before the checks so that the whole-list checks
                    // (file size and video format) see it. The pairwise checks skip it because
                    // they exclude entries with camVm's Id. Every failure branch below removes it
                    // again; on success it stays in the list.
                    serverConfiguration.Cameras.Add(newCamconfig);
                }

                applyMessageTree.AddChild(validationTreeNode, Properties.Resources.ApplyForm_Validate_CameraNames, false);
                List<string> duplicateNames;
                // On failure duplicateNames holds each clashing name once. Each name becomes one
                // formatted message, and all of them are joined into one log entry.
                if (!CheckCameraNames(camVm, out duplicateNames))
                {
                    int iNrDuplicates = duplicateNames.Count;
                    string errorLog = string.Empty;
                    if (iNrDuplicates == 0)
                        error = null;
                    else
                    {
                        error = new string[iNrDuplicates];
                        for (int i = 0; i < iNrDuplicates; ++i)
                        {
                            // A null name is formatted as empty text.
                            string duplicateName = duplicateNames[i] ?? string.Empty;
                            string duplicate = string.Format(Properties.Resources.CameraConfiguration_Validation_DuplicateName, duplicateName);
                            errorLog += "\r\n" + duplicate;
                            error[i] = duplicate;
                        }
                    }
                    qualeliaLogger.Log(Level.Exception, "ServerConfigViewmodel ValidateConfig Duplicate camera names : " + errorLog);
                    // Undo the temporary add so that a rejected camera does not stay in
                    // serverConfiguration.
                    if (newCamconfig != null) serverConfiguration.Cameras.Remove(newCamconfig);
                    return false;
                }
                //check for duplicate storage
                applyMessageTree.AddChild(validationTreeNode, Properties.Resources.ApplyForm_Validate_Storage, false);
                Dictionary<string, List<string>> duplicateStorages;
                // Each dictionary entry is one shared directory with the cameras writing to it,
                // and it becomes one message naming that directory and those cameras.
                if (!CheckStorageDuplicates(camVm, out duplicateStorages))
                {
                    int iNrDuplicates = duplicateStorages.Count;
                    string errorLog = string.Empty;
                    if (iNrDuplicates > 0)
                    {
                        error = new string[iNrDuplicates];
                        int i = 0;
                        foreach (KeyValuePair<string, List<string>> kvp in duplicateStorages)
                        {
                            // Joins the camera names with commas, and the trailing comma is then
                            // cut off, so "CamA,CamB," becomes "CamA,CamB".
                            string camList = kvp.Value.Aggregate(string.Empty, (acc, cam) => { return acc + cam + ","; });
                            if (camList.Length > 0)
                                camList = camList.Substring(0, camList.Length - 1);
                            string duplicate = string.Format(Properties.Resources.CameraConfiguration_Validation_DuplicateStorage, kvp.Key, camList);
                            errorLog += "\r\n" + duplicate;
                            error[i++] = duplicate;
                        }
                    }
                    else
                        error = null;
                    qualeliaLogger.Log(Level.Exception, "ServerConfigViewmodel ValidateConfig Duplicate storage : " + errorLog);
                    if (newCamconfig != null) serverConfiguration.Cameras.Remove(newCamconfig);
                    return false;
                }
                applyMessageTree.AddChild(validationTreeNode, Properties.Resources.ApplyForm_Validate_StorageFileSize, false);
                // This check asks the user itself and returns false when the change is not
                // confirmed, so no message array is built here.
                if (!CheckStorageFileSize())
                {
                    error = null;
                    if (newCamconfig != null) serverConfiguration.Cameras.Remove(newCamconfig);
                    return false;
                }
                //check for duplicate streams
                applyMessageTree.AddChild(validationTreeNode, Properties.Resources.ApplyForm_Validate_Streams, false);
                Dictionary<string, List<string>> duplicateStreams;
                // Entries under the empty key are port clashes between cameras. Entries keyed by a
                // port number are cameras whose own live and replay ports are equal.
                if (!CheckStreamConfigurations(camVm, out duplicateStreams))
                {
                    int iNrDuplicates = duplicateStreams.Count;
                    string errorLog = string.Empty;
                    if (iNrDuplicates > 0)
                    {
                        error = new string[iNrDuplicates];
                        int i = 0;
                        foreach (var kvp in duplicateStreams)
                        {
                            // Empty key: one message lists every camera involved in shared ports,
                            // joined by commas.
                            if (string.IsNullOrEmpty(kvp.Key))
                            {
                                string camList = kvp.Value.Aggregate(string.Empty, (acc, cam) => { return acc + cam + ","; });
                                if (camList.Length > 0)
                                    camList = camList.Substring(0, camList.Length - 1);
                                string duplicate = string.Format(Properties.Resources.CameraConfiguration_Validation_DuplicateStreamConfig, camList);
                                errorLog += "\r\n" + duplicate;
                                error[i++] = duplicate;
                            }
                            else
                            {
                                // Port key: the message names the first camera listed under that
                                // port number.
                                string duplicate = string.Format(Properties.Resources.CameraConfiguration_Validation_DuplicateStreamConfigSameCamera, kvp.Value[0]);
                                errorLog += "\r\n" + duplicate;
                                error[i++] = duplicate;
                            }
                        }
                    }
                    else
                        error = null;
                    qualeliaLogger.Log(Level.Exception, "ServerConfigViewmodel ValidateConfig Stream configuration not valid : " + errorLog);
                    if (newCamconfig != null) serverConfiguration.Cameras.Remove(newCamconfig);
                    return false;
                }

                //check video attributes for same storage, cameras can only store in 1 file when they have identical width/height/colorformat
                applyMessageTree.AddChild(validationTreeNode, Properties.Resources.ApplyForm_Validate_Videoformat, false);
                // As with the file-size check, the user decides in a dialog whether an
                // incompatible format is acceptable. false means the user declined, so error stays
                // null.
                if (!CheckVideoFormatCompatibility())
                {
                    qualeliaLogger.Log(Level.Exception, "User decided not to apply the configuration because of incompatible video usage");
                    error = null;
                    if (newCamconfig != null) serverConfiguration.Cameras.Remove(newCamconfig);
                    return false;
                }

                // The view model is published to the collection and the tree only after every
                // check has passed.
                if (camVm != null)
                {
                    //add camera to config collection
                    using (Locker locker1 = Locker.AcquireLock(camConfigCollectionLock))
                    {
                        // Unlike the outer lock, a failure here throws instead of returning false.
                        // At this point the candidate has already been kept in
                        // serverConfiguration.Cameras.
                        if (!locker1.LockAcquired)
                            throw new Exception("Could not acquire lock on camConfigCollectionLock, possible deadlock somewhere !");
                        ServerConfigTreeNode vsConfigRootNode = this[ConfigTreeNodeTypes.CameraConfigRoot];
                        if (vsConfigRootNode == null)
                            throw new Exception("CameraConfigRoot not found");

                        CameraConfigViewModel existingCamVm;
                        // An entry with the same CamConfigVmId is replaced: the old view model is
                        // updated in the tree, disposed, and then overwritten. A null entry is
                        // simply overwritten.
                        if (cameraConfigurationCollection.TryGetValue(camVm.CamConfigVmId, out existingCamVm))
                        {
                            if (existingCamVm != null)
                            {
                                vsConfigRootNode.UpdateChildNode(existingCamVm, false); //dirty hack to force inform the treeview about the propertychanged event to update the treenode IsVisible prop, this allows to update if it is filtered
                                existingCamVm.Dispose();
                            }
                            cameraConfigurationCollection[camVm.CamConfigVmId] = camVm;
                        }
                        else
                        {
                            cameraConfigurationCollection.Add(camVm.CamConfigVmId, camVm);
                        }
                        vsConfigRootNode.UpdateChildNode(camVm, true);
                        camVm.IsAddedToTree = true;

                    }
                }
            }

            // Reached after a successful camera add and after a successful whole-configuration
            // validation alike.
            error = null;
            return true;
        }

        /// <summary>
        /// Returns true with a null list when the configuration or its camera list is missing, when
        /// the list is empty, or when no clash is found. Only non-null, enabled cameras take part,
        /// and names are compared ordinally, so "Cam" and "cam" do not clash.
        /// </summary>
        private bool CheckCameraNames(CameraConfigViewModel camVm, out List<string> duplicateNames)
        {
            if (serverConfiguration == null || serverConfiguration.Cameras == null)
            {
                duplicateNames = null;
                return true;
            }
            int cameraCount = serverConfiguration.Cameras.Count;
            if (cameraCount == 0)
            {
                duplicateNames = null;
                return true;
            }
            List<string> duplicates = null;

            // Whole-configuration mode compares each pair once, because cam2 starts after cam1.
            // With three enabled cameras named A, B and A, only the pair 0/2 matches and the list
            // becomes [A]. A name shared by several cameras is recorded once.
            if (camVm == null)
            {
                for (int cam1 = 0; cam1 < cameraCount; ++cam1)
                {
                    CamConfig cam1Config = serverConfiguration.Cameras[cam1];
                    if (cam1Config != null && cam1Config.Enabled)
                    {
                        for (int cam2 = cam1 + 1; cam2 < cameraCount; ++cam2)
                        {
                            CamConfig cam2Config = serverConfiguration.Cameras[cam2];
                            if (cam2Config != null && cam2Config.Enabled)
                            {
                                if (String.Compare(cam1Config.Name, cam2Config.Name, StringComparison.Ordinal) == 0)
                                {
                                    if (duplicates == null)
                                        duplicates = new List<string>() { cam1Config.Name };
                                    else if (!duplicates.Contains(cam1Config.Name))
                                        duplicates.Add(cam1Config.Name);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Single mode compares camVm's name with every other enabled camera, skipping
                // entries with the same Id, which includes the temporary copy that ValidateConfig
                // added. It stops at the first clash, so the list holds exactly one name.
                if (camVm.CamConfig == null)
                    throw new Exception("ServerConfigViewModel CheckCameraNames : unreferenced camVm properties");
                string id = camVm.CamConfig.Id;

                for (int cam = 0; cam < cameraCount; ++cam)
                {
                    CamConfig camConfig = serverConfiguration.Cameras[cam];
                    if (camConfig != null && camConfig.Enabled && camConfig.Id != id)
                    {
                        if (String.Compare(camConfig.Name, camVm.CamConfig.Name, StringComparison.Ordinal) == 0)
                        {
                            duplicates = new List<string>() { camConfig.Name };
                            break;
                        }
                    }
                }
            }
            if (duplicates == null)
            {
                duplicateNames = null;
                return true;
            }
            else
            {
                duplicateNames = duplicates;
                return false;
            }
        }

        /// <summary>
        /// Has the same structure and null conventions as CheckCameraNames, with three differences.
        /// Both cameras need an enabled Storage, directories are compared ignoring case, and every
        /// clash is recorded through AddDuplicate, which groups camera names by directory.
        /// </summary>
        private bool CheckStorageDuplicates(CameraConfigViewModel camVm, out Dictionary<string, List<string>> duplicateStorages)
        {
            if (serverConfiguration == null || serverConfiguration.Cameras == null)
            {
                duplicateStorages = null;
                return true;
            }
            int cameraCount = serverConfiguration.Cameras.Count;
            if (cameraCount == 0)
            {
                duplicateStorages = null;
                return true;
            }
            Dictionary<string, List<string>> duplicates = null;
            if (camVm == null)
            {
                for (int cam1 = 0; cam1 < cameraCount; ++cam1)
                {
                    CamConfig cam1Config = serverConfiguration.Cameras[cam1];
                    if (cam1Config != null && cam1Config.Enabled && cam1Config.Storage != null && cam1Config.Storage.Enabled)
                    {
                        for (int cam2 = cam1 + 1; cam2 < cameraCount; ++cam2)
                        {
                            CamConfig cam2Config = serverConfiguration.Cameras[cam2];
                            if (cam2Config != null && cam2Config.Enabled && cam2Config.Storage != null && cam2Config.Storage.Enabled)
                            {
                                // If cameras A, B and C all write to the same directory, the pairs
                                // A/B, A/C and B/C all match, and AddDuplicate merges them into
                                // one entry listing A, B, C.
                                if (String.Compare(cam1Config.Storage.Directory, cam2Config.Storage.Directory, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    AddDuplicate(ref duplicates, cam1Config.Storage.Directory, cam1Config.Name, cam2Config.Name);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In single mode the candidate's path is read from camVm.StorageConfig.StoragePath
                // rather than from its CamConfig, and the candidate itself need not have storage
                // enabled. Each entry is keyed by the other camera's directory.
                if (camVm.StorageConfig == null || camVm.CamConfig == null)
                    throw new Exception("ServerConfigViewModel CheckStorageDuplicates : unreferenced camVm properties");
                string id = camVm.CamConfig.Id;
                for (int cam = 0; cam < cameraCount; ++cam)
                {
                    CamConfig camConfig = serverConfiguration.Cameras[cam];
                    if (camConfig != null && camConfig.Enabled && camConfig.Storage != null && camConfig.Storage.Enabled && camConfig.Id != id)
                    {
                        if (String.Compare(camConfig.Storage.Directory, camVm.StorageConfig.StoragePath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            AddDuplicate(ref duplicates, camConfig.Storage.Directory, camConfig.Name, camVm.CamConfig.Name);
                        }
                    }
                }
            }
            if (duplicates != null)
            {
                duplicateStorages = duplicates;
                return false;
            }
            else
            {
                duplicateStorages = null;
                return true;
            }
        }

        /// <summary>
        /// Finds cameras whose storage FileSize differs from OriginalFileSize and asks the user to
        /// confirm. An OriginalFileSize of 0 counts as no recorded size and is never reported.
        /// Returns true when nothing changed or the user answers Yes, and false otherwise.
        /// </summary>
        private bool CheckStorageFileSize()
        {
            if (serverConfiguration == null || serverConfiguration.Cameras == null)
                return true;
            List<CamConfig> changedStorageFileSizeCams = new List<CamConfig>();
            bool bChanged = false;
            foreach (CamConfig camConfig in serverConfiguration.Cameras)
            {
                if(camConfig.Storage != null && camConfig.Storage.OriginalFileSize != 0 && camConfig.Storage.FileSize != camConfig.Storage.OriginalFileSize)
                {
                    bChanged = true;
                    changedStorageFileSizeCams.Add(camConfig);
                }
            }
            if (!bChanged)
                return true;
            // While the view model is being disposed, no dialog is shown and the change is
            // rejected.
            if (isDisposing)
                return false;

            StringBuilder sParamValue = new StringBuilder();
            foreach (CamConfig camConfig in changedStorageFileSizeCams)
            {
                sParamValue.Append(camConfig.Name).Append(", ");
            }
            // Cuts the trailing ", ", so cameras CamA and CamB give "CamA, CamB". The list is
            // never empty here because bChanged was set.
            sParamValue.Remove(sParamValue.Length - 2, 2);
            string sCameras = sParamValue.ToString();
            // The dialog is counted in iViewControlRefCount for its whole duration, and
            // isDisposing is checked again after the increment. The finally block always undoes
            // the increment.
            Interlocked.Increment(ref iViewControlRefCount);
            try
            {
                if (isDisposing)
                    return false;
                ExtendedDialogResult result = ExtendedDialogResult.YesNo;
                IFormInvoker formInvoker = serverConfigControl;
                // Without a control no dialog is shown and result stays YesNo, so the method
                // returns false.
                if (formInvoker != null)
                {
                    bool isDeadLocked;
                    bool success; //else Dialog cannot pop up
                    result = formInvoker.SafeInvoke(ExtendedDialogResult.YesNo, new Func<Form, string, bool, System.Windows.Forms.IWin32Window, bool, ExtendedDialogResult>(DialogForm.ShowYesNo), out isDeadLocked, out success, (Form)Program.Base, string.Format(qualelia.CaptureCAM.Properties.Resources.CameraConfiguration_Validation_StorageSizeChanged, sCameras), true, formInvoker as System.Windows.Forms.IWin32Window, false);
                    // The direct dialog is used only when the marshalled one did not succeed.
                    if (!success)
                        result = DialogForm.ShowYesNo((Form)Program.Base, string.Format(qualelia.CaptureCAM.Properties.Resources.CameraConfiguration_Validation_StorageSizeChanged, sCameras), true, formInvoker as System.Windows.Forms.IWin32Window, false);
                }
                if (result == ExtendedDialogResult.Yes)
                {
                    // Confirming makes the new size the baseline, so the same change is not
                    // reported again on the next validation.
                    foreach (CamConfig camConfig in changedStorageFileSizeCams)
                    {
                        camConfig.Storage.OriginalFileSize = camConfig.Storage.FileSize;
                    }
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                Interlocked.Decrement(ref iViewControlRefCount);
            }
            return true;
        }

        /// <summary>
        /// For each camera with storage, finds the first camera in list order whose directory
        /// matches ignoring case and is not blank; this may be the camera itself. It then compares
        /// width, height and colour format. The first mismatch ends the scan with the user's
        /// answer, where Yes allows the apply and anything else rejects it. With no mismatch it
        /// returns true without a dialog.
        /// </summary>
        private bool CheckVideoFormatCompatibility()
        {
            if (serverConfiguration == null || serverConfiguration.Cameras == null)
                return true;
            foreach (CamConfig cam in serverConfiguration.Cameras)
            {
                CamConfig sameStorageCam = cam.Storage == null ? null : serverConfiguration.Cameras.Find(c => c.Storage != null && string.Compare(c.Storage.Directory, cam.Storage.Directory, true) == 0 && ! string.IsNullOrWhiteSpace(c.Storage.Directory));
                if (sameStorageCam != null)
                {
                    // If cameras 0 and 1 share a directory, camera 0 finds itself and camera 1
                    // finds camera 0. So a 1920x1080 camera 0 and a 1280x720 camera 1 mismatch
                    // when camera 1 is checked.
                    if (cam.Source.Width != sameStorageCam.Source.Width || cam.Source.Height != sameStorageCam.Source.Height || cam.Source.GetColorFormat() != sameStorageCam.Source.GetColorFormat())
                    {
                        if (isDisposing)
                            return false;
                        Interlocked.Increment(ref iViewControlRefCount);
                        try
                        {
                            if (isDisposing)
                                return false;
                            IFormInvoker formInvoker = serverConfigControl;
                            if (formInvoker != null)
                            {
                                bool isDeadLocked;
                                bool success; //else Dialog cannot pop up
                                ExtendedDialogResult result = formInvoker.SafeInvoke(ExtendedDialogResult.YesNo, new Func<Form, string, bool, System.Windows.Forms.IWin32Window, bool, ExtendedDialogResult>(DialogForm.ShowYesNo), out isDeadLocked, out success, (Form)Program.Base, string.Format(qualelia.CaptureCAM.Properties.Resources.CameraConfiguration_Validation_IncompatibleVideoFormat, cam.Name), true, formInvoker as System.Windows.Forms.IWin32Window, false);
                                // Only a successful marshalled dialog answers here. Otherwise, and
                                // when there is no control, the direct dialog below decides.
                                if(success)
                                    return result == ExtendedDialogResult.Yes;
                            }
                            return DialogForm.ShowYesNo((Form)Program.Base, string.Format(qualelia.CaptureCAM.Properties.Resources.CameraConfiguration_Validation_IncompatibleVideoFormat, cam.Name), true, formInvoker as System.Windows.Forms.IWin32Window, false) ==  ExtendedDialogResult.Yes;
                        }
                        finally
                        {
                            Interlocked.Decrement(ref iViewControlRefCount);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Flags two kinds of stream clash. One is a camera whose live and replay ports are equal,
        /// keyed by that port as text. The other is two cameras sharing a port, keyed by the empty
        /// string. Only non-null, enabled cameras with a Stream take part, and the result follows
        /// the same null-or-dictionary rule as the other checks.
        /// </summary>
        private bool CheckStreamConfigurations(CameraConfigViewModel camVm, out Dictionary<string, List<string>> duplicateStreams)
        {
            if (serverConfiguration == null || serverConfiguration.Cameras == null)
            {
                duplicateStreams = null;
                return true;
            }
            int cameraCount = serverConfiguration.Cameras.Count;
            if (cameraCount == 0)
            {
                duplicateStreams = null;
                return true;
            }
            Dictionary<string, List<string>> duplicates = null;
            // pred tells whether port equals either entry of the two-element ports array.
            Func<int[], int, bool> pred = (ports, port) => { return ports[0] == port || ports[1] == port; };

            if (camVm == null)
            {
                for (int cam1 = 0; cam1 < cameraCount; ++cam1)
                {
                    CamConfig cam1Config = serverConfiguration.Cameras[cam1];
                    if (cam1Config != null && cam1Config.Enabled && cam1Config.Stream != null)
                    {
                        // A camera with live port 554 and replay port 554 is recorded under the
                        // key "554".
                        if (cam1Config.Stream.LiveStreamPortNr == cam1Config.Stream.ReplayStreamPortNr)
                        {
                            AddDuplicate(ref duplicates, cam1Config.Stream.LiveStreamPortNr.ToString(), cam1Config.Name);
                        }

                        for (int cam2 = cam1 + 1; cam2 < cameraCount; ++cam2)
                        {
                            CamConfig cam2Config = serverConfiguration.Cameras[cam2];
                            if (cam2Config != null && cam2Config.Enabled && cam2Config.Stream != null)
                            {
                                int[] ports1 = new int[2] { cam1Config.Stream.LiveStreamPortNr, cam1Config.Stream.ReplayStreamPortNr };
                                int[] ports2 = new int[2] { cam2Config.Stream.LiveStreamPortNr, cam2Config.Stream.ReplayStreamPortNr };
                                // A live port of 0 or less is not compared, while the replay port
                                // always is. For example, camera 1 with live 8000 and replay 8001
                                // clashes with camera 2 with live 8001 and replay 8002, because
                                // 8001 matches camera 2's live port.
                                if ((ports1[0] > 0 && pred(ports2, ports1[0])) || pred(ports2, ports1[1]))
                                {
                                    AddDuplicate(ref duplicates, string.Empty, cam1Config.Name, cam2Config.Name);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //compare camVm against all other
                if (camVm.CamConfig == null || camVm.CamConfig.Stream == null)
                    throw new Exception("ServerConfigViewModel CheckStreamConfigurations : unreferenced camVm properties");
                // Single mode applies the same two rules to camVm's CamConfig and compares it with
                // every camera whose Id differs. The temporary copy shares its Id and is skipped.
                if (camVm.CamConfig.Stream.LiveStreamPortNr == camVm.CamConfig.Stream.ReplayStreamPortNr)
                {
                    AddDuplicate(ref duplicates, camVm.CamConfig.Stream.LiveStreamPortNr.ToString(), camVm.CamConfig.Name);
                }
                int[] ports1 = new int[2] { camVm.CamConfig.Stream.LiveStreamPortNr, camVm.CamConfig.Stream.ReplayStreamPortNr };
                    

                string id = camVm.CamConfig.Id;
                for (int cam2 = 0; cam2 < cameraCount; ++cam2)
                {
                    CamConfig cam2Config = serverConfiguration.Cameras[cam2];
                    if (cam2Config != null && cam2Config.Enabled && cam2Config.Stream != null && cam2Config.Id != id)
                    {
                        int[] ports2 = new int[2] { cam2Config.Stream.LiveStreamPortNr, cam2Config.Stream.ReplayStreamPortNr };
                        if ((ports1[0] > 0 && pred(ports2, ports1[0])) || pred(ports2, ports1[1]))
                        {
                            AddDuplicate(ref duplicates, string.Empty, camVm.CamConfig.Name, cam2Config.Name);
                        }
                    }
                }
            }
            if (duplicates != null)
            {
                duplicateStreams = duplicates;
                return false;
            }
            else
            {
                duplicateStreams = null;
                return true;
            }
        }

        /// <summary>
        /// Records a clash that involves one camera only, such as equal live and replay ports.
        /// </summary>
        private void AddDuplicate(ref Dictionary<string, List<string>> duplicates, string key, string cam)
        {
            AddDuplicate(ref duplicates, key, cam, null);
        }

        /// <summary>
        /// Adds cam1 and cam2 to the list under key and creates the dictionary on first use; the
        /// ref parameter lets the caller's null variable receive the new dictionary. Null or empty
        /// names are skipped, and a name already under the key is not added twice.
        /// </summary>
        private void AddDuplicate(ref Dictionary<string, List<string>> duplicates, string key, string cam1, string cam2)
        {
            // Cameras without a storage folder (null, as equal to each other) share the empty one.
            key = key ?? string.Empty;
            if (duplicates == null)
            {
                duplicates = new Dictionary<string, List<string>>();
                duplicates.Add(key, CreateCamsForDuplication(cam1, cam2));
            }
            else
            {
                List<string> camsForDuplication = null;
                if (!duplicates.TryGetValue(key, out camsForDuplication))
                {
                    duplicates.Add(key, CreateCamsForDuplication(cam1, cam2));
                }
                else
                {
                    if (!string.IsNullOrEmpty(cam1) && !camsForDuplication.Contains(cam1))
                        camsForDuplication.Add(cam1);
                    if (!string.IsNullOrEmpty(cam2) && !camsForDuplication.Contains(cam2))
                        camsForDuplication.Add(cam2);
                }
            }
        }

        /// <summary>
        /// Builds the first camera list for a new key and leaves out null or empty names, so a
        /// single-camera clash yields a one-element list.
        /// </summary>
        private List<string> CreateCamsForDuplication(string cam1, string cam2)
        {
            List<string> forDuplication = new List<string>(2);
            if (!string.IsNullOrEmpty(cam1))
                forDuplication.Add(cam1);
            if (!string.IsNullOrEmpty(cam2))
                forDuplication.Add(cam2);
            return forDuplication;
        }
        #endregion

        #region apply to server

        /// <summary>
        /// Runs the apply against the server named by ServerName and reports through monitor; a
        /// null monitor does nothing. Any failure, including a failed login, is logged silently and
        /// passed to monitor.OnException instead of being thrown to the caller.
        /// </summary>
        private void ApplyConfigToServer(ICCManagementMonitor monitor)
        {
            if (monitor == null)
                return;
            
            try
            {
                // Marks an apply as running. This method never resets the flag, even on failure;
                // OnApplyConfigFinished sets it back to 0.
                Interlocked.Exchange(ref iIsApplyingConfig, 1);

                // The duplex client is created before the lock, and clientID identifies it in the
                // login and apply calls below.
                Guid clientID = DuplexClientFactory.InitCCManagementClient(ServerName, monitor);

                // Holding serverConfigLock keeps code that also takes this lock from changing
                // serverConfiguration while it is sent.
                using (Locker locker = Locker.AcquireLock(serverConfigLock))
                {
                    if (!locker.LockAcquired)
                        throw new Exception("Could not acquire lock");
                    //setup authentication
                    
                    if (userMgmtVm.UserMgmtIsEnabled && userMgmtVm.LoggedInUser != null)
                    {
                        LoginData loginData = null;
                        // Domain users are marked authenticated here, and the login carries the
                        // SIDs of those server-mapped AD groups that the membership lookup
                        // returns.
                        if (userMgmtVm.LoggedInUser.SecurityScope == Scope.Domain)
                        {
                            loginData = new LoginData(userMgmtVm.LoggedInUser.Name, userMgmtVm.LoggedInUser.Password, userMgmtVm.LoggedInUser.Domain, null);
                            loginData.IsAuthenticated = true;
                            
                            List<MappedAdGroup> mappedAdGroups = null;
                            using (CCUserManagementClient ccUserMgmtClient = new CCUserManagementClient(ServerName))
                            {
                                // The AD groups mapped on the server are fetched with a separate
                                // user-management client, which is disposed right after.
                                mappedAdGroups = ccUserMgmtClient.GetMappedAdGroups();
                            }
                            // The list starts empty, so when no mapped groups are returned or none
                            // match, an empty, non-null list is sent.
                            loginData.MappedAdGroupSids = new List<byte[]>();
                            if (mappedAdGroups != null)
                            {
                                try
                                {
                                    Dictionary<int, System.Security.Principal.SecurityIdentifier> groupMembershipIndices = null;
                                    SecurityIdentifier userSID = null;
                                    List<ADHelper.ADGroup> groupList = mappedAdGroups.Select(grp => new ADHelper.ADGroup(grp.Name, grp.Domain, grp.SID)).ToList();
                                    // On success, groupMembershipIndices pairs an index into
                                    // mappedAdGroups with that group's SecurityIdentifier for each
                                    // membership found.
                                    if (ADHelper.TryGetGroupMembership(loginData.Domain, loginData.DomainUserName, loginData.Pwd, groupList, ref groupMembershipIndices, ref userSID))
                                    {
                                        foreach (KeyValuePair<int, SecurityIdentifier> intSIDpair in groupMembershipIndices)
                                        {
                                            byte[] bytes = null;
                                            SecurityIdentifier groupSID = intSIDpair.Value;
                                            MappedAdGroup mappedGroup = mappedAdGroups[intSIDpair.Key];
                                            // Only SIDs that convert to bytes are added; the
                                            // others are skipped without error.
                                            if (ADHelper.TryGetSidBytes(groupSID, ref bytes))
                                                loginData.MappedAdGroupSids.Add(bytes);
                                        }
                                    }
                                }
                                catch (AdException)
                                {
                                    // An AD failure is reported to the monitor and rethrown as a
                                    // general exception, which the outer catch logs and forwards
                                    // to monitor.OnException.
                                    monitor.Feedback = Properties.Resources.UserManagement_LoginFailed;
                                    throw new Exception(string.Format("Could not login for user <<{0}>>", userMgmtVm.LoggedInUser));
                                }
                            }
                        }
                        else
                            loginData = new LoginData(userMgmtVm.LoggedInUser.Name, userMgmtVm.LoggedInUser.Password);

                        // Non-domain users log in with name and password only. A rejected login
                        // stops the apply before ApplyConfig is called.
                        if (!CCManagementDuplexClientFactory.Login(clientID, loginData, ServerIsV4))
                        {
                            monitor.Feedback = Properties.Resources.UserManagement_LoginFailed;
                            throw new Exception(string.Format("Could not login for user <<{0}>>", userMgmtVm.LoggedInUser));
                        }
                    }


                    // The configuration is sent while the lock is still held, tagged with
                    // ConfigSessionId.
                    CCManagementDuplexClientFactory.ApplyConfig(clientID, ConfigSessionId, serverConfiguration, server.IsV4);
                }
            }
            catch (Exception ex)
            {
                qualelia.CaptureCAM.Utility.Logging.HandleSilent(ex, "ServerConfigViewmodel ImmediateApply");
                monitor.OnException(ex);
            }
        }

        #endregion

        #region apply callback

        /// <summary>
        /// Completion handler for an apply. It releases the duplex client, restores the apply flags
        /// and UI state, and passes the resulting camera list on.
        /// </summary>
        private void OnApplyConfigFinished(object sender, EventArgs e)
        {
            if (ccManagementMonitor != null)
            {
                try
                {
                    // Errors while clearing the client are ignored so that the rest of the cleanup
                    // always runs.
                    DuplexClientFactory.ClearClient(ccManagementMonitor.ClientId);
                }
                catch (Exception)
                { }
            }

            // The camera-order flag is reset only when a monitor exists and the apply did not come
            // from the wizard.
            if(ccManagementMonitor != null && !ccManagementMonitor.IsAppliedFromWizard)
                bCamOrderChanged = false;
            SetApplyFeedback(string.Empty, false);
            // Applying is allowed again when a configuration session handler exists or the server
            // is not V4.
            SetBindingPropSafe(new Action<bool>(bCanApply => { CanApplyConfiguration = bCanApply; }), ((ConfigSessionHandler != null) || !ServerIsV4));
            // iIsApplyingConfig is cleared before iIsApplyingFinished is set, and
            // RaiseIsApplyingSafe then announces the change.
            System.Threading.Interlocked.Exchange(ref iIsApplyingConfig, 0);
            System.Threading.Interlocked.Exchange(ref iIsApplyingFinished, 1);
            RaiseIsApplyingSafe();
            serverConfiguration.EnforceValidation = false;
            // The exact type test leaves out subclasses of ServerManagementMonitor. The flag
            // passed is true only when a monitor exists and the apply did not come from the
            // wizard.
            if (sender != null && sender.GetType() == typeof(ServerManagementMonitor)) //inform user control after apply (windows preview, start/stop preview)
                InformCamerasApplyFinishedSafe((ccManagementMonitor != null && !ccManagementMonitor.IsAppliedFromWizard)); //when not configsession, apply opens the cameras
            if (serverConfiguration != null && serverConfiguration.Cameras != null)
                userMgmtVm.RaiseOnCameraConfigurationChanged(new List<qualelia.CaptureCAM.CameraConfig>(serverConfiguration.Cameras));
            CalculateTotalFrameRate();
        }

        /// <summary>
        /// Sums the frame rates of all enabled cameras of known type in
        /// cameraConfigurationCollection and passes the total to UpdateFpsToLicense. If the lock
        /// cannot be acquired or the collection is null, nothing is updated.
        /// </summary>
        public void CalculateTotalFrameRate()
        {
            using (qualelia.CaptureCAM.Util.Locker locker = qualelia.CaptureCAM.Util.Locker.AcquireLock(camConfigCollectionLock))
            {
                if (!locker.LockAcquired)
                    return;
                if (cameraConfigurationCollection == null)
                    return;
                int iFps = 0;
                foreach (CameraConfigViewModel camVm in cameraConfigurationCollection.Values)
                {
                    if (camVm.IsEnabled && camVm.CamType != CamConfigType.Unknown)
                    {
                        // The camera's own settings source is preferred when it reports a non-zero
                        // FrameRate; otherwise the frame duration stored in its CamConfig is used.
                        if(camVm.CamSettingsSource != null && camVm.CamSettingsSource.FrameRate != 0)
                            iFps += CalcFrameRate(camVm.CamSettingsSource.FrameDurationsInTicks);
                        else
                            iFps += CalcFrameRate(camVm.CamConfig.Source.FrameDuration);
                    }
                }
                UpdateFpsToLicense(iFps);
            }
        }
        #endregion
    }
}
