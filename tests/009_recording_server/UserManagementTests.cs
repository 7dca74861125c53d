/*
 * Tests user management through CCUserManagementClient under a configuration session on an
 * in-process RecordingServerHost. Users and groups are built in a CCSecurityManager loaded from
 * the server, applied as XML, and then checked through login, reloading and the diagnostics
 * client. The last test checks CCUser.IsAllowed with a rights mask without any server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia.CaptureCAM;
using RecordingServer;
using Xunit;

namespace qualelia.Tests
{
    public class UserManagementTests
    {
        private class SessionCallback : ICCConfigSessionCallback
        {
            public void RegisterSession() { }
            public Guid KeepSessionAlive() { return Guid.Empty; }
        }

        [Fact]
        public void ActivateAndApplyUsers_MemberInheritsGroupRightForItsCamerasOnly()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.Open();
                // The session client is cleared in finally, so a failed assertion still releases
                // it before the host is disposed.
                Guid clientId = DuplexClientFactory.InitCCConfigSessionClient("127.0.0.1", new SessionCallback());
                try
                {
                    Guid session = CCConfigSessionDuplexClientFactory.OpenSession(clientId, "admin").SessionId;
                    using (var client = new CCUserManagementClient("127.0.0.1"))
                    {
                        // User management is off until admin gets a password; SetPassword turns it
                        // on.
                        Assert.False(client.IsUserManagementOn());
                        // Activating: admin gets a password, then the users are loaded and edited.
                        Assert.True(client.SetPassword("admin", "secret", session).Successful);
                        Assert.True(client.IsUserManagementOn());
                        CCSecurityManager users = CCSecurityManager.LoadFromXml(client.GetListOfUsers());
                        CCUser group = CCUser.CreateLocalGroup("Guards");
                        var guard = new CCUser("guard", "pw", false);
                        Assert.True(users.Add(group));
                        Assert.True(users.Add(guard));
                        // Add refuses a name that differs from an existing user only in letter
                        // case.
                        Assert.False(users.Add(new CCUser("GUARD", "other", false)));
                        // AssignUsers returns the number of users added to the group: here 1.
                        Assert.Equal(1, group.AssignUsers(new List<CCUser> { guard }));
                        // The group gets Video_Live for cam1 only; guard itself gets
                        // Trigger_Export for every camera.
                        users.ApplyRight(group, RightId.Video_Live, new List<string> { "cam1" });
                        users.ApplyRight(guard, RightId.Trigger_Export, CCUserCamerasRights.CameraRightsApply.All);
                        Assert.True(client.ApplyUsers(users.SaveToXml(false), session).Successful);

                        // As the Manager reads them back after login.
                        CUserOperationResult login = client.LoginV4(new LoginData("guard", "pw"));
                        Assert.True(login.Successful);
                        var doc = new XmlDocument();
                        doc.LoadXml(login.User);
                        var loggedIn = new CCUser(2, doc.DocumentElement);
                        // The reloaded user is picked by DiffersSlim against the user returned at
                        // login, so the login answer and the user list must describe the same
                        // user.
                        CCUser loaded = CCSecurityManager.LoadFromXml(client.GetListOfUsers()).LocalUsers.Single(u => !u.DiffersSlim(loggedIn));
                        Assert.Equal("Guards", Assert.Single(loaded.Groups).Name);
                        Assert.True(loaded.IsAllowed("cam1", RightId.Video_Live));
                        Assert.False(loaded.IsAllowed("cam2", RightId.Video_Live));
                        Assert.True(loaded.IsAllowed("cam2", RightId.Trigger_Export));
                        // Holding Video_Live and Trigger_Export is not enough to pass the
                        // 0xFF000000 mask check.
                        Assert.False(loaded.IsAllowed(0xFF000000u));
                        // Guard's own Video_Live applies to no camera; cam1 is allowed only
                        // through the Guards group, and the inherited right is found under the
                        // group's name.
                        Assert.Equal(CCUserCamerasRights.CameraRightsApply.None, loaded.GetRight(RightId.Video_Live).CamRightAppliesTo);
                        Assert.Equal(new[] { "cam1" }, loaded.GetInheritedRight(RightId.Video_Live)["Guards"].AllowedCamerasList);
                        Assert.False(client.LoginV4(new LoginData("guard", "wrong")).Successful);
                    }
                    using (var diagnostics = new CCDiagnosticsClient("127.0.0.1"))
                    {
                        // The server answers the same rights for the same login, allowing cam1 and
                        // refusing cam2.
                        Assert.True(diagnostics.HasRightV4(new LoginData("guard", "pw"), "cam1", RightId.Video_Live));
                        Assert.False(diagnostics.HasRightV4(new LoginData("guard", "pw"), "cam2", RightId.Video_Live));
                    }
                }
                finally
                {
                    DuplexClientFactory.ClearClient(clientId);
                }
            }
        }

        /// <summary>
        /// A new user holds a row for every right (no camera) to assign; clearing the users keeps admin, so
        /// the server takes the cleared list.
        /// </summary>
        [Fact]
        public void NewUserHoldsEveryRight_ClearKeepsAdminAndIsApplied()
        {
            using (var server = new RecordingServerHost("127.0.0.1"))
            {
                server.Open();
                Guid clientId = DuplexClientFactory.InitCCConfigSessionClient("127.0.0.1", new SessionCallback());
                try
                {
                    Guid session = CCConfigSessionDuplexClientFactory.OpenSession(clientId, "admin").SessionId;
                    using (var client = new CCUserManagementClient("127.0.0.1"))
                    {
                        CCSecurityManager users = CCSecurityManager.LoadFromXml(client.GetListOfUsers());
                        var guard = new CCUser("guard", "pw", false);
                        // A new user lists every RightId in the order of RightId.All, each
                        // applying to no camera.
                        Assert.Equal(RightId.All, guard.UserRights.Select(r => r.RightID));
                        Assert.All(guard.UserRights, r => Assert.Equal(CCUserCamerasRights.CameraRightsApply.None, r.CamRightAppliesTo));
                        users.Add(guard);
                        users.Add(CCUser.CreateLocalGroup("Guards"));
                        Assert.True(client.ApplyUsers(users.SaveToXml(false), session).Successful);
                        // Clear keeps admin, so the cleared list still holds one user and the
                        // server takes it; the server's own state then holds only admin.
                        users.Clear();
                        Assert.Equal("admin", Assert.Single(users.LocalUsers.Concat(users.LocalGroups)).Name);
                        Assert.True(client.ApplyUsers(users.SaveToXml(false), session).Successful);
                        Assert.Equal("admin", Assert.Single(server.State.Security.LocalUsers.Concat(server.State.Security.LocalGroups)).Name);
                    }
                }
                finally
                {
                    DuplexClientFactory.ClearClient(clientId);
                }
            }
        }

        [Fact]
        public void IsAllowed_AllRightsOfMaskNeededUnlessAny_AdminHoldsAll()
        {
            // Needs no server: the rights are set and checked on a CCUser in memory.
            var user = new CCUser("op", "", false);
            user.SetRight(RightId.Admin_PushSecurityConfig, CCUserCamerasRights.CameraRightsApply.All);
            // With one right set, the single-argument IsAllowed passes the mask, while the
            // three-argument form with false does not.
            Assert.True(user.IsAllowed(0xFF000000u));
            Assert.False(user.IsAllowed(null, 0xFF000000u, false));
            user.SetRight(RightId.Admin_PushCamConfig, CCUserCamerasRights.CameraRightsApply.All);
            user.SetRight(RightId.Admin_PushLivePriorities, CCUserCamerasRights.CameraRightsApply.All);
            // After all three rights are set, the three-argument form passes too, so the
            // 0xFF000000 mask needs these rights together.
            Assert.True(user.IsAllowed(null, 0xFF000000u, false));
            // A user built with true as the third argument passes the mask with no rights set.
            Assert.True(new CCUser("admin", "x", true).IsAllowed(null, 0xFF000000u, false));
        }
    }
}
