/*
 * Acts as the view model behind the user-management node of the server configuration tree. It
 * connects to the server's user-management service, logs a user in, loads users and groups into
 * two factories, and exposes the permission flags the rest of the configuration UI binds to.
 * PreInit creates the client and runs the login, and Init requires that client; ReInit builds a
 * new client by itself. Each of these resets evInit while it runs and records progress in
 * iLoadingState, which the tree and every edit method check. Edits change the in-memory
 * CCSecurityManager under applyLock and then queue an apply request with a rollback action. A
 * single background chain sends the queued requests to the server and runs the rollbacks when a
 * request fails.
 */
using qualelia.CaptureCAM.Controls.UserManagement;
using qualelia.CaptureCAM.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.AD;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility.Controls;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using qualelia.Logging;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement
{
	using CameraConfig = qualelia.CaptureCAM.CameraConfig;
	using Logging = qualelia.CaptureCAM.Utility.Logging;

	[System.Reflection.Obfuscation]
	public class UserManagementViewModel : BaseBindingObject, IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData
	{
		/// <summary>
		/// Bounds the polling loop in WaitForApplyFinished: 200,000,000 DateTime ticks of 100 ns
		/// each make 20 seconds.
		/// </summary>
		private const long WaitTimeoutApplyUserMgmtTicks = 200000000L;
		private ServerConfigViewmodel serverConfigVm;
		private UserFactory userFactory;
		private UserGroupFactory userGroupFactory;
		/// <summary>
		/// Children shown under this node when the logged-in user may manage users; InitManagement
		/// fills it with the user and group factories, and Dispose sets it back to null.
		/// </summary>
		private List<IConfigTreeNode> userMgmtCollection;
		/// <summary>
		/// Loading state read by the IsLoading, LoadingFailed, NoLogin and IsInit properties: 0
		/// initial, 1 loading, 2 loaded, -1 failed, -2 no login. It is written through Interlocked
		/// because background tasks and the UI thread both change it.
		/// </summary>
		private int iLoadingState;
		private CCSecurityManager securityMgr;
		/// <summary>
		/// Set first by Dispose; the init paths check it between slow server calls, and the
		/// Register and SetPermissions methods refuse work once it is set.
		/// </summary>
		private bool bDisposing;
		/// <summary>
		/// Either 0 or 1. RegisterApplyUsers and RegisterApplyPassword claim it with
		/// CompareExchange, so at most one apply chain is started; ApplyFinished sets it back to 0
		/// only when both queues are empty.
		/// </summary>
		private int iIsApplying;
		private UserManagementNotEnabledNode notEnabledNode;
		private UserManagementNotLoggedInNode noLoginNode;
		private CCUserManagementClient mgmtClient;
		private const string AdminUserName = "admin";
		private const string DefaultAdminPwd = "";
		/// <summary>
		/// User of the first successful login. ChangeLogin logs this user in again when a new login
		/// fails, and EnableUserManagementFinished selects its tree node.
		/// </summary>
		private CCUser loginUserAtInit;
		/// <summary>
		/// Camera ids from the last RaiseOnCameraConfigurationChanged call; ImportUserManagement
		/// passes them to Clean on the imported data. The field stays null until that method has
		/// run once.
		/// </summary>
		private List<string> currCamIDs;
		private bool _userMgmtIsEnabled;
		/// <summary>
		/// Makes the first assignment to UserMgmtIsEnabled raise its notifications even when the
		/// value equals the default false.
		/// </summary>
		private bool bUserMgmtIsEnabledIsSet;
		public const string UserMgmtIsEnabledPropName = "UserMgmtIsEnabled";
		public const string CanDisableUserManagementPropName = "CanDisableUserManagement";
		public const string LoggedInUserStatusTextPropName = "LoggedInUserStatusText";
		public const string LoggedInUserStatusImageIndexPropName = "LoggedInUserStatusImageIndex";
		public const string IsAdminLoggedInPropName = "IsAdminLoggedIn";
		public const string CanConfigureCamerasPropName = "CanConfigureCameras";
		public const string CanDoUserManagementPropName = "CanDoUserManagement";
		public const string LoggedInUserPropName = "LoggedInUser";
		private CCUser _loggedInUser;
		public const string CanEditPropName = "CanEdit";
		private StatusBarErrorMessage _statusErrorMessage;
		public const string ErrorMessagePropName = "ErrorMessage";
		private bool _hasPendingChanges;
		public const string CanApplyChangesPropName = "CanApplyChanges";
		private UserViewModel _selectedUser;
		public const string SelectedUserPropName = "SelectedUser";
		public const string CanDeleteSelectedUserPropnName = "CanDeleteSelectedUser";
		public const string CanDeleteSelectedUserGroupPropName = "CanDeleteSelectedUserGroup";
		public const string CanCloneSelectedUserPropName = "CanCloneSelectedUser";
		public const string CanRemoveMembershipPropName = "CanRemoveMembership";
		public const string CanRemoveMembersPropName = "CanRemoveMembers";
		public const string CanResetPasswordPropName = "CanResetPassword";

		/// <summary>
		/// Starts signaled. PreInit, Init, ReInit and EnableUserManagement reset it at the start
		/// and set it again when they finish. Dispose waits on it for up to five seconds before
		/// closing the client.
		/// </summary>
		private ManualResetEvent evInit = new ManualResetEvent(true);
		/// <summary>
		/// One rollback per queued user-list apply. StartApply drains all of them into one request,
		/// because a single XML snapshot of securityMgr covers every edit made so far.
		/// </summary>
		private List<Action> applyUsersRollbackList = new List<Action>();
		/// <summary>
		/// Password changes that are still waiting, kept in arrival order; StartApply sends one of
		/// them per task.
		/// </summary>
		private List<PendingPwdChanges> applyPwdList = new List<PendingPwdChanges>();
		/// <summary>
		/// Guards both apply queues and every edit of securityMgr. Each use goes through
		/// Locker.AcquireLock and checks LockAcquired, since the lock may not be obtained.
		/// </summary>
		private object applyLock = new object();
		/// <summary>
		/// Created on first read of NodeId, so the node keeps one identifier for its lifetime.
		/// </summary>
		private Guid nodeId = Guid.Empty;

		public ServerConfigViewmodel ServerConfigVm
		{
			get { return serverConfigVm; }
		}

		public bool IsLoading
		{
			get { return iLoadingState == 1; }
		}

		public bool LoadingFailed
		{
			get { return iLoadingState == -1; }
		}

		public bool NoLogin
		{
			get { return iLoadingState == -2; }
		}

		public bool IsInit
		{
			get { return iLoadingState == 0; }
		}

		/// <summary>
		/// Configuration nodes appear only after a login has happened and when the camera
		/// configuration right (or a disabled user management) allows it.
		/// </summary>
		public bool ShowConfigNodes
		{
			get { return !NoLogin && CanConfigureCameras; }
		}

		public bool Users { get; private set; }

		public event Action<List<CameraConfig>> OnCameraConfigurationChanged;

		/// <summary>
		/// Stores the camera ids before raising the event, so a handler that imports a user list
		/// already sees the new ids. A null list leaves an empty id list rather than null.
		/// </summary>
		public void RaiseOnCameraConfigurationChanged(List<CameraConfig> cams)
		{
			if (cams != null)
			{
				List<string> camIds = new List<string>();
				foreach (CameraConfig cam in cams)
				{
					camIds.Add(cam.Id);
				}
				currCamIDs = camIds;
			}
			else
			{
				currCamIDs = new List<string>();
			}
			// Copies the delegate into a local so a handler that unsubscribes between the null
			// check and the call cannot leave a null invocation.
			Action<List<CameraConfig>> handler = OnCameraConfigurationChanged;
			if (handler != null)
			{
				handler(cams);
			}
		}

		/// <summary>
		/// Requires a parent view model. The two placeholder nodes are created up front so the tree
		/// always has a child to show when management is off or nobody is logged in.
		/// </summary>
		public UserManagementViewModel(ServerConfigViewmodel parentVm)
		{
			if (parentVm == null)
			{
				throw new Exception("Unreferenced ServerConfigViewmodel passed");
			}
			notEnabledNode = new UserManagementNotEnabledNode(this);
			noLoginNode = new UserManagementNotLoggedInNode(this);
			serverConfigVm = parentVm;
			SetLoggedInFeedback(null);
			ShowNode = false;
			loginUserAtInit = null;
		}

		/// <summary>
		/// A non-null user here makes the next PreInit or ReInit skip the login prompt and load
		/// with that user.
		/// </summary>
		public void ResetInitUser(CCUser inituser)
		{
			loginUserAtInit = inituser;
		}

		/// <summary>
		/// When the server reports user management off, logs in as admin with the DefaultAdminPwd
		/// constant and returns true, or shows an error and fails. When it is on, marks management
		/// enabled and, if no init user is set, loads the lists first with InitManagement(null). It
		/// then prompts until a login succeeds or the dialog is cancelled, and loads again with the
		/// login data so that an unmapped domain user can be added. Any exception is logged and
		/// leaves iLoadingState at -1.
		/// </summary>
		public bool PreInit()
		{
			evInit.Reset();
			try
			{
				if (bDisposing)
				{
					return false;
				}
				mgmtClient = new CCUserManagementClient(serverConfigVm.ServerName);
				if (bDisposing)
				{
					return false;
				}
				if (!mgmtClient.IsUserManagementOn())
				{
					if (mgmtClient.LoginV4(new LoginData(AdminUserName, DefaultAdminPwd)).Successful)
					{
						SetLoggedInFeedback(null);
					}
					else
					{
						DialogForm.ShowException(Program.Base, Resources.UserManagement_NoAdmin);
						throw new Exception("Login failed for admin");
					}
					return true;
				}
				if (!bDisposing)
				{
					SetUserMgmtIsEnabled(true);
					if (loginUserAtInit == null)
					{
						InitManagement(null);
						LoginData loginData = GetLoginData();
						// Keeps prompting while the dialog returns data marked Succeeded that
						// PerformLogin rejects; a null or unsucceeded result ends the loop.
						while (loginData != null && loginData.Succeeded && !PerformLogin(loginData, out loginUserAtInit))
						{
							loginData = GetLoginData();
						}
						if (loginData == null || !loginData.Succeeded)
						{
							// A state of -2 makes NoLogin true, so VirtualTreeGetChildNodes shows
							// the not-logged-in placeholder.
							Interlocked.Exchange(ref iLoadingState, -2);
							return false;
						}
						if (!bDisposing)
						{
							InitManagement(loginData);
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel PreInit", new object[0]);
				Interlocked.Exchange(ref iLoadingState, -1);
				return false;
			}
			finally
			{
				// Runs on every exit, including the early returns, so a waiting Dispose is
				// released.
				evInit.Set();
			}
		}

		/// <summary>
		/// Runs after PreInit and only confirms that the client exists and that management is on.
		/// The finally block turns the outcome into UserMgmtIsEnabled and ShowNode through
		/// HandleInitFinished. A missing client throws, which sets iLoadingState to -1.
		/// </summary>
		public bool Init()
		{
			evInit.Reset();
			bool bSuccess = false;
			try
			{
				if (bDisposing)
				{
					return false;
				}
				if (mgmtClient == null)
				{
					throw new Exception("No UserManagement client has been set");
				}
				if (!mgmtClient.IsUserManagementOn())
				{
					return false;
				}
				bSuccess = true;
				return true;
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel InitUserMgmt", new object[0]);
				Interlocked.Exchange(ref iLoadingState, -1);
				bSuccess = false;
				return false;
			}
			finally
			{
				// The nested finally makes evInit.Set and the forced tree update run even when
				// HandleInitFinished or the first UpdateConfigTree throws.
				try
				{
					HandleInitFinished(bSuccess);
					serverConfigVm.UpdateConfigTree();
				}
				finally
				{
					evInit.Set();
					serverConfigVm.UpdateConfigTree(true);
				}
			}
		}

		/// <summary>
		/// Builds a new client from the server name and the previous client, then repeats the
		/// PreInit checks with a single login prompt. A cancelled or rejected login sets state -2
		/// but still reports success, so management stays enabled and the tree shows the no-login
		/// child. When management is off on the server, it logs in as admin and returns false.
		/// </summary>
		public bool ReInit()
		{
			evInit.Reset();
			bool bSuccess = false;
			try
			{
				if (bDisposing)
				{
					return false;
				}
				// The new client is assigned before the disposal check, so Dispose closes
				// whichever client is current.
				mgmtClient = new CCUserManagementClient(serverConfigVm.ServerName, mgmtClient);
				if (bDisposing)
				{
					return false;
				}
				if (!mgmtClient.IsUserManagementOn())
				{
					if (mgmtClient.LoginV4(new LoginData(AdminUserName, DefaultAdminPwd)).Successful)
					{
						SetLoggedInFeedback(null);
					}
					else
					{
						DialogForm.ShowException(Program.Base, Resources.UserManagement_NoAdmin);
						throw new Exception("Login failed for admin");
					}
					return false;
				}
				if (!bDisposing)
				{
					SetUserMgmtIsEnabled(true);
					LoginData loginData = null;
					if (loginUserAtInit == null)
					{
						loginData = GetLoginData();
						if (loginData == null || !loginData.Succeeded)
						{
							Interlocked.Exchange(ref iLoadingState, -2);
							bSuccess = true;
							return true;
						}
						if (!PerformLogin(loginData, out loginUserAtInit))
						{
							Interlocked.Exchange(ref iLoadingState, -2);
							bSuccess = true;
							return true;
						}
					}
					// loginData is null here when an init user was already set, so only a fresh
					// login can add an unmapped domain user.
					if (!bDisposing && InitManagement(loginData))
					{
						serverConfigVm.UpdateConfigTree();
					}
					bSuccess = true;
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel ReInitUserMgmt", new object[0]);
				Interlocked.Exchange(ref iLoadingState, -1);
				bSuccess = false;
				return false;
			}
			finally
			{
				try
				{
					HandleInitFinished(bSuccess);
					serverConfigVm.UpdateConfigTree();
				}
				finally
				{
					evInit.Set();
					serverConfigVm.UpdateConfigTree(true);
				}
			}
		}

		/// <summary>
		/// Takes an object so it can also serve as a Task state delegate in ChangeLogin. Each call
		/// creates new factories that refresh the tree through UpdateConfigTree. It loads users,
		/// adds the logged-in domain user if the server has no entry for it, and then sets state 2.
		/// On failure it disposes both factories, sets state -1 and shows the error instead of
		/// throwing.
		/// </summary>
		private bool InitManagement(object state)
		{
			LoginData loginData = state as LoginData;
			userFactory = new UserFactory(new Action(serverConfigVm.UpdateConfigTree), this);
			userGroupFactory = new UserGroupFactory(new Action(serverConfigVm.UpdateConfigTree), this);
			try
			{
				LoadUserManagement(loginUserAtInit);
				// A true result means the domain user matched a configured domain group, which can
				// change its rights, so CanDoUserManagement is raised again on the UI thread.
				if (userFactory != null && InitUnmappedDomainUser(loginUserAtInit, loginData))
				{
					serverConfigVm.SafeInvoke(new Action(() => RaisePropertyChanged(CanDoUserManagementPropName)), new object[0]);
				}
				Interlocked.Exchange(ref iLoadingState, 2);
				// Fixed child order under the node: users first, then groups.
				userMgmtCollection = new List<IConfigTreeNode>() { userFactory, userGroupFactory };
				return true;
			}
			catch (Exception ex)
			{
				Interlocked.Exchange(ref iLoadingState, -1);
				userFactory.Dispose();
				userFactory = null;
				userGroupFactory.Dispose();
				userGroupFactory = null;
				DialogForm.ShowException(Program.Base, Resources.UserManagement_InitFailed, ex, "LoadUserManagement returned an exception");
				return false;
			}
		}

		/// <summary>
		/// Only a failed load (-1) hides the node; the no-login state -2 still shows it with its
		/// placeholder child.
		/// </summary>
		private void HandleInitFinished(bool bSuccess)
		{
			SetUserMgmtIsEnabled(bSuccess);
			ShowNode = !LoadingFailed;
		}

		private void LoadUserManagement(CCUser loginUser)
		{
			// If another call already set the loading state, this one returns at once without
			// loading. The state stays 1 until InitManagement sets 2 or -1.
			if (Interlocked.Exchange(ref iLoadingState, 1) == 1)
			{
				return;
			}
			string usersXml = string.Empty;
			usersXml = mgmtClient.GetListOfUsers();
			if (string.IsNullOrEmpty(usersXml))
			{
				// Both empty and unparsable replies throw, and InitManagement turns that into
				// state -1.
				throw new Exception("Error while calling WCF method GetListOfUsers: nothing received");
			}
			securityMgr = CCSecurityManager.LoadFromXml(usersXml);
			if (securityMgr == null)
			{
				throw new Exception(string.Format("Unable to build CCSecurityManager from user config xml-string:\r\n{0}", usersXml));
			}
			if (bDisposing)
			{
				return;
			}
			Dictionary<CCUser, List<CCUser>> adMembership = null;
			// InitAdMembership fills the dictionary with directory memberships; the dictionary is
			// only walked when it returns true.
			bool bHasAdMembership = securityMgr.InitAdMembership(ref adMembership);
			List<CCUser> users, groups, mappedUsers, mappedGroups;
			securityMgr.GetUsers(out users, out groups, out mappedUsers, out mappedGroups);
			// Each factory receives the other one so it can link memberships. Only the user
			// factory gets the login user.
			userFactory.Load(serverConfigVm, users, mappedUsers, false, userGroupFactory, loginUser);
			userGroupFactory.Load(serverConfigVm, groups, mappedGroups, false, userFactory, null);
			// Clears the login feedback and sets it again, which forces the LoggedInUser
			// notifications even when the user object is unchanged.
			RefreshLoginData(loginUser);
			if (bHasAdMembership)
			{
				foreach (KeyValuePair<CCUser, List<CCUser>> membership in adMembership)
				{
					userFactory.LinkMappedUsers(membership.Key, membership.Value, userGroupFactory);
				}
			}
		}

		/// <summary>
		/// Shown on the UI thread through SafeInvoke; EnableUserManagementFinished closes it with
		/// CloseDefaultSplashScreen.
		/// </summary>
		private void ShowInitWaitingForm()
		{
			serverConfigVm.SafeInvoke(new Action(() => SplashScreenManager.ShowDefaultWaitForm(Resources.Progress_PleaseWait, Resources.Progress_LoadingUserManagement)), new object[0]);
		}

		private bool InitUnmappedDomainUser(CCUser domainUser, LoginData ld)
		{
			CCUser ccUser = null;
			return InitUnmappedDomainUser(domainUser, ld, out ccUser);
		}

		/// <summary>
		/// Clears earlier unmapped users first, so at most one is kept. If the factory already
		/// knows the user, that entry is returned with false. For a domain login without an entry,
		/// each directory group name of the login is compared case-insensitively with the
		/// configured domain groups, and the user joins the first match per name. The user is then
		/// added as an unmapped node and returned through ccUser even when nothing matched.
		/// Example: names {"Ops", "Video"} against groups {"ops"} gives one membership and returns
		/// true.
		/// </summary>
		private bool InitUnmappedDomainUser(CCUser domainUser, LoginData ld, out CCUser ccUser)
		{
			if (domainUser == null)
			{
				ccUser = null;
				return false;
			}
			userFactory.ClearUnmappedUsers();
			ccUser = userFactory.GetCCUser(domainUser);
			bool bMapped = false;
			if (ccUser == null && ld != null && ld.IsDomainAccount && securityMgr != null)
			{
				List<string> adGroupNames = null;
				List<CCUser> domainGroups = securityMgr.DomainGroups;
				if (ld != null)
				{
					if ((adGroupNames = ld.MappedAdGroupNames) != null && domainGroups != null)
					{
						foreach (string groupName in adGroupNames)
						{
							foreach (CCUser group in domainGroups)
							{
								if (string.Compare(groupName, group.Name, StringComparison.OrdinalIgnoreCase) == 0)
								{
									bMapped = true;
									domainUser.RegisterMemberShip(group);
									break;
								}
							}
						}
					}
				}
				domainUser.IsMapped = false;
				userFactory.Add(serverConfigVm, domainUser, false, userGroupFactory);
				ccUser = domainUser;
			}
			return bMapped;
		}

		/// <summary>
		/// Prompts with the last stored user name and a free name field.
		/// </summary>
		private LoginData GetLoginData()
		{
			return GetLoginData(string.Empty, false);
		}

		/// <summary>
		/// Runs the dialog on the UI thread through SafeInvokeFunc. The default data, marked not
		/// succeeded, is handed over as well, so if SafeInvokeFunc returns it, callers treat it
		/// like a cancelled prompt.
		/// </summary>
		private LoginData GetLoginData(string userName, bool forceName)
		{
			LoginData defaultData = new LoginData();
			defaultData.Succeeded = false;
			return serverConfigVm.SafeInvokeFunc<LoginData>(defaultData, new Func<string, bool, LoginData>(GetLoginDataInternal), new object[] { userName, forceName });
		}

		/// <summary>
		/// With no name given, prefills the name from the stored profile value (admin by default)
		/// and writes the chosen name back after OK. With a name given, the name is either locked
		/// with ForceUserName or only prefilled, and SetAuthMode(false) is applied. Exceptions are
		/// logged. Both a cancel and an error return a new LoginData.
		/// </summary>
		private LoginData GetLoginDataInternal(string userName, bool forceName)
		{
			try
			{
				using (LoginForm form = new LoginForm(serverConfigVm.ServerName))
				{
					form.StartPosition = FormStartPosition.CenterParent;
					form.ShowSavePassword = false;
					Profiler profiler = null;
					if (string.IsNullOrEmpty(userName))
					{
						profiler = new Profiler("Software\\qualelia\\garreNix-CAM\\UserAccounts");
						form.UserName = profiler.ReadProfileString("Users", "localhost_user", AdminUserName);
					}
					else
					{
						if (forceName)
						{
							form.ForceUserName(userName);
						}
						else
						{
							form.UserName = userName;
						}
						form.SetAuthMode(false);
					}
					if (form.ShowDialog(serverConfigVm.ParentWindow) == DialogResult.OK)
					{
						LoginData loginData = form.LoginData;
						if (profiler != null)
						{
							profiler.WriteProfileString("Users", "localhost_user", form.UserName);
						}
						return loginData;
					}
				}
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel DoLogin", new object[0]);
			}
			return new LoginData();
		}

		/// <summary>
		/// Authenticates, then builds the user from the XML the server returns. Once the lists are
		/// loaded (state 2), it swaps in the factory's entry or an added unmapped domain user, so
		/// the tree node and the login share one object. That user must then pass AuthorizeLogin. A
		/// null loginData throws, and XML parse errors also reach the caller.
		/// </summary>
		private bool PerformLogin(LoginData loginData, out CCUser ccUser)
		{
			if (loginData == null)
			{
				throw new Exception("Unreferenced LoginData received");
			}
			CUserOperationResult result = null;
			if (!AuthenticateLogin(loginData, out result))
			{
				ccUser = null;
				return false;
			}
			if (result == null || !result.Successful)
			{
				qualeliaLogger.DebugFormat("UserManagementViewModel PerformLogin - Login failed", new object[0]);
				if (result != null && !string.IsNullOrEmpty(result.Message))
				{
					DialogForm.ShowException(Program.Base, Resources.UserManagement_UserNotFound, new Exception(result.Message), string.Empty);
				}
				ccUser = null;
				return false;
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(result.User);
			CCUser loggedInUser = new CCUser(2, doc.DocumentElement);
			ccUser = null;
			// Before loading finishes there are no factories, so the user returned by the server
			// is used directly.
			if (iLoadingState == 2 && userFactory != null)
			{
				InitUnmappedDomainUser(loggedInUser, loginData, out ccUser);
			}
			if (ccUser == null)
			{
				if (!AuthorizeLogin(loggedInUser))
				{
					return false;
				}
				ccUser = loggedInUser;
			}
			else if (!AuthorizeLogin(ccUser))
			{
				ccUser = null;
				return false;
			}
			// Moves only the no-login state -2 to loaded; every other state is left unchanged.
			Interlocked.CompareExchange(ref iLoadingState, 2, -2);
			SetLoggedInFeedback(ccUser);
			return true;
		}

		private void SetLoggedInFeedback(CCUser loggedInUser)
		{
			// The setter raises many bound properties, so it is marshalled through SafeInvoke.
			serverConfigVm.SafeInvoke(new Action<CCUser>(usr => LoggedInUser = usr), new object[] { loggedInUser });
		}

		private void SetUserMgmtIsEnabled(bool bValue)
		{
			serverConfigVm.SafeInvoke(new Action<bool>(val => UserMgmtIsEnabled = val), new object[] { bValue });
		}

		/// <summary>
		/// When an admin is not logged in, or when bForceAdminLogin is set, prompts prefilled with
		/// the admin name (locked when forced); otherwise it shows a plain prompt. After a login
		/// that leaves the no-login state, the lists are loaded on a background task with the login
		/// data as state. Otherwise the tree selects the new user's node. Exceptions are shown
		/// through HandleWithErrorForm.
		/// </summary>
		public void ChangeLogin(bool bForceAdminLogin)
		{
			LoginData loginData = null;
			if (bForceAdminLogin || !IsAdminLoggedIn)
			{
				loginData = GetLoginData(AdminUserName, bForceAdminLogin);
			}
			else
			{
				loginData = GetLoginData();
			}
			if (loginData != null && loginData.Succeeded)
			{
				try
				{
					CCUser ccUser = null;
					bool bWasNoLogin = NoLogin;
					if (PerformLogin(loginData, out ccUser))
					{
						if (bWasNoLogin)
						{
							loginUserAtInit = ccUser;
							ShowInitWaitingForm();
							// The continuation closes the wait form shown just above and sets
							// evInit, even if InitManagement faulted.
							Task<bool>.Factory.StartNew(new Func<object, bool>(InitManagement), loginData).ContinueWith(new Action<Task<bool>>(EnableUserManagementFinished));
						}
						else if (userFactory != null)
						{
							UserViewModel userVm = userFactory.GetTreeNodeUser(ccUser);
							if (userVm != null)
							{
								serverConfigVm.UpdateConfigTree(userVm);
							}
						}
					}
					else
					{
						// If the new login fails while a user was logged in, the user from init is
						// logged in again, so the earlier login is not lost.
						if (!bWasNoLogin && loginUserAtInit != null)
						{
							// Builds login data from the stored user, so no prompt is shown for
							// the fallback login.
							LoginData initLoginData = new LoginData(loginUserAtInit);
							PerformLogin(initLoginData, out ccUser);
						}
					}
				}
				catch (Exception ex)
				{
					ex.HandleWithErrorForm(Resources.UserManagement_LoginFailed, "UserManagementViewModel ChangeLogin", new object[0]);
				}
			}
		}

		/// <summary>
		/// When management is already on, this is only an admin login; otherwise activation runs on
		/// a background task and EnableUserManagementFinished completes it.
		/// </summary>
		public void EnterAdminPwd()
		{
			if (UserMgmtIsEnabled)
			{
				ChangeLogin(true);
				return;
			}
			Task<bool>.Factory.StartNew(new Func<bool>(EnableUserManagement)).ContinueWith(new Action<Task<bool>>(EnableUserManagementFinished));
		}

		/// <summary>
		/// Resets evInit, which only EnableUserManagementFinished sets again, so the two must
		/// always run as a pair. Loading is skipped when no admin could be activated.
		/// </summary>
		private bool EnableUserManagement()
		{
			evInit.Reset();
			loginUserAtInit = ActivateAdmin();
			return loginUserAtInit != null && InitManagement(null);
		}

		private void EnableUserManagementFinished(Task<bool> enabledTask)
		{
			try
			{
				// IsFaulted is tested first, so Result is not read from a faulted task, where it
				// would rethrow.
				HandleInitFinished(!enabledTask.IsFaulted && enabledTask.Result);
				if (userFactory != null)
				{
					serverConfigVm.UpdateConfigTree(userFactory.GetTreeNodeUser(loginUserAtInit));
				}
			}
			finally
			{
				evInit.Set();
				try
				{
					// Closes the wait form from ShowInitWaitingForm; an exception here, for
					// example when no form is open, is ignored.
					SplashScreenManager.CloseDefaultSplashScreen();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Forces the admin name and prompts again while the entered password is empty. It then
		/// sets that password on the server within the config session and logs in with it. Failures
		/// go to the status bar and return null, and a cancelled prompt also returns null.
		/// </summary>
		private CCUser ActivateAdmin()
		{
			LoginData loginData = GetLoginData(AdminUserName, true);
			while (loginData != null && loginData.Succeeded && string.IsNullOrEmpty(loginData.Pwd))
			{
				DialogForm.ShowException(Program.Base, Resources.UserManagement_ActivateUsrMgmt_Err, new Exception(Resources.UserManagement_ActivateUsrMgmt_AdminPwd), string.Empty);
				loginData = GetLoginData(AdminUserName, true);
			}
			if (loginData != null && loginData.Succeeded)
			{
				ShowInitWaitingForm();
				CUserOperationResult result = mgmtClient.SetPassword(AdminUserName, loginData.Pwd, serverConfigVm.ConfigSessionId);
				if (!result.Successful)
				{
					SetErrorMessage(Resources.StatusBar_UserMgmt_ApplyError, result.Message);
					return null;
				}
				CCUser admin = null;
				try
				{
					if (!PerformLogin(loginData, out admin))
					{
						SetErrorMessage(Resources.StatusBar_NoLogin, Resources.UserManagement_LoginFailed);
						return null;
					}
				}
				catch (Exception ex)
				{
					Logging.HandleSilent(ex, "UserManagementViewModel EnableUserManagement PerformLogin", new object[0]);
					SetErrorMessage(Resources.StatusBar_NoLogin, Resources.UserManagement_LoginFailed);
					return null;
				}
				return admin;
			}
			return null;
		}

		/// <summary>
		/// Needs management to be on and an admin logged in; the first case is reported as not an
		/// error. It clears the in-memory admin password and queues that change with a rollback
		/// that restores the old password and marks the failure. It then waits for the apply and,
		/// on success, turns management off and clears the login.
		/// </summary>
		public bool DisableUserManagement(out string error, out Exception details, out bool isError)
		{
			if (!UserMgmtIsEnabled)
			{
				error = Resources.UserManagement_AlreadyDisabled;
				isError = false;
				details = null;
				return false;
			}
			if (!IsAdminLoggedIn)
			{
				error = Resources.UserManagement_DisableNoPermissions;
				isError = true;
				details = null;
				return false;
			}
			try
			{
				string currAdminPwd = _loggedInUser.Password;
				_loggedInUser.Password = "";
				bool bIsSuccess = true;
				// A false result from RegisterApplyPassword, while loading or disposing, makes
				// bIsSuccess false, so the method throws and reports UserManagement_DisableFailed.
				bIsSuccess &= RegisterApplyPassword(() =>
				{
					_loggedInUser.Password = currAdminPwd;
					bIsSuccess = false;
				}, _loggedInUser);
				WaitForApplyFinished();
				if (!bIsSuccess)
				{
					// ApplyFinished stores the server's message in ErrorMessage before running the
					// rollback, so that text becomes the exception message.
					throw new Exception(ErrorMessage != null ? ErrorMessage.Content : "Clearing admin password failed");
				}
				SetUserMgmtIsEnabled(false);
				SetLoggedInFeedback(null);
				serverConfigVm.UpdateConfigTree();
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel DisableUserManagement", new object[0]);
				error = Resources.UserManagement_DisableFailed;
				isError = true;
				details = ex;
				return false;
			}
		}

		/// <summary>
		/// Skips local authentication for data already marked authenticated. Windows authentication
		/// takes the current Windows login with no password. A domain login is checked against the
		/// directory and its SID bytes are stored. Domain accounts need a V4 server. A true return
		/// only means the server was called; the caller checks result.Successful.
		/// </summary>
		private bool AuthenticateLogin(LoginData loginData, out CUserOperationResult result)
		{
			result = null;
			if (loginData == null)
			{
				return false;
			}
			if (!loginData.IsAuthenticated)
			{
				if (loginData.DoWindowsAuth)
				{
					qualeliaLogger.DebugFormat("UserManagementViewModel AuthenticateLogin - Do windows authentication", new object[0]);
					string currentLogin = string.Empty;
					Exception loginError = null;
					if (!ADHelper.TryGetCurrentWindowsLogin(ref currentLogin, ref loginError))
					{
						loginError.HandleWithErrorForm(Resources.UserManagement_CurrentUserNotFound, "UserManagementViewModel PerformLogin", new object[0]);
						return false;
					}
					qualeliaLogger.DebugFormat("UserManagementViewModel AuthenticateLogin - Found current logged in account <<{0}>>", currentLogin);
					loginData.SetUser(currentLogin, (string)null);
					loginData.IsAuthenticated = true;
				}
				else if (!string.IsNullOrEmpty(loginData.Domain))
				{
					try
					{
						SecurityIdentifier sid = null;
						ADHelper.PerformDomainLogin(loginData.Domain, loginData.DomainUserName, loginData.Pwd, ref sid);
						if (sid != null && sid.BinaryLength > 0)
						{
							// The array is sized to BinaryLength, and GetBinaryForm writes the SID
							// into it from offset 0.
							byte[] sidBytes = new byte[sid.BinaryLength];
							sid.GetBinaryForm(sidBytes, 0);
							loginData.UserSID = sidBytes;
						}
						loginData.IsAuthenticated = true;
					}
					catch (AdException ex)
					{
						// The directory error code picks the message; unknown codes give an empty
						// text.
						ex.HandleWithErrorForm(GetAdLoginErrorMessage(ex.ErrorCode, ex.JoinedDomain, loginData.Domain, loginData.DomainUserName), "UserManagementViewModel AuthenticateLogin", new object[0]);
						return false;
					}
				}
			}
			bool bServerIsV4 = serverConfigVm.ServerIsV4;
			if (loginData.IsDomainAccount && !bServerIsV4)
			{
				DialogForm.ShowException(Program.Base, Resources.UserManagement_AdNotSupported);
				return false;
			}
			// V4 servers receive the whole login data; older ones only receive name and password.
			result = bServerIsV4 ? mgmtClient.LoginV4(loginData) : mgmtClient.Login(loginData.UserName, loginData.Pwd);
			return true;
		}

		/// <summary>
		/// A denied user is shown an error and the client session is logged out, so the rejected
		/// login does not stay active on the server.
		/// </summary>
		private bool AuthorizeLogin(CCUser user)
		{
			bool bAllowed = user.IsAllowed(0xFF000000u);
			if (!bAllowed)
			{
				DialogForm.ShowException(Program.Base, Resources.UserManagement_UnauthAction, new Exception(Resources.UserManagement_UserUnauth), string.Empty);
				mgmtClient.Logout();
			}
			return bAllowed;
		}

		private string GetAdLoginErrorMessage(AdHelperErrors error, string joinedDomain, string domain, string username)
		{
			switch (error)
			{
				case AdHelperErrors.NotJoinedInDomain:
					return Resources.DomainLogin_ComputerNotJoinedInADomain;
				case AdHelperErrors.BadLogin:
					return string.Format(Resources.DomainLogin_BadLogin, username, domain);
				case AdHelperErrors.DomainNotFound:
					return string.Format(Resources.DomainLogin_DomainNotFoundFromCurr, joinedDomain, domain, username);
				case AdHelperErrors.UnknownUser:
					return string.Format(Resources.DomainLogin_UnknownUser, domain);
				case AdHelperErrors.CurrentUserNotFound:
					return Resources.UserManagement_CurrentUserNotFound;
				case AdHelperErrors.UnknownError:
					return string.Format(Resources.DomainLogin_UnknownError, joinedDomain);
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Setting null first makes the LoggedInUser setter see a change, so the notifications also
		/// fire when the same user logs in again.
		/// </summary>
		private void RefreshLoginData(CCUser loginUser)
		{
			SetLoggedInFeedback(null);
			if (loginUser != null)
			{
				SetLoggedInFeedback(loginUser);
			}
		}

		/// <summary>
		/// With management off or nobody logged in, returns the default text formatted with the
		/// Windows user name.
		/// </summary>
		public string GetUserLoginOrDefault()
		{
			CCUser user = LoggedInUser;
			if (!UserMgmtIsEnabled || user == null)
			{
				return string.Format(Resources.UserLogin_Default, Environment.UserName);
			}
			return user.Name;
		}

		public Guid NodeId
		{
			get
			{
				if (nodeId == Guid.Empty)
				{
					nodeId = Guid.NewGuid();
				}
				return nodeId;
			}
		}

		public Font GetNodeFont()
		{
			return ServerConfigTreeNode.DefaultFontBold;
		}

		public Color GetForeGround()
		{
			return Color.Black;
		}

		/// <summary>
		/// While loading, the icon is taken from ProgressThread frame by frame; otherwise a fixed
		/// index is used.
		/// </summary>
		public int GetImageIndex()
		{
			if (!IsLoading)
			{
				return 2;
			}
			return ProgressThread.GetInstance().GetCurrentIndex(3);
		}

		public void OnClicked()
		{
		}

		public string Tooltip
		{
			get { return Resources.ConfigTree_NodeText_UserMgmt; }
		}

		public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
		{
			info.CellData = Resources.ConfigTree_NodeText_UserMgmt;
		}

		/// <summary>
		/// Checks run in a fixed order: management off gives the not-enabled placeholder, and no
		/// login gives the not-logged-in placeholder. A user without management rights sees only
		/// their own node, or no children when that node is missing. Otherwise both factories are
		/// shown.
		/// </summary>
		public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
		{
			if (!UserMgmtIsEnabled)
			{
				info.Children = new UserManagementNotEnabledNode[] { notEnabledNode };
				return;
			}
			if (NoLogin)
			{
				info.Children = new UserManagementNotLoggedInNode[] { noLoginNode };
				return;
			}
			if (!CanDoUserManagement)
			{
				UserViewModel userVm = null;
				if (userFactory != null)
				{
					if ((userVm = userFactory.GetTreeNodeUser(LoggedInUser)) != null)
					{
						info.Children = new List<IConfigTreeNode>() { userVm };
						return;
					}
				}
				info.Children = null;
				return;
			}
			info.Children = userMgmtCollection;
		}

		public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
		{
			// Cancelling every edit keeps the node caption read-only in the tree.
			info.Cancel = true;
		}

		public bool ShowNode { get; set; }

		/// <summary>
		/// Sets bDisposing first, so a running init step returns early, then waits up to 5000 ms on
		/// evInit before closing the client. Close errors are logged, and the factories and
		/// placeholders are disposed afterwards. Members that go through serverConfigVm are not
		/// usable after this.
		/// </summary>
		public void Dispose()
		{
			bDisposing = true;
			evInit.WaitOne(5000);
			try
			{
				if (mgmtClient != null)
				{
					mgmtClient.SafeClose();
				}
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel close client", new object[0]);
			}
			if (userFactory != null)
			{
				userFactory.Dispose();
			}
			if (userGroupFactory != null)
			{
				userGroupFactory.Dispose();
			}
			if (notEnabledNode != null)
			{
				notEnabledNode.Dispose();
			}
			if (noLoginNode != null)
			{
				noLoginNode.Dispose();
			}
			userMgmtCollection = null;
			serverConfigVm = null;
		}

		public List<CameraConfig> Cameras
		{
			get { return serverConfigVm.CurrentCamerasInConfig; }
		}

		public bool UserMgmtIsEnabled
		{
			get { return _userMgmtIsEnabled; }
			set
			{
				// Also passes on the first assignment through bUserMgmtIsEnabledIsSet. Dependent
				// flags on this object and on the parent are raised, and the tree is rebuilt.
				if (!bUserMgmtIsEnabledIsSet || _userMgmtIsEnabled != value)
				{
					bUserMgmtIsEnabledIsSet = true;
					_userMgmtIsEnabled = value;
					RaisePropertyChanged(UserMgmtIsEnabledPropName);
					RaisePropertyChanged(CanConfigureCamerasPropName);
					serverConfigVm.RaisePropertyChanged("AllowLiveServerConfiguration");
					serverConfigVm.RaisePropertyChanged("ShowCamConfigurationPage");
					serverConfigVm.RaisePropertyChanged("ShowServiceMgmtPage");
					RaisePropertyChanged(CanDisableUserManagementPropName);
					serverConfigVm.UpdateConfigTree();
				}
			}
		}

		public bool CanDisableUserManagement
		{
			get { return UserMgmtIsEnabled && IsAdminLoggedIn; }
		}

		public CCUser LoggedInUser
		{
			get { return _loggedInUser; }
			// Updates the status bar message when the user changes. Null or admin users clear it,
			// and so does a user passing the three-argument IsAllowed check. A user failing
			// IsAllowed(0xFF000000) gets a message whose double-click asks for the admin password.
			// Any other user gets the same title with a tooltip that lists the rights the user
			// holds.
			set
			{
				if (_loggedInUser != value)
				{
					_loggedInUser = value;
					if (value != null && !value.IsAdmin)
					{
						if (value.IsAllowed((string)null, 0xFF000000u, false))
						{
							ErrorMessage = null;
						}
						else if (!value.IsAllowed(0xFF000000u))
						{
							ErrorMessage = new StatusBarErrorMessage(Resources.UserManagement_NotLoginAsAdmin, Resources.UserManagement_NotLoginAsAdmin_Tooltip, StatusBarErrorMessageDoubleClickAction.EnterAdminPwd, true);
						}
						else
						{
							StringBuilder permissions = new StringBuilder();
							// Example: a user allowed only 0x02000000 gets a tooltip listing just
							// the camera configuration permission line.
							if (value.IsAllowed(0x01000000u))
							{
								permissions.Append(Resources.UserManagement_Permission_Security).Append("\r\n");
							}
							if (value.IsAllowed(0x02000000u))
							{
								permissions.Append(Resources.UserManagement_Permission_CamConfig).Append("\r\n");
							}
							if (value.IsAllowed(0x04000000u))
							{
								permissions.Append(Resources.UserManagement_Permission_LivePriorities).Append("\r\n");
							}
							// The resource text holds literal backslash-r-backslash-n sequences,
							// which are replaced by real line breaks before the permission list is
							// inserted.
							ErrorMessage = new StatusBarErrorMessage(Resources.UserManagement_NotLoginAsAdmin, string.Format(Resources.UserManagement_LimitedPermissions_ToolTip.Replace("\\r\\n", "\r\n"), permissions.ToString()), StatusBarErrorMessageDoubleClickAction.EnterAdminPwd, true);
						}
					}
					else
					{
						ErrorMessage = null;
					}
					// Every property that depends on the login is raised here, on this object and
					// on the parent, because none of them has its own backing field.
					RaisePropertyChanged(LoggedInUserPropName);
					RaisePropertyChanged(LoggedInUserStatusTextPropName);
					RaisePropertyChanged(LoggedInUserStatusImageIndexPropName);
					RaisePropertyChanged(IsAdminLoggedInPropName);
					serverConfigVm.RaisePropertyChanged("AllowLiveServerConfiguration");
					serverConfigVm.RaisePropertyChanged("ShowCamConfigurationPage");
					serverConfigVm.RaisePropertyChanged("ShowServiceMgmtPage");
					serverConfigVm.RaisePropertyChanged("ShowUserMgmtPage");
					RaisePropertyChanged(CanConfigureCamerasPropName);
					RaisePropertyChanged(CanApplyChangesPropName);
					RaisePropertyChanged(CanDoUserManagementPropName);
					RaisePropertyChanged(CanEditPropName);
					RaisePropertyChanged(CanDisableUserManagementPropName);
					RaisePropertyChanged(ErrorMessagePropName);
					RaisePropertyChanged("HasConfigurationRights");
					RaisePropertyChanged("CanConfigureLivePriorities");
				}
			}
		}

		public string LoggedInUserStatusText
		{
			get
			{
				if (_loggedInUser != null)
				{
					return string.Format(Resources.StatusBar_LoggedInUser, _loggedInUser.ToString());
				}
				return Resources.StatusBar_NoLogin;
			}
		}

		public int LoggedInUserStatusImageIndex
		{
			get
			{
				if (_loggedInUser != null)
				{
					return 11;
				}
				return 8;
			}
		}

		[TypeConverter(typeof(BoolInverter))]
		public bool IsAdminLoggedIn
		{
			get { return _loggedInUser != null && _loggedInUser.IsAdmin; }
		}

		public bool HasAdminPriviliges
		{
			// With management off every user counts as having admin rights.
			get { return !_userMgmtIsEnabled || IsAdminLoggedIn; }
		}

		public bool CanDoUserManagement
		{
			get { return _loggedInUser != null && _loggedInUser.IsAllowed(0x01000000u); }
		}

		public bool CanConfigureCameras
		{
			// Since && binds tighter than ||, management being off allows everything; otherwise a
			// logged-in user holding the bit is required. The next two properties follow the same
			// pattern.
			get { return !_userMgmtIsEnabled || _loggedInUser != null && _loggedInUser.IsAllowed(0x02000000u); }
		}

		public bool CanConfigureLivePriorities
		{
			get { return !_userMgmtIsEnabled || _loggedInUser != null && _loggedInUser.IsAllowed(0x04000000u); }
		}

		public bool HasConfigurationRights
		{
			get { return !_userMgmtIsEnabled || _loggedInUser != null && _loggedInUser.IsAllowed(0xFF000000u); }
		}

		[TypeConverter(typeof(BoolInverter))]
		public bool CanEdit
		{
			// Besides the management right, editing needs an open config session and either no
			// selection or a mapped selected user.
			get { return CanDoUserManagement && serverConfigVm.HasConfigSession && (SelectedUser == null || SelectedUser.IsMapped); }
		}

		public StatusBarErrorMessage ErrorMessage
		{
			get { return _statusErrorMessage; }
			set
			{
				if (_statusErrorMessage != value)
				{
					_statusErrorMessage = value;
					RaisePropertyChanged(ErrorMessagePropName);
				}
			}
		}

		public bool HasPendingChanges
		{
			get { return _hasPendingChanges; }
			set
			{
				// The XOR is true only when the value changes, so repeated assignments raise
				// nothing.
				if (_hasPendingChanges ^ value)
				{
					_hasPendingChanges = value;
					RaiseHasPendingChanged();
				}
			}
		}

		public bool CanApplyChanges
		{
			get { return CanDoUserManagement && HasPendingChanges; }
		}

		private void RaiseHasPendingChanged()
		{
			// The notification is marshalled through SafeInvoke to the parent's thread.
			serverConfigVm.SafeInvoke(new Action(() => RaisePropertyChanged(CanApplyChangesPropName)), new object[0]);
		}

		public UserViewModel SelectedUser
		{
			get { return _selectedUser; }
			set
			{
				// Every Can* flag that reads SelectedUser is raised again here, so toolbar states
				// follow the selection.
				if (_selectedUser != value)
				{
					_selectedUser = value;
					RaisePropertyChanged(SelectedUserPropName);
					RaisePropertyChanged(CanDeleteSelectedUserPropnName);
					RaisePropertyChanged(CanDeleteSelectedUserGroupPropName);
					RaisePropertyChanged(CanRemoveMembershipPropName);
					RaisePropertyChanged(CanRemoveMembersPropName);
					RaisePropertyChanged(CanResetPasswordPropName);
					RaisePropertyChanged(CanCloneSelectedUserPropName);
					RaisePropertyChanged(CanEditPropName);
				}
			}
		}

		public bool CanDeleteSelectedUser
		{
			// Only non-admin single users can be deleted, and not the logged-in user itself; with
			// nobody logged in, any non-admin user qualifies.
			get { return SelectedUser != null && !SelectedUser.IsUserGroup && !SelectedUser.IsAdmin && (LoggedInUser == null || LoggedInUser.DiffersSlim(SelectedUser.UserObject)); }
		}

		public bool CanCloneSelectedUser
		{
			get { return SelectedUser != null && !SelectedUser.IsUserGroup && !SelectedUser.IsAdmin; }
		}

		public bool CanDeleteSelectedUserGroup
		{
			get { return SelectedUser != null && SelectedUser.IsUserGroup; }
		}

		public bool CanRemoveMembership
		{
			get { return SelectedUser != null && !SelectedUser.IsUserGroup && SelectedUser.HasSelectedMembers; }
		}

		public bool CanRemoveMembers
		{
			get { return SelectedUser != null && SelectedUser.IsUserGroup && SelectedUser.HasSelectedMembers; }
		}

		public bool CanResetPassword
		{
			// Only local single users get a password reset, a login is required, and an admin's
			// password can only be reset by an admin.
			get { return SelectedUser != null && !SelectedUser.IsUserGroup && !SelectedUser.IsDomainObject && LoggedInUser != null && (!SelectedUser.IsAdmin || LoggedInUser.IsAdmin); }
		}

		public void RaiseCanRemoveMembership(bool isGroup)
		{
			if (isGroup)
			{
				RaisePropertyChanged(CanRemoveMembersPropName);
				return;
			}
			RaisePropertyChanged(CanRemoveMembershipPropName);
		}

		public void ShowUserFiche(UserViewModel user, bool bForceRenewControl = false)
		{
			ShowControl<UserFicheControl>(user, bForceRenewControl);
		}

		public void ShowUsergroupFiche(UserViewModel usergroup)
		{
			ShowControl<UserGroupFicheControl>(usergroup, false);
		}

		/// <summary>
		/// A null user is ignored. The control is replaced when forced, when the parent allows the
		/// change, or when another user is selected, and the selection follows.
		/// </summary>
		private void ShowControl<T>(UserViewModel user, bool bForceRenewControl = false) where T : BaseUserManagementControl
		{
			if (user != null)
			{
				if (bForceRenewControl || serverConfigVm.CanChangeControl<T>() || user != SelectedUser)
				{
					serverConfigVm.SetUserManagementControl<T>(user);
					SelectedUser = user;
				}
			}
		}

		/// <summary>
		/// Counts queued users, queued passwords and a running apply as pending. It returns false
		/// when the lock cannot be taken, which ends the wait loop in WaitForApplyFinished.
		/// </summary>
		public bool HasApplyRequests()
		{
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					return false;
				}
				return applyUsersRollbackList.Count > 0 || applyPwdList.Count > 0 || iIsApplying == 1;
			}
		}

		/// <summary>
		/// Refused while loading, while disposing or before the data is loaded. The rollback is
		/// queued under the lock; if no apply is running, the CompareExchange from 0 to 1 claims
		/// the chain and starts it. Otherwise ApplyFinished picks the request up later. Example:
		/// two edits made during a running apply are sent together in the next single request.
		/// </summary>
		public bool RegisterApplyUsers(Action rollback)
		{
			if (IsLoading || bDisposing || securityMgr == null)
			{
				return false;
			}
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					return false;
				}
				applyUsersRollbackList.Add(rollback);
				if (Interlocked.CompareExchange(ref iIsApplying, 1, 0) == 0)
				{
					StartApply(locker, ApplyKind.ApplyUsers);
				}
				return true;
			}
		}

		/// <summary>
		/// Name and password are copied when the request is registered, so later changes to the
		/// user object do not reach this request.
		/// </summary>
		public bool RegisterApplyPassword(Action rollback, CCUser user)
		{
			if (IsLoading || bDisposing || user == null)
			{
				return false;
			}
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					return false;
				}
				applyPwdList.Add(new PendingPwdChanges(rollback, user.Name, user.Password));
				if (Interlocked.CompareExchange(ref iIsApplying, 1, 0) == 0)
				{
					StartApply(locker, ApplyKind.ApplyPassword);
				}
				return true;
			}
		}

		/// <summary>
		/// Must be called with the lock held. For users, it copies and clears all rollbacks and
		/// serializes securityMgr at that moment, so the snapshot contains every edit made under
		/// the lock. For passwords, it sends only the oldest request. The metadata is the task
		/// state, which ApplyFinished reads back through AsyncState.
		/// </summary>
		private void StartApply(Locker applyLocker, ApplyKind type)
		{
			if (applyLocker == null || !applyLocker.LockAcquired)
			{
				return;
			}
			switch (type)
			{
				case ApplyKind.ApplyUsers:
					List<Action> rollbacks = new List<Action>(applyUsersRollbackList);
					applyUsersRollbackList.Clear();
					Task.Factory.StartNew(new Action<object>(Apply), new ApplyUsersMetaData(securityMgr.SaveToXml(false), rollbacks)).ContinueWith(new Action<Task>(ApplyFinished));
					return;
				case ApplyKind.ApplyPassword:
					PendingPwdChanges pending = applyPwdList.FirstOrDefault();
					if (pending != null)
					{
						applyPwdList.Remove(pending);
						Task.Factory.StartNew(new Action<object>(Apply), new ApplyPwdMetaData(pending.UserName, pending.Pwd, new List<Action>() { pending.RollbackAction })).ContinueWith(new Action<Task>(ApplyFinished));
					}
					return;
			}
		}

		/// <summary>
		/// Runs on a pool thread and only calls the server within the config session. The result is
		/// stored in the metadata, and exceptions fault the task.
		/// </summary>
		private void Apply(object state)
		{
			BaseApplyMetaData metaData = state as BaseApplyMetaData;
			if (metaData == null)
			{
				throw new Exception("No ApplyMetaData passed");
			}
			switch (metaData.ApplyType)
			{
				case ApplyKind.ApplyUsers:
					metaData.ApplyResult = mgmtClient.ApplyUsers(((ApplyUsersMetaData)metaData).ApplyXml, serverConfigVm.ConfigSessionId);
					return;
				case ApplyKind.ApplyPassword:
					ApplyPwdMetaData pwdMetaData = (ApplyPwdMetaData)metaData;
					metaData.ApplyResult = mgmtClient.SetPassword(pwdMetaData.UserName, pwdMetaData.Pwd, serverConfigVm.ConfigSessionId);
					return;
			}
		}

		/// <summary>
		/// A faulted task or a failed result shows the error in the status bar and runs every
		/// rollback of that request. The finally block then starts the next queued request under
		/// the lock, users before passwords, keeping iIsApplying at 1. Only when both queues are
		/// empty is the flag cleared; the parent then refreshes user management if this last
		/// request succeeded.
		/// </summary>
		private void ApplyFinished(Task applyTask)
		{
			BaseApplyMetaData metaData = applyTask.AsyncState as BaseApplyMetaData;
			bool bSuccess = false;
			try
			{
				if (applyTask.IsFaulted)
				{
					Logging.HandleSilent(applyTask.Exception, "UserManagementViewModel ApplyFinished", new object[0]);
					SetErrorMessage(Resources.StatusBar_UserMgmt_ApplyError, applyTask.Exception.GetFullExceptionMessage());
					// metaData comes from AsyncState, which StartApply always sets to the
					// request's metadata.
					metaData.RollbackList.ForEach(r => r());
					return;
				}
				if (metaData == null)
				{
					SetErrorMessage(Resources.StatusBar_UserMgmt_ApplyError, Resources.StatusBar_UserMgmt_ApplyError_NoMetaData);
					return;
				}
				if (metaData.ApplyResult == null || !metaData.ApplyResult.Successful)
				{
					SetErrorMessage(Resources.StatusBar_UserMgmt_ApplyError, metaData.ApplyResult != null ? metaData.ApplyResult.Message : string.Empty);
					metaData.RollbackList.ForEach(r => r());
					return;
				}
				bSuccess = true;
			}
			finally
			{
				using (Locker locker = Locker.AcquireLock(applyLock))
				{
					if (applyUsersRollbackList.Count > 0)
					{
						StartApply(locker, ApplyKind.ApplyUsers);
					}
					else if (applyPwdList.Count > 0)
					{
						StartApply(locker, ApplyKind.ApplyPassword);
					}
					else
					{
						Interlocked.Exchange(ref iIsApplying, 0);
						if (bSuccess)
						{
							serverConfigVm.RefreshUserManagement();
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the right to the cameras chosen by applyToKind.
		/// </summary>
		public bool SetPermissions(CCUser user, uint rightId, CCUserCamerasRights.CameraRightsApply applyToKind)
		{
			return SetPermissions(user, rightId, applyToKind, null);
		}

		/// <summary>
		/// Applies the right to the listed cameras with the Selected kind; a null or empty list
		/// falls back to the kind-only call.
		/// </summary>
		public bool SetPermissions(CCUser user, uint rightId, List<string> allowedCams)
		{
			return SetPermissions(user, rightId, CCUserCamerasRights.CameraRightsApply.Selected, allowedCams);
		}

		/// <summary>
		/// Changes only the in-memory data under the lock; sending happens through a later apply
		/// request. Example: allowedCams ["A","B"] uses the camera-list overload, while an empty
		/// list uses applyToKind. It returns false when busy or not loaded.
		/// </summary>
		private bool SetPermissions(CCUser user, uint rightId, CCUserCamerasRights.CameraRightsApply applyToKind, List<string> allowedCams)
		{
			if (IsLoading || bDisposing || securityMgr == null || user == null)
			{
				return false;
			}
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					return false;
				}
				if (allowedCams == null || allowedCams.Count == 0)
				{
					securityMgr.ApplyRight(user, rightId, applyToKind);
				}
				else
				{
					securityMgr.ApplyRight(user, rightId, allowedCams);
				}
				return true;
			}
		}

		/// <summary>
		/// Replaces the user's rights list under the lock; nothing is sent to the server here.
		/// </summary>
		public void SetUserRights(CCUser user, List<CCUserCamerasRights> rights)
		{
			if (IsLoading || bDisposing || securityMgr == null || user == null || rights == null)
			{
				return;
			}
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					return;
				}
				user.UserRights = rights;
			}
		}

		public void SetErrorMessage(string title, string content)
		{
			// The title and content are passed as invocation arguments, so the marshalled delegate
			// uses the values given at the time of the call.
			serverConfigVm.SafeInvoke(new Action<string, string>((sTitle, sContent) => ErrorMessage = new StatusBarErrorMessage(sTitle, sContent)), new object[] { title, content });
		}

		public void SavePendingPermissions(Action onErrorCallback)
		{
			if (SelectedUser != null)
			{
				SelectedUser.ApplyChangedPermissions(onErrorCallback);
			}
		}

		/// <summary>
		/// Pumps window messages with DoEvents while it waits, so the UI thread can keep handling
		/// messages meanwhile. It stops when nothing is pending or after 20 seconds, and the wait
		/// form closes in both cases.
		/// </summary>
		public void WaitForApplyFinished()
		{
			if (HasApplyRequests())
			{
				SplashScreenManager.ShowDefaultWaitForm(Resources.Progress_PleaseWait, Resources.Progress_ApplyUserManagement);
				long startTicks = DateTime.Now.Ticks;
				while (DateTime.Now.Ticks - startTicks < WaitTimeoutApplyUserMgmtTicks)
				{
					if (!HasApplyRequests())
					{
						break;
					}
					Application.DoEvents();
				}
				SplashScreenManager.CloseDefaultWaitForm();
			}
		}

		/// <summary>
		/// Requires the loaded state 2. The existing names are read under the lock and given to the
		/// form. On OK it creates a local group or a local user with the entered password and
		/// applies it at once; a cancelled form returns null.
		/// </summary>
		public CCUser AddUser(bool bIsUserGroup)
		{
			if (iLoadingState != 2)
			{
				throw new Exception("User management not yet loaded.");
			}
			CCUser newUser = null;
			List<string> existingNames = null;
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					throw new Exception("Could not acquire lock: usermanagement is busy, please try later");
				}
				existingNames = securityMgr.GetLocalUserNames(bIsUserGroup);
			}
			using (AddLocalUserForm form = new AddLocalUserForm(existingNames, bIsUserGroup))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					newUser = bIsUserGroup ? CCUser.CreateLocalGroup(form.UserName) : new CCUser(form.UserName, form.Password, false);
					AddUser(newUser, bIsUserGroup, true);
				}
			}
			return newUser;
		}

		/// <summary>
		/// Requires a loaded state and a machine that has joined a domain. It builds a domain user
		/// or group for each picked object, using the joined domain when the object has none. A SID
		/// that cannot be parsed is logged and passed on as null. After adding, the new users are
		/// linked to their directory memberships.
		/// </summary>
		public void AddDomainUser(bool isGroup)
		{
			if (iLoadingState != 2)
			{
				throw new Exception("User management not yet loaded.");
			}
			bool bJoined = false;
			string joinedDomain = string.Empty;
			if (!ADGetInfo.GetJoinInfo(ref bJoined, ref joinedDomain) || !bJoined)
			{
				DialogForm.ShowMessage(Program.Base, Resources.AddUserForm_NotJoinedInDomain, true);
				return;
			}
			qualeliaLogger.DebugFormat("Host {0} joined domain <<{1}>>", Environment.MachineName, joinedDomain);
			DirectoryObjectPickerWindow picker = isGroup ? DirectoryObjectPickerWindow.CreateForUserGroupsInDomain() : DirectoryObjectPickerWindow.CreateForUsersInDomain();
			try
			{
				if (picker.ShowDialog() == DialogResult.OK)
				{
					List<ADObject> selectedObjects = picker.SelectedObjects;
					if (selectedObjects == null)
					{
						return;
					}
					List<CCUser> newUsers = new List<CCUser>(selectedObjects.Count);
					foreach (ADObject adObject in selectedObjects)
					{
						if (adObject != null)
						{
							SecurityIdentifier sid = null;
							try
							{
								// Parses the binary SID starting at offset 0.
								sid = new SecurityIdentifier(adObject.SID, 0);
							}
							catch (Exception ex)
							{
								Logging.HandleSilent(ex, "Could not parse SID from <<{0}>>", new object[] { adObject.SID });
							}
							newUsers.Add(CCUser.CreateDomainObject(string.IsNullOrWhiteSpace(adObject.Domain) ? joinedDomain : adObject.Domain, adObject.LogonName, adObject.Name, isGroup, sid));
						}
					}
					if (newUsers.Count > 0)
					{
						AddUser(newUsers, isGroup, false);
						Dictionary<CCUser, List<CCUser>> adMembership = null;
						if (securityMgr.InitAdMembership(newUsers, ref adMembership))
						{
							foreach (CCUser newUser in newUsers)
							{
								List<CCUser> mappedUsers = null;
								if (adMembership.TryGetValue(newUser, out mappedUsers))
								{
									userFactory.LinkMappedUsers(newUser, mappedUsers, userGroupFactory);
								}
							}
							return;
						}
					}
				}
			}
			finally
			{
				picker.Dispose();
			}
		}

		/// <summary>
		/// Only local single users can be cloned. AddUser(false) opens the form and already applies
		/// the new user. Groups, a copy of each rights entry and the admin flag are then copied, so
		/// the clone does not share rights objects with its source. A second apply sends these
		/// values, and its rollback removes the clone.
		/// </summary>
		public void CloneUser()
		{
			if (iLoadingState != 2)
			{
				throw new Exception("User management not yet loaded.");
			}
			if (SelectedUser == null || SelectedUser.UserObject == null)
			{
				return;
			}
			CCUser sourceUser = SelectedUser.UserObject;
			if (SelectedUser.IsDomainObject || SelectedUser.IsUserGroup)
			{
				throw new Exception("The selected user object is a domain object or is an usergroup which cannot be cloned.");
			}
			CCUser newUser = AddUser(false);
			if (newUser == null)
			{
				return;
			}
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					throw new Exception("Could not acquire lock: user management is busy, please try later");
				}
				securityMgr.CloneGroups(sourceUser, newUser, false);
				// Each rights entry is built anew from the source's entry rather than shared.
				newUser.UserRights = sourceUser.UserRights.Select(right => new CCUserCamerasRights(right)).ToList();
				newUser.IsAdmin = sourceUser.IsAdmin;
			}
			RegisterApplyUsers(() =>
			{
				securityMgr.Remove(newUser);
				userFactory.Remove(newUser, true);
			});
			SelectedUser.ReInitialize();
			WaitForApplyFinished();
			ShowUserFiche(SelectedUser, true);
		}

		/// <summary>
		/// Succeeds at once when management is off, and needs the 0x01000000 right and
		/// confirmation. It copies every non-admin local user, domain user and group under the lock
		/// and clears securityMgr. The tree nodes are removed and the clear is applied with a
		/// rollback that re-adds groups before users. Afterwards the tree selects the logged-in
		/// user's node.
		/// </summary>
		public bool ClearUserManagement(out string error, out Exception details, out bool isError)
		{
			if (!UserMgmtIsEnabled)
			{
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			if (_loggedInUser == null || !_loggedInUser.IsAllowed(0x01000000u))
			{
				error = Resources.UserManagement_ClearNoPermissions;
				isError = true;
				details = null;
				return false;
			}
			try
			{
				if (iLoadingState != 2)
				{
					throw new Exception("User management not yet loaded.");
				}
				if (DialogForm.ShowYesNo(Program.Base, Resources.UserManagement_ClearWarning, true, false) != ExtendedDialogResult.Yes)
				{
					error = string.Empty;
					isError = false;
					details = null;
					return true;
				}
				List<CCUser> localUsersExceptAdmin = null;
				List<CCUser> domainUsers = null;
				List<CCUser> localUserGroups = null;
				List<CCUser> domainUserGroups = null;
				using (Locker locker = Locker.AcquireLock(applyLock))
				{
					if (!locker.LockAcquired)
					{
						throw new Exception("Could not acquire lock: user management is busy, please try later");
					}
					localUsersExceptAdmin = securityMgr.LocalUsers.Where(user => !user.IsAdmin).ToList();
					domainUsers = securityMgr.DomainUsers != null ? securityMgr.DomainUsers.ToList() : new List<CCUser>();
					localUserGroups = securityMgr.LocalGroups != null ? securityMgr.LocalGroups.ToList() : new List<CCUser>();
					domainUserGroups = securityMgr.DomainGroups != null ? securityMgr.DomainGroups.ToList() : new List<CCUser>();
					securityMgr.Clear();
				}
				// The lists are copies taken before Clear, so the sum counts what was removed;
				// zero means there was nothing to apply.
				if (localUsersExceptAdmin.Count + domainUsers.Count + localUserGroups.Count + domainUserGroups.Count <= 0)
				{
					error = string.Empty;
					isError = false;
					details = null;
					return true;
				}
				if (userGroupFactory == null)
				{
					throw new Exception("User factory not yet loaded for type <<USER-GROUP>>");
				}
				if (userFactory == null)
				{
					throw new Exception("User factory not yet loaded for type <<USER>>");
				}
				userFactory.Remove(localUsersExceptAdmin, true);
				userFactory.Remove(domainUsers, false);
				userGroupFactory.Remove(localUserGroups, true);
				userGroupFactory.Remove(domainUserGroups, false);
				bool bIsSuccess = true;
				bIsSuccess &= RegisterApplyUsers(() =>
				{
					securityMgr.Add(localUserGroups);
					foreach (CCUser group in localUserGroups)
					{
						userGroupFactory.Add(serverConfigVm, group, true, userFactory);
					}
					securityMgr.Add(domainUserGroups);
					foreach (CCUser group in domainUserGroups)
					{
						userGroupFactory.Add(serverConfigVm, group, false, userFactory);
					}
					securityMgr.Add(localUsersExceptAdmin);
					foreach (CCUser user in localUsersExceptAdmin)
					{
						userFactory.Add(serverConfigVm, user, true, userGroupFactory);
					}
					securityMgr.Add(domainUsers);
					foreach (CCUser user in domainUsers)
					{
						userFactory.Add(serverConfigVm, user, false, userGroupFactory);
					}
					// Runs only from ApplyFinished after a failed apply; the captured local lets
					// the wait below see the failure.
					bIsSuccess = false;
				});
				WaitForApplyFinished();
				if (!bIsSuccess)
				{
					throw new Exception(ErrorMessage != null ? ErrorMessage.Content : "Clearing user management failed");
				}
				serverConfigVm.UpdateConfigTree();
				if (LoggedInUser == null)
				{
					throw new Exception("No user logged in");
				}
				if (userFactory != null)
				{
					UserViewModel loggedInVm = userFactory.GetTreeNodeUser(LoggedInUser);
					if (loggedInVm != null)
					{
						serverConfigVm.SetActiveSelectedNode(loggedInVm, true);
						ShowUserFiche(loggedInVm, true);
					}
				}
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			catch (Exception ex)
			{
				Logging.HandleSilent(ex, "UserManagementViewModel ClearUserManagement", new object[0]);
				error = Resources.UserManagement_ClearFailed;
				isError = true;
				details = ex;
				return false;
			}
		}

		public void RemoveUser()
		{
			RemoveUser(SelectedUser);
		}

		/// <summary>
		/// Removes the user from the data under the lock and removes its node from the factory that
		/// matches its kind. The removal is applied with a rollback that adds both back. It then
		/// reselects the logged-in user's node and throws if nobody is logged in.
		/// </summary>
		public void RemoveUser(UserViewModel user)
		{
			BaseUserFactory factory;
			BaseUserFactory factoryMember;
			if (iLoadingState != 2)
			{
				throw new Exception("User management not yet loaded.");
			}
			if (user == null || user.UserObject == null)
			{
				return;
			}
			CCUser ccUser = user.UserObject;
			bool bIsGroup = user.IsUserGroup;
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					throw new Exception("Could not acquire lock: user management is busy, please try later");
				}
				securityMgr.Remove(ccUser);
			}
			if (bIsGroup)
			{
				factory = userGroupFactory;
				factoryMember = userFactory;
			}
			else
			{
				factory = userFactory;
				factoryMember = userGroupFactory;
			}
			if (factory == null)
			{
				throw new Exception(string.Format("User factory not yet loaded for type <<{0}>>", bIsGroup ? "USER-GROUP" : "USER"));
			}
			bool bIsLocal = !user.IsDomainObject;
			factory.Remove(ccUser, bIsLocal);
			RegisterApplyUsers(() =>
			{
				securityMgr.Add(ccUser);
				factory.Add(serverConfigVm, ccUser, bIsLocal, factoryMember);
			});
			WaitForApplyFinished();
			serverConfigVm.UpdateConfigTree();
			if (LoggedInUser == null)
			{
				throw new Exception("No user logged in");
			}
			if (userFactory != null)
			{
				UserViewModel loggedInVm = userFactory.GetTreeNodeUser(LoggedInUser);
				if (loggedInVm != null)
				{
					serverConfigVm.SetActiveSelectedNode(loggedInVm, true);
					ShowUserFiche(loggedInVm, true);
				}
			}
		}

		private void AddUser(CCUser newUser, bool bIsUserGroup, bool bIsLocal)
		{
			if (newUser != null)
			{
				AddUser(new List<CCUser>() { newUser }, bIsUserGroup, bIsLocal);
			}
		}

		/// <summary>
		/// The user factory and the group factory swap roles for groups. Users for which
		/// securityMgr.Add returns false are skipped, and addedVm ends as the node of the last
		/// accepted user. Example: three users of which one is refused give two nodes and one
		/// apply. The tree then selects that node and shows its fiche.
		/// </summary>
		private void AddUser(List<CCUser> newUsers, bool bIsUserGroup, bool bIsLocal)
		{
			if (newUsers != null)
			{
				BaseUserFactory factory;
				BaseUserFactory factoryMember;
				if (bIsUserGroup)
				{
					factory = userGroupFactory;
					factoryMember = userFactory;
				}
				else
				{
					factory = userFactory;
					factoryMember = userGroupFactory;
				}
				if (factory == null)
				{
					throw new Exception(string.Format("User factory not yet loaded for type <<{0}>>", bIsUserGroup ? "USER-GROUP" : "USER"));
				}
				UserViewModel addedVm = null;
				List<CCUser> addedUsers = new List<CCUser>();
				using (Locker locker = Locker.AcquireLock(applyLock))
				{
					if (!locker.LockAcquired)
					{
						throw new Exception("Could not acquire lock: usermanagement is busy, please try later");
					}
					foreach (CCUser newUser in newUsers)
					{
						if (newUser != null && securityMgr.Add(newUser))
						{
							addedUsers.Add(newUser);
							addedVm = factory.Add(serverConfigVm, newUser, bIsLocal, factoryMember);
						}
					}
				}
				RegisterApplyUsers(() =>
				{
					// Rolls back only the users that securityMgr.Add actually added.
					securityMgr.Remove(addedUsers, false);
					factory.Remove(addedUsers, bIsLocal);
				});
				WaitForApplyFinished();
				serverConfigVm.UpdateConfigTree();
				if (addedVm != null)
				{
					serverConfigVm.SetActiveSelectedNode(addedVm, true);
					if (bIsUserGroup)
					{
						ShowUsergroupFiche(addedVm);
						return;
					}
					ShowUserFiche(addedVm, true);
				}
			}
		}

		public void RemoveMembership()
		{
			RemoveMembership(SelectedUser);
		}

		/// <summary>
		/// Collects the checked members, removes them under the lock and keeps the returned tree
		/// nodes. The rollback passes both lists to RestoreRemovedLink. It returns without waiting
		/// for the apply.
		/// </summary>
		public void RemoveMembership(UserViewModel user)
		{
			if (user == null)
			{
				return;
			}
			if (iLoadingState != 2)
			{
				throw new Exception("User management not yet loaded.");
			}
			List<SelectableCCUser> selectedObjects = user.MemberUserList.Where(selUser => selUser.IsSelected).ToList();
			List<UserViewModel> selectedObjectsTreeData = new List<UserViewModel>();
			using (Locker locker = Locker.AcquireLock(applyLock))
			{
				if (!locker.LockAcquired)
				{
					throw new Exception("Could not acquire lock: user management is busy, please try later");
				}
				foreach (SelectableCCUser selected in selectedObjects)
				{
					UserViewModel removedVm = user.RemoveMember(selected);
					if (removedVm != null)
					{
						selectedObjectsTreeData.Add(removedVm);
					}
				}
			}
			RegisterApplyUsers(() => user.RestoreRemovedLink(selectedObjects, selectedObjectsTreeData));
			user.RaiseGroupMembershipChanged();
		}

		/// <summary>
		/// Does nothing before the data is loaded.
		/// </summary>
		public void MoveGroups(CCUser from, CCUser to)
		{
			if (securityMgr != null)
			{
				securityMgr.CloneGroups(from, to, true);
			}
		}

		/// <summary>
		/// Succeeds at once when management is off, and needs the 0x01000000 right and a loaded
		/// state. It serializes under the lock, asks for a file name and writes the bytes encrypted
		/// with Crypt.RijndaelEncrypt. A cancelled dialog counts as success, and any error closes
		/// the writer and returns UserManagement_ExportFailed.
		/// </summary>
		public bool ExportUserManagement(out string error, out Exception details, out bool isError)
		{
			if (!UserMgmtIsEnabled)
			{
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			if (_loggedInUser == null || !_loggedInUser.IsAllowed(0x01000000u))
			{
				error = Resources.UserManagement_ExportNoPermissions;
				isError = true;
				details = null;
				return false;
			}
			BinaryWriter writer = null;
			try
			{
				if (iLoadingState != 2)
				{
					throw new Exception("User management not yet loaded.");
				}
				string usersXml = string.Empty;
				using (Locker locker = Locker.AcquireLock(applyLock))
				{
					if (!locker.LockAcquired)
					{
						throw new Exception("Could not acquire lock: user management is busy, please try later");
					}
					usersXml = securityMgr.SaveToXml(false);
				}
				if (string.IsNullOrWhiteSpace(usersXml))
				{
					throw new Exception("Could not serialize user management");
				}
				string fileName = string.Empty;
				using (SaveFileDialog dialog = new SaveFileDialog())
				{
					dialog.DefaultExt = "ccu";
					dialog.AddExtension = true;
					dialog.Filter = Resources.FileFilter_Load_UserManagementFiles;
					if (dialog.ShowDialog(Program.Base) != DialogResult.OK)
					{
						error = string.Empty;
						isError = false;
						details = null;
						return true;
					}
					fileName = dialog.FileName;
				}
				byte[] encrypted = Crypt.RijndaelEncrypt(usersXml);
				if (encrypted == null)
				{
					throw new Exception("User management encryption failed");
				}
				// FileMode.Create overwrites an existing file.
				writer = new BinaryWriter(File.Open(fileName, FileMode.Create, FileAccess.Write));
				writer.Write(encrypted);
				writer.Close();
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			catch (Exception ex)
			{
				if (writer != null)
				{
					writer.Close();
				}
				Logging.HandleSilent(ex, "UserManagementViewModel ExportUserManagement", new object[0]);
				error = Resources.UserManagement_ExportFailed;
				isError = true;
				details = ex;
				return false;
			}
		}

		/// <summary>
		/// Succeeds at once when management is off, and needs the 0x01000000 right, a loaded state
		/// and confirmation. It decrypts and parses the file and drops entries for cameras not in
		/// currCamIDs. The current non-admin entries are replaced with the imported ones under the
		/// lock, and the tree is rebuilt. The import is applied with a rollback that restores the
		/// previous lists.
		/// </summary>
		public bool ImportUserManagement(out string error, out Exception details, out bool isError)
		{
			if (!UserMgmtIsEnabled)
			{
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			if (_loggedInUser == null || !_loggedInUser.IsAllowed(0x01000000u))
			{
				error = Resources.UserManagement_ImportNoPermissions;
				isError = true;
				details = null;
				return false;
			}
			BinaryReader reader = null;
			try
			{
				if (iLoadingState != 2)
				{
					throw new Exception("User management not yet loaded.");
				}
				if (DialogForm.ShowYesNo(Program.Base, Resources.UserManagement_ImportWarning, true, false) != ExtendedDialogResult.Yes)
				{
					error = string.Empty;
					isError = false;
					details = null;
					return true;
				}
				string fileName = string.Empty;
				using (OpenFileDialog dialog = new OpenFileDialog())
				{
					dialog.DefaultExt = "ccu";
					dialog.AddExtension = true;
					dialog.Filter = Resources.FileFilter_Load_UserManagementFiles;
					dialog.Multiselect = false;
					if (dialog.ShowDialog(Program.Base) != DialogResult.OK)
					{
						error = string.Empty;
						isError = false;
						details = null;
						return true;
					}
					fileName = dialog.FileName;
				}
				FileInfo fileInfo = new FileInfo(fileName);
				// ReadBytes takes an int count, so a file of 2,147,483,647 bytes or more is
				// rejected before reading.
				if (fileInfo.Length >= int.MaxValue)
				{
					throw new Exception("File size too large");
				}
				reader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read));
				byte[] encrypted = reader.ReadBytes((int)fileInfo.Length);
				reader.Close();
				reader.Dispose();
				reader = null;
				string usersXml = Crypt.RijndaelDecryptToString(encrypted);
				if (string.IsNullOrWhiteSpace(usersXml))
				{
					throw new Exception("User management decryption failed");
				}
				CCSecurityManager lManager = CCSecurityManager.LoadFromXml(usersXml);
				if (lManager == null)
				{
					throw new Exception("Failed deserializing user management");
				}
				lManager.Clean(currCamIDs);
				List<CCUser> localUsersExceptAdmin = null;
				List<CCUser> domainUsers = null;
				List<CCUser> localUserGroups = null;
				List<CCUser> domainUserGroups = null;
				if (userGroupFactory == null)
				{
					throw new Exception("User factory not yet loaded for type <<USER-GROUP>>");
				}
				if (userFactory == null)
				{
					throw new Exception("User factory not yet loaded for type <<USER>>");
				}
				using (Locker locker = Locker.AcquireLock(applyLock))
				{
					if (!locker.LockAcquired)
					{
						throw new Exception("Could not acquire lock: user management is busy, please try later");
					}
					localUsersExceptAdmin = securityMgr.LocalUsers.Where(user => !user.IsAdmin).ToList();
					domainUsers = securityMgr.DomainUsers != null ? securityMgr.DomainUsers.ToList() : new List<CCUser>();
					localUserGroups = securityMgr.LocalGroups != null ? securityMgr.LocalGroups.ToList() : new List<CCUser>();
					domainUserGroups = securityMgr.DomainGroups != null ? securityMgr.DomainGroups.ToList() : new List<CCUser>();
					// Groups are added before users, the same order the tree nodes are added in
					// below.
					securityMgr.Clear();
					securityMgr.Add(lManager.LocalGroups);
					securityMgr.Add(lManager.DomainGroups);
					securityMgr.Add(lManager.LocalUsers);
					securityMgr.Add(lManager.DomainUsers);
				}
				userFactory.Remove(localUsersExceptAdmin, true);
				userFactory.Remove(domainUsers, false);
				userGroupFactory.Remove(localUserGroups, true);
				userGroupFactory.Remove(domainUserGroups, false);
				if (lManager.LocalGroups != null)
				{
					foreach (CCUser group in lManager.LocalGroups)
					{
						userGroupFactory.Add(serverConfigVm, group, true, userFactory);
					}
				}
				if (lManager.DomainGroups != null)
				{
					foreach (CCUser group in lManager.DomainGroups)
					{
						userGroupFactory.Add(serverConfigVm, group, false, userFactory);
					}
				}
				if (lManager.LocalUsers != null)
				{
					foreach (CCUser user in lManager.LocalUsers)
					{
						userFactory.Add(serverConfigVm, user, true, userGroupFactory);
					}
				}
				if (lManager.DomainUsers != null)
				{
					foreach (CCUser user in lManager.DomainUsers)
					{
						userFactory.Add(serverConfigVm, user, false, userGroupFactory);
					}
				}
				bool bIsSuccess = true;
				bIsSuccess &= RegisterApplyUsers(() =>
				{
					userFactory.Remove(lManager.LocalUsers, true);
					userFactory.Remove(lManager.DomainUsers, false);
					userGroupFactory.Remove(lManager.LocalGroups, true);
					userGroupFactory.Remove(lManager.DomainGroups, false);
					securityMgr.Clear();
					securityMgr.Add(localUserGroups);
					foreach (CCUser group in localUserGroups)
					{
						userGroupFactory.Add(serverConfigVm, group, true, userFactory);
					}
					securityMgr.Add(domainUserGroups);
					foreach (CCUser group in domainUserGroups)
					{
						userGroupFactory.Add(serverConfigVm, group, false, userFactory);
					}
					securityMgr.Add(localUsersExceptAdmin);
					foreach (CCUser user in localUsersExceptAdmin)
					{
						userFactory.Add(serverConfigVm, user, true, userGroupFactory);
					}
					securityMgr.Add(domainUsers);
					foreach (CCUser user in domainUsers)
					{
						userFactory.Add(serverConfigVm, user, false, userGroupFactory);
					}
					// Set only when ApplyFinished runs this rollback, which makes the check after
					// the wait throw with the server's message.
					bIsSuccess = false;
				});
				WaitForApplyFinished();
				if (!bIsSuccess)
				{
					throw new Exception(ErrorMessage != null ? ErrorMessage.Content : "Importing user management failed");
				}
				serverConfigVm.UpdateConfigTree();
				if (LoggedInUser == null)
				{
					throw new Exception("No user logged in");
				}
				if (userFactory != null)
				{
					UserViewModel loggedInVm = userFactory.GetTreeNodeUser(LoggedInUser);
					if (loggedInVm != null)
					{
						serverConfigVm.SetActiveSelectedNode(loggedInVm, true);
						ShowUserFiche(loggedInVm, true);
					}
				}
				error = string.Empty;
				isError = false;
				details = null;
				return true;
			}
			catch (Exception ex)
			{
				if (reader != null)
				{
					reader.Close();
				}
				Logging.HandleSilent(ex, "UserManagementViewModel ImportUserManagement", new object[0]);
				error = Resources.UserManagement_ImportFailed;
				isError = true;
				details = ex;
				return false;
			}
		}

		/// <summary>
		/// Task state for one apply: the rollbacks to run on failure, the kind that Apply switches
		/// on, and the server result that Apply fills in.
		/// </summary>
		private abstract class BaseApplyMetaData
		{
			public List<Action> RollbackList { get; private set; }

			public CUserOperationResult ApplyResult { get; set; }

			public ApplyKind ApplyType { get; private set; }

			public BaseApplyMetaData(List<Action> rollbackActions, ApplyKind type)
			{
				RollbackList = rollbackActions;
				ApplyType = type;
			}
		}

		/// <summary>
		/// Carries the securityMgr XML snapshot taken in StartApply.
		/// </summary>
		private class ApplyUsersMetaData : BaseApplyMetaData
		{
			public string ApplyXml { get; private set; }

			public ApplyUsersMetaData(string xml, List<Action> rollbackActions)
				: base(rollbackActions, ApplyKind.ApplyUsers)
			{
				ApplyXml = xml;
			}
		}

		/// <summary>
		/// Carries the name and password copied when the change was registered.
		/// </summary>
		private class ApplyPwdMetaData : BaseApplyMetaData
		{
			public string UserName { get; private set; }

			public string Pwd { get; private set; }

			public ApplyPwdMetaData(string userName, string pwd, List<Action> rollbackActions)
				: base(rollbackActions, ApplyKind.ApplyPassword)
			{
				UserName = userName;
				Pwd = pwd;
			}
		}

		/// <summary>
		/// Queued password change waiting in applyPwdList until StartApply turns it into an
		/// ApplyPwdMetaData.
		/// </summary>
		private class PendingPwdChanges
		{
			public Action RollbackAction { get; private set; }

			public string UserName { get; private set; }

			public string Pwd { get; private set; }

			public PendingPwdChanges(Action rollback, string user, string pwd)
			{
				RollbackAction = rollback;
				UserName = user;
				Pwd = pwd;
			}
		}

		private enum ApplyKind
		{
			ApplyUsers = 0,
			ApplyPassword = 1,
		}
	}
}
