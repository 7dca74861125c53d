/*
 * Delegates for a right's changed permission (all, none or a list of allowed cameras) and for
 * permission errors.
 */
using System;
using System.Collections.Generic;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement
{
    public delegate void CCPermissionChangedHandler(UInt32 rightId, bool allAllowed, bool noneAllowed, List<String> camsAllowed);
    public delegate void CCPermissionsChangedErrorHandler(String errorMsg);
}
