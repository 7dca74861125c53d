using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.UserManagement
{
    /// <summary>
    ///   Manages a collection of CCUsers to be put in the configtree
    /// </summary>
    /// Note that PropertyChanged is not implemented in User Management. This is because it is not used there.
    [System.Reflection.Obfuscation]
    public abstract class BaseUserFactory : IConfigTreeNode, IDisposable, DevExpress.XtraTreeList.TreeList.IVirtualTreeListData
    {
        #region Constructor

        /// <summary>
        ///   The base user factory
        /// </summary>
        /// <param name="updateConfigTreeAction">The update config tree action.</param>
        /// <exception cref="System.Exception">Unreferenced UserManagementViewModel passed</exception>
        public BaseUserFactory(Action updateConfigTreeAction, UserManagementViewModel vm)
        {
            // Both node types rely on the view model being present, so a null view model fails at
            // construction time rather than at first use.
            if (vm == null)
                throw new Exception("Unreferenced UserManagementViewModel passed");
            this.userManagementVm = vm;
            UpdateConfigTree = updateConfigTreeAction;
        }

        #endregion

        #region Public Methods

        public abstract int GetImageIndex();
        public abstract void OnClicked();

        public ServerConfigTreeNode GetNode(bool isDomainNode)
        {
            return isDomainNode ? domainNode : localNode;
        }

        /// <summary>
        /// Called when [user selected].
        /// </summary>
        /// <param name="user">The user.</param>
        public virtual void OnUserSelected(UserViewModel user)
        {
            if (user != null)
            {
                UserViewModel foundUser = null;
                int nIndex;
                // The index is kept outside the loop so the matching entry can be removed after
                // the refresh. A user is matched by reference, and only its first occurrence
                // counts.
                for (nIndex = 0; nIndex < userRefreshList.Count; nIndex++)
                {
                    if (userRefreshList[nIndex] == user)
                    {
                        foundUser = userRefreshList[nIndex];
                        break;
                    }
                }

                if (foundUser != null)
                {
                    // The refresh runs before the entry is removed, and only once per
                    // registration. Selecting the same user again does nothing more until
                    // RegisterUserObjectToRefresh adds it back.
                    userManagementVm.ServerConfigVm.RefreshUserManagement();
                    userRefreshList.RemoveAt(nIndex);
                }
            }
        }

        #endregion

        #region IConfigTreeNode Members

        public abstract string Tooltip { get; }

        #endregion

        #region Private Variables

        /// <summary>
        /// user refresh list
        /// </summary>
        private List<UserViewModel> userRefreshList = new List<UserViewModel>();

        /// <summary>
        /// Remember local and domain nodes search results
        /// </summary>
        private Dictionary<Guid, UserViewModel> localCollection;
        protected Dictionary<Guid, UserViewModel> domainCollection;

        /// <summary>
        /// Individual usergroup tree nodes
        /// </summary>
        private ServerConfigTreeNode localNode;
        protected ServerConfigTreeNode domainNode;

        /// <summary>
        /// Update the config tree when children are added
        /// </summary>
        private Action UpdateConfigTree;

        /// <summary>
        /// The child user groups
        /// </summary>
        private List<IConfigTreeNode> _children;

        /// <summary>
        /// The user management vm
        /// </summary>
        private UserManagementViewModel userManagementVm;

        private Guid nodeId = Guid.Empty;

        #endregion

        #region Virtual Properties

        protected abstract string NodeText { get; }

        protected abstract string LocalTooltipFormat { get; }

        protected abstract string DomainTooltipFormat { get; }

        public abstract bool IsUserGroup { get; }

        protected abstract ConfigTreeNodeTypes LocalTreeNodeType { get; }

        protected abstract ConfigTreeNodeTypes DomainTreeNodeType { get; }

        /// <summary>
        ///   The user management vm
        /// </summary>
        protected UserManagementViewModel DataContext
        {
            get { return userManagementVm; }
        }

        #endregion

        #region IConfigTreeNode Members

        /// <summary>
        ///   Gets the node id.
        /// </summary>
        public Guid NodeId
        {
            get 
            {
                // The id is created lazily on first read and then stays the same for the life of
                // the instance.
                if (nodeId == Guid.Empty)
                    nodeId = Guid.NewGuid();
                return nodeId; 
            }
        }

        /// <summary>
        /// Gets the node font.
        /// </summary>
        /// <returns></returns>
        public virtual Font GetNodeFont()
        {
            return ServerConfigTreeNode.DefaultFont;
        }

        /// <summary>
        /// Gets the fore ground.
        /// </summary>
        /// <returns></returns>
        public virtual Color GetForeGround()
        {
            return Color.Black;
        }

        /// <summary>
        ///   Gets a value indicating whether this instance is loading.
        /// </summary>
        public bool IsLoading
        {
            get { return false; }
        }

        /// <summary>
        ///   Gets a value indicating whether [show node].
        /// </summary>
        public bool ShowNode
        {
            get { return true; }
        }

        #endregion

        #region IVirtualTreeListData Members

        /// <summary>
        /// Virtuals the tree get cell value.
        /// </summary>
        /// <param name="info">The info.</param>
        public void VirtualTreeGetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo info)
        {
            info.CellData = NodeText;
        }

        /// <summary>
        /// Virtuals the tree get child nodes.
        /// </summary>
        /// <param name="info">The info.</param>
        public void VirtualTreeGetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo info)
        {
            info.Children = _children;
        }

        /// <summary>
        /// Virtuals the tree set cell value.
        /// </summary>
        /// <param name="info">The info.</param>
        public void VirtualTreeSetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo info)
        {
            // Cancelling makes the node text read-only in the tree list.
            info.Cancel = true;
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // The callback is cleared first so that disposing the children and nodes cannot
            // trigger a tree update on a disposed factory.
            UpdateConfigTree = null;
            if (_children != null)
                _children.ForEach(ch => ch.Dispose());
            Reset();
        }

        #endregion

        /// <summary>
        ///   Loads the specified server config vm.
        /// </summary>
        /// <param name="serverConfigVm">The server config vm.</param>
        /// <param name="users">The users.</param>
        /// <param name="bNotifyTree">if set to <c>true</c> [b notify tree].</param>
        public void Load(ServerConfigViewmodel serverConfigVm, List<CCUser> localList, List<CCUser> domainList, bool bNotifyTree, BaseUserFactory factoryMember, CCUser loginUser = null)
        {
            // Reset disposes both branch nodes and drops both collections, so Load always rebuilds
            // from scratch. Any UserViewModel held from a previous load no longer belongs to this
            // factory.
            Reset();
            // cfgNodes starts empty, so both AddUser calls create their branch node. The result is
            // one local and one domain node, in that order, even when a list is null.
            List<IConfigTreeNode> cfgNodes = new List<IConfigTreeNode>(2);
            AddUser(ref localCollection, ref cfgNodes, ref localNode, localList, serverConfigVm, LocalTreeNodeType, ccUsr => 
            {
                return new UserViewModel(ccUsr, LocalTooltipFormat, userManagementVm, this, factoryMember, false);
            }, loginUser);
            AddUser(ref domainCollection, ref cfgNodes, ref domainNode, domainList, serverConfigVm, DomainTreeNodeType, ccUsr => 
            {
                return new UserViewModel(ccUsr, DomainTooltipFormat, userManagementVm, this, factoryMember, true);
            }, loginUser);

            // bReplaceAll is true, so the previous children are cleared and replaced by the two
            // fresh branch nodes.
            AddChildren(cfgNodes, true, bNotifyTree);
        }


        private void Reset()
        {
            if (localNode != null)
            {
                localNode.Dispose();
                localNode = null;
            }
            if (domainNode != null)
            {
                domainNode.Dispose();
                domainNode = null;
            }
            localCollection = null;
            domainCollection = null;
        }

        /// <summary>
        /// Adds a user to a list and a list to the child nodes.
        /// If a new tree node is required, it is created and passed by reference.
        /// </summary>
        /// <param name="dict">dictionary to put users</param>
        /// <param name="nodeList">list to put node</param>
        /// <param name="treeNode">node, if any</param>
        /// <param name="users">users to add to the list</param>
        /// <param name="serverConfigVm">server Configuration VM</param>
        /// <param name="type">node type to use in case new node is required.</param>
        /// <param name="fnCreateObject">function to create a new UserViewmodel based on the CCUser</param>
        /// <returns>the newly added users, if any. Null by default.</returns>
        private List<UserViewModel> AddUser(ref Dictionary<Guid, UserViewModel> dict, ref List<IConfigTreeNode> nodeList, ref ServerConfigTreeNode treeNode, 
            List<CCUser> users, ServerConfigViewmodel serverConfigVm, ConfigTreeNodeTypes type,
            Func<CCUser, UserViewModel> fnCreateObject, CCUser loginUser = null)
        {
            // bCreate is decided once, before any user is added: true when this branch node is not
            // yet in nodeList (also when treeNode is null), so the node is built after the loop
            // and given the whole dictionary at once. When false, each new user is attached to the
            // existing node one by one.
            bool bCreate = !nodeList.Contains(treeNode);
            List<UserViewModel> newUsers = null;
            // With a null users list, dict stays as it was (possibly null) and newUsers is
            // returned as null, not as an empty list. A node is still created when bCreate is
            // true, but it has no children.
            if (users != null)
            {
                newUsers = new List<UserViewModel>();

                if (dict == null)
                    dict = new Dictionary<Guid, UserViewModel>();
                bool bLoginAdded = false;

                foreach (CCUser ccUsr in users)
                {

                    // Duplicate ids are skipped silently, so the first CCUser with a given id
                    // wins, both within one list and against users already in the dictionary.
                    if (!dict.ContainsKey(ccUsr.Id))
                    {
                        // Only the first entry that matches loginUser by DiffersSlim is swapped
                        // for loginUser itself. Its groups are moved over first, and it is keyed
                        // by loginUser.Id, which can differ from ccUsr.Id. Later matching entries
                        // are treated as ordinary users.
                        if (loginUser != null && !bLoginAdded && !ccUsr.DiffersSlim(loginUser))
                        {
                            bLoginAdded = true;
                            userManagementVm.MoveGroups(ccUsr, loginUser);
                            // The login user is not added to newUsers and is not attached to an
                            // existing treeNode here. It only appears in a node created in this
                            // call through SetChildNodes.
                            dict.Add(loginUser.Id, fnCreateObject(loginUser));
                        }
                        else
                        {
                            UserViewModel user = fnCreateObject(ccUsr);

                            dict.Add(ccUsr.Id, user);
                            newUsers.Add(user);

                            if (!bCreate && treeNode != null)
                                treeNode.AddNode(user);
                        }
                    }
                }

            }

            if (bCreate)
            {
                treeNode = new ServerConfigTreeNode(serverConfigVm, type);
                if (dict != null)
                    treeNode.SetChildNodes(dict.Values);
                nodeList.Add(treeNode);
            }

            return newUsers;
        }

        /// <summary>
        /// Removes a user from a given dictionary, as well as its treenode.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="treeNode"></param>
        /// <param name="userId"></param>
        protected void RemoveUser(Dictionary<Guid, UserViewModel> dict, ServerConfigTreeNode treeNode, Guid userId)
        {
            UserViewModel oUser = null;
            // Unknown ids, a null dictionary (before Load) and null values are ignored, so removal
            // is idempotent.
            if (dict == null || !dict.TryGetValue(userId, out oUser) || oUser == null)
                return;
            // Without a tree node the entry is still removed from the dictionary, but the view
            // model is not disposed.
            if (treeNode != null)
            {
                treeNode.RemoveNode(oUser);
                oUser.Dispose();
            }

            dict.Remove(userId);
        }


        /// <summary>
        /// Adds child UserGroup node arrays to the UserManager node
        /// </summary>
        /// <param name="children">children nodes to add</param>
        /// <param name="bReplaceAll">if true, all children are replaced, false: they are appended</param>
        /// <param name="bNotifyTree">indicates whether to notify of changes in the tree</param>
        private void AddChildren(List<IConfigTreeNode> children, bool bReplaceAll, bool bNotifyTree)
        {
            // With bReplaceAll, the list is cleared but the same instance is kept. A later
            // AddRange then appends the new nodes, unless children is that same list.
            if (bReplaceAll && _children != null)
                _children.Clear();
            if (children != null)
            {
                // The first call adopts the caller's list instance instead of copying it. Later
                // changes to that list show up as tree children.
                if (_children == null)
                    _children = children;
                else
                    _children.AddRange(children);
            }
            if (bNotifyTree && UpdateConfigTree != null)
                UpdateConfigTree();
        }
        
        /// <summary>
        /// Adds a user
        /// </summary>
        /// <param name="serverConfigVm"></param>
        /// <param name="user"></param>
        /// <param name="isLocal"></param>
        public UserViewModel Add(ServerConfigViewmodel serverConfigVm, CCUser user, bool isLocal, BaseUserFactory memberFactory)
        {
            List<UserViewModel> newUsers = null;
            if (isLocal)
            {
                // Passing _children by ref lets AddUser append a newly created branch node
                // straight into the displayed children. It also relies on _children being
                // non-null, which only holds after Load has run.
                newUsers = AddUser(ref localCollection, ref _children, ref localNode, new List<CCUser>() {user}, serverConfigVm, LocalTreeNodeType, 
                    ccUsr => 
                    {
                        return new UserViewModel(ccUsr, LocalTooltipFormat, userManagementVm, this, memberFactory, false);
                    });
            }
            else
            {
                newUsers = AddUser(ref domainCollection, ref _children, ref domainNode, new List<CCUser>() {user}, serverConfigVm, DomainTreeNodeType,
                    ccUsr => 
                    {
                        return new UserViewModel(ccUsr, DomainTooltipFormat, userManagementVm, this, memberFactory, true);
                    });
            }
            // Returns null when the user already existed or matched no new entry. Only the single
            // user passed in can come back.
            return newUsers != null && newUsers.Count > 0 ? newUsers[0] : null;
        }

        /// <summary>
        /// Removes all users from all lists if they can be part of it.
        /// </summary>
        /// <param name="users"></param>
        /// <param name="isLocal"></param>
        public void Remove(List<CCUser> users, bool isLocal)
        {
            if (users == null) return;
            foreach (CCUser ccUsr in users)
                if (ccUsr != null)
                    Remove(ccUsr, isLocal);
        }

        /// <summary>
        /// Removes a user from the lists and tree nodes, if applicable
        /// </summary>
        /// <param name="user"></param>
        /// <param name="isLocal"></param>
        public void Remove(CCUser user, bool isLocal)
        {
            if (user == null)
                return;

            if (isLocal)
                RemoveUser(localCollection, localNode, user.Id);
            else 
                RemoveUser(domainCollection, domainNode, user.Id);
        }

        /// <summary>
        /// Return the userviewmodel containing the provided user.
        /// </summary>
        /// <param name="user">the user</param>
        /// <returns></returns>
        public UserViewModel GetTreeNodeUser(CCUser user)
        {
            if (user == null)
                return null;

            UserViewModel retVal = null;
            // The local branch is searched first. If an id exists in both collections, the local
            // view model is returned.
            if (localCollection != null && localCollection.TryGetValue(user.Id, out retVal))
            {
                return retVal;
            }
            else if (domainCollection != null && domainCollection.TryGetValue(user.Id, out retVal))
            {
                return retVal;
            }
            return null;
        }

        /// <summary>
        /// Returns the CCUser (child tree node user) matching a provided user.
        /// </summary>
        /// <param name="refUser"></param>
        /// <returns></returns>
        public CCUser GetCCUser(CCUser refUser)
        {
            if (refUser == null)
                return null;
            CCUser ccUser = null;

            // This matches through CompareTo against refUser instead of by id, so it can find a
            // user whose id differs. The first match in dictionary order is returned.
            Func<Dictionary<Guid, UserViewModel>, CCUser> matchUser = dict => {
                    return dict.Values
                        .Where(u => u.CompareTo(refUser) == 0)
                        .Select(u => u.UserObject)
                        .FirstOrDefault();
            };

            if (localCollection != null)
            {
                if ((ccUser = matchUser(localCollection)) != null)
                    return ccUser;
            }
            if (domainCollection != null)
            {
                if ((ccUser = matchUser(domainCollection)) != null)
                    return ccUser;
            }
            return null;
        }

        public void RegisterUserObjectToRefresh(UserViewModel oUser)
        {
            // Contains prevents double registration, so each user is refreshed at most once per
            // selection cycle.
            if (oUser != null && !userRefreshList.Contains(oUser))
                userRefreshList.Add(oUser);
        }
    }

    [System.Reflection.Obfuscation]
    public class SelectableCCUser : ICheckedListboxItem, IComparable<CCUser>
    {
        #region Constructor
        /// <summary>
        /// A CCUser that is selectable
        /// </summary>
        /// <param name="user"></param>
        public SelectableCCUser(CCUser user) {
            User = user;
            IsSelected = false;
        }
		#endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public CCUser User { get; private set; }

        /// <summary>
        /// Gets or sets whether this user is selected.
        /// </summary>
        /// <value>
        /// The selected status.
        /// </value>
        public bool IsSelected { get; set; }
        #endregion


        #region Formal naming
        public const string NamePropName = "Name";
        public const string IsSelectedPropName = "IsSelected";

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get
        {
            // With no user, the name is an empty string.
            return User == null ? String.Empty : User.ToString();
        }}
        #endregion

        #region IEquatable<ICheckedListboxItem>

        public bool Equals(ICheckedListboxItem other)
        {
            // Always false, so no two items are ever considered equal through this interface.
            return false;
        }
        #endregion

        #region ICheckedListboxItem

        public int[] GetCheckedIndices()
        {
            return null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be part of a CheckedListbox item selection. <c>true</c> if this instance is allowed to edit; otherwise, <c>false</c>.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is allowed to edit; otherwise, <c>false</c>.
        /// </value>
        public bool AllowEdit { get { return User != null && User.SecurityScope != Scope.GlobalDefault;  } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can be escalated.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is escalated; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked { get; set; }
        #endregion


        #region IComparable<CCUser>

        public int CompareTo(CCUser other)
        {
            // Two nulls compare as equal. A single null gives -1 in either position, so this is
            // not a symmetric ordering, only an equality test through DiffersSlim.
            if (other == null && User == null)
                return 0;
            else if (other == null || User == null)
                return -1;

            if (!User.DiffersSlim(other)) return 0;
            return 1;
        }
        #endregion
    }

    /// <summary>
    /// Represents the Users container node in the config tree.
    /// </summary>
    internal class UserFactory : BaseUserFactory
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="updateConfigTreeAction"></param>
        /// <param name="vm"></param>
        public UserFactory(Action updateConfigTreeAction, UserManagementViewModel vm)
            :base(updateConfigTreeAction, vm)
        {
        }
        #endregion

        #region Public Methods

        public override int GetImageIndex()
        {
            return 0;
        }

        public override void OnClicked()
        {
        }

        #endregion


        #region IConfigTreeNode Members

        public override string Tooltip
        {
            get { return String.Empty; }
        }

        #endregion

        #region Virtual Properties

        protected override string NodeText
        {
            get { return Resources.UserManagement_NodeText_Users; }
        }

        protected override string DomainTooltipFormat
        {
            get { return Resources.UserManagement_NodeText_DomainUsersTooltip; }
        }

        protected override string LocalTooltipFormat
        {
            get { return Resources.UserManagement_NodeText_LocalUsersTooltip; }
        }

        public override void OnUserSelected(UserViewModel user)
        {
            // The fiche is shown before the base refresh, so the refresh request follows the
            // display of the selected user. The same order applies to groups.
            DataContext.ShowUserFiche(user, false);
            base.OnUserSelected(user);
        }

        public override bool IsUserGroup
        {
            get { return false; }
        }

        protected override ConfigTreeNodeTypes LocalTreeNodeType
        {
            get { return ConfigTreeNodeTypes.UserMgmtLocalUsers; }
        }

        protected override ConfigTreeNodeTypes DomainTreeNodeType
        {
            get { return ConfigTreeNodeTypes.UserMgmtDomainUsers; }
        }
        #endregion

        public void ClearUnmappedUsers()
        {
            if (domainCollection != null)
            {
                // Ids are collected first because RemoveUser changes domainCollection, and that
                // cannot happen while it is being enumerated.
                List<Guid> ids = new List<Guid>();
                foreach (var kvp in domainCollection)
                {
                    // Only domain users that are not mapped are dropped. Group entries and null
                    // values stay.
                    if(kvp.Value != null && !kvp.Value.IsUserGroup && !kvp.Value.IsMapped)
                        ids.Add(kvp.Key);
                }
                foreach (var id in ids)
                    RemoveUser(domainCollection, domainNode, id);
            }
        }

        public void LinkMappedUsers(CCUser domainUser, List<CCUser> domainGroups, UserGroupFactory groupFactory)
        {
            UserViewModel user = GetTreeNodeUser(domainUser);
            // Groups not found in groupFactory are skipped, so only groups already loaded in the
            // tree are linked.
            if (user != null && domainGroups != null && groupFactory != null)
            {
                foreach (var ccGroup in domainGroups)
                {
                    UserViewModel groupViewmodel = groupFactory.GetTreeNodeUser(ccGroup);
                    if (groupViewmodel != null)
                        user.AddToGroup(groupViewmodel);
                }
            }
        }
    }

    /// <summary>
    /// Represents the User groups container node in the tree
    /// </summary>
    internal class UserGroupFactory : BaseUserFactory
    {
        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="updateConfigTreeAction"></param>
        /// <param name="vm"></param>
        public UserGroupFactory(Action updateConfigTreeAction, UserManagementViewModel vm)
            :base(updateConfigTreeAction, vm)
        {
        }
        #endregion

        #region Methods

        public override int GetImageIndex()
        {
            return 1;
        }

        public override void OnClicked()
        {
        }
        #endregion

        #region IConfigTreeNode Members

        public override string Tooltip
        {
            get { return string.Empty; }
        }

        #endregion

        #region Virtual Properties

        protected override string NodeText
        {
            get { return Resources.UserManagement_NodeText_Usergroups; }
        }

        protected override string DomainTooltipFormat
        {
            get { return Resources.UserManagement_NodeText_DomainUserGroupsTooltip; }
        }

        protected override string LocalTooltipFormat
        {
            get { return Resources.UserManagement_NodeText_LocalUserGroupsTooltip; }
        }

        public override void OnUserSelected(UserViewModel user)
        {
            DataContext.ShowUsergroupFiche(user);
            base.OnUserSelected(user);
        }

        public override bool IsUserGroup
        {
            get { return true; }
        }

        protected override ConfigTreeNodeTypes LocalTreeNodeType
        {
            get { return ConfigTreeNodeTypes.UserMgmtLocalUserGroups; }
        }

        protected override ConfigTreeNodeTypes DomainTreeNodeType
        {
            get { return ConfigTreeNodeTypes.UserMgmtDomainUserGroups; }
        }
        #endregion
    }

    public abstract class UserManagementErrorNode : IConfigTreeNode, IDisposable, DevExpress.XtraTreeList.TreeList.IVirtualTreeListData
    {
        #region Constructor

        /// <summary>
        ///   Implements a tree node for a disabled function in UserManagement
        /// </summary>
        /// <exception cref="System.Exception">Unreferenced UserManagementViewModel passed</exception>
        protected UserManagementErrorNode(UserManagementViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced UserManagementViewModel passed");
            DataContext = vm;
        }
        #endregion

        #region Public Methods

        public abstract void OnClicked();

        #endregion

        #region IConfigTreeNode Members

        public abstract string Tooltip { get; }

        public abstract string NodeText { get; } 

        #endregion

        #region Properties
        /// <summary>
        ///   The user management vm
        /// </summary>
        protected UserManagementViewModel DataContext { get; private set; }

        #endregion

        #region IConfigTreeNode Members

        /// <summary>
        ///   Gets the node id.
        /// </summary>
        public Guid NodeId
        {
            get 
            {
                if (nodeId == Guid.Empty)
                    nodeId = Guid.NewGuid();
                return nodeId; 
            }
        }

        private Guid nodeId = Guid.Empty;

        /// <summary>
        /// Gets the node font.
        /// </summary>
        /// <returns></returns>
        public Font GetNodeFont()
        {
            return ServerConfigTreeNode.DefaultFontSubChild;
        }

        /// <summary>
        /// Gets the fore ground.
        /// </summary>
        /// <returns></returns>
        public Color GetForeGround()
        {
            return ServerConfigTreeNode.DisabledColor;
        }

        /// <summary>
        /// Gets the image index.
        /// </summary>
        /// <returns></returns>
        public int GetImageIndex()
        {
            // -1 means no image index from this node.
            return -1;
        }

        /// <summary>
        ///   Gets a value indicating whether this instance is loading.
        /// </summary>
        public bool IsLoading
        {
            get { return false; }
        }

        /// <summary>
        ///   Gets a value indicating whether [show node].
        /// </summary>
        public bool ShowNode
        {
            get { return true; }
        }

        #endregion

        #region IVirtualTreeListData Members

        /// <summary>
        /// Virtuals the tree get cell value.
        /// </summary>
        /// <param name="info">The info.</param>
        public void VirtualTreeGetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo info)
        {
            info.CellData = NodeText;
        }

        /// <summary>
        /// Virtuals the tree get child nodes.
        /// </summary>
        /// <param name="info">The info.</param>
        public void VirtualTreeGetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo info)
        {
            // Error nodes never have children.
            info.Children = null;
        }

        /// <summary>
        /// Virtuals the tree set cell value.
        /// </summary>
        /// <param name="info">The info.</param>
        public void VirtualTreeSetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            // Clearing the view model means OnClicked cannot be used after Dispose.
            DataContext = null;
        }

        #endregion
    }

    /// <summary>
    ///   Implements a node for indicating the disabled state of usermanagement, with an option to enable it.
    /// </summary>
    public class UserManagementNotEnabledNode : UserManagementErrorNode
    {
        #region Constructor
        /// <summary>
        /// Creates a node for default User Management should not be Enabled message settings
        /// </summary>
        /// <exception cref="System.Exception">Unreferenced UserManagementViewModel passed</exception>
        public UserManagementNotEnabledNode(UserManagementViewModel vm)
            : base(vm)
        {
        }
        #endregion

        #region Public Methods

        public override void OnClicked()
        {
            // The enable step runs only after the operator answers Yes. Any exception is shown in
            // an error form and does not propagate.
            if (DialogForm.ShowYesNo(Program.Base, Properties.Resources.UserManagement_Disabled_SetAdminPwd, false, false) == ExtendedDialogResult.Yes)
            {
                try
                {
                    DataContext.EnterAdminPwd();
                }
                catch (Exception x)
                {
                    x.HandleWithErrorForm(Properties.Resources.UserManagement_EnableFailed,
                        "UserManagementNotEnabledNode OnClicked");
                }
            }
        }

        #endregion

        #region IConfigTreeNode Members

        public override string Tooltip
        {
            get { return Properties.Resources.UserManagement_DisabledTooltip; }
        }

        #endregion


        #region IConfigTreeNode Members

        public override string NodeText
        {
            get { return Properties.Resources.UserManagement_Disabled; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion
    }

    public class UserManagementNotLoggedInNode : UserManagementErrorNode
    {
        #region Constructor

        /// <summary>
        ///   Creates a node for the User Management not logged in message
        /// </summary>
        /// <exception cref="System.Exception">Unreferenced UserManagementViewModel passed</exception>
        public UserManagementNotLoggedInNode(UserManagementViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Public Methods

        public override void OnClicked()
        {
            // The login change runs only on Yes. Failures are reported in an error form instead of
            // being thrown.
            if (DialogForm.ShowYesNo(Program.Base, Properties.Resources.UserManagement_Disabled_NotLoggedIn, false, false) == ExtendedDialogResult.Yes)
            {
                try
                {
                    DataContext.ChangeLogin(false);
                }
                catch (Exception x)
                {
                    x.HandleWithErrorForm(Properties.Resources.UserManagement_LoginFailed,
                        "UserManagementNotLoggedInNode OnClicked");
                }
            }
        }

        #endregion

        #region IConfigTreeNode Members

        public override string Tooltip
        {
            get { return Properties.Resources.UserManagement_Disabled_NotLoggedInTooltip; }
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion

        #region IConfigTreeNode Members

        public override string NodeText
        {
            get { return Properties.Resources.UserManagement_Disabled_NotLoggedInText; }
        }
        #endregion
    }
}
