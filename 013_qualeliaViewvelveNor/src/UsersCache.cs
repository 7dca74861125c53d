/*
 * Keeps a process-wide, lock-guarded map from lower-cased server name to the credentials last used
 * for it. The map is fed by login events through UpdateCache and persisted to XML. Plain entries
 * hold a user name, password and save flag; UserCacheEntryEx entries wrap a LoginData. When loaded
 * with RedoDomainAuthentication set, an UserCacheEntryEx starts a background re-authentication
 * whose result returns through UpdateCache. Removing a server overwrites its entry with an admin
 * entry with an empty password, which ContainsUser reports as no user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using qualelia.CaptureCAM;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    public static class UsersCache
    {
        /// <summary>
        /// Every writer lower-cases the key, so every lookup must lower-case too.
        /// </summary>
        private static Dictionary<string, UserCacheEntry> usersCache;
        private static readonly object cacheLock = new object();
        public static bool AllowLoadSave = true;

        public static event EventHandler<CCLoginEventArgs> UsersCacheUpdated;
        
        static UsersCache()
        {
            usersCache = new Dictionary<string, UserCacheEntry>();
        }

        public static UserCacheEntry GetUser(string server)
        {
            // A null or empty server returns null without taking the lock.
            if (string.IsNullOrEmpty(server))
                return null;

            server = server.ToLower();
            UserCacheEntry uce;
            lock (cacheLock)
                if (usersCache.TryGetValue(server, out uce))
                    return uce;
            return null;
        }

        public static void Save(XmlTextWriter xmlOut)
        {
            if (!AllowLoadSave)
                return;

            xmlOut.WriteStartElement("UsersCache");
            // The lock covers the whole enumeration, so concurrent updates wait until saving
            // finishes.
            lock (cacheLock)
            foreach (var kvp in usersCache)
            {
                xmlOut.WriteStartElement("Server");
                XmlHelper.AddElement(xmlOut, "Address", kvp.Key);

                // Entries carrying LoginData save through it. Plain entries write UserName, plus
                // the password passed through Crypt.Encrypt when SavePassword is set, or an empty
                // string otherwise.
                if (kvp.Value is UserCacheEntryEx)
                {
                    UserCacheEntryEx cacheEx = (UserCacheEntryEx)kvp.Value;
                    cacheEx.SaveToXml(xmlOut);
                }
                else
                {
                    XmlHelper.AddElement(xmlOut, "UserName", kvp.Value.UserName);
                    XmlHelper.AddElement(xmlOut, "Password", kvp.Value.SavePassword ? Crypt.Encrypt(kvp.Value.Password) : "");
                }

                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }
        
        public static void Load(XmlNode xmlIn)
        {
            if (!AllowLoadSave)
                return;

            XmlNode node = xmlIn["UsersCache"];
            if (node == null)
                return;

            foreach (var n in node.ChildNodes)
            {
                if (!((XmlNode)n).Name.Equals("Server"))
                    continue;
                string server = XmlHelper.LoadElementString((XmlNode)n, "Address", "").ToLower();

                XmlNode loginDataNode = ((XmlNode)n)["LoginData"];
                // A LoginData child element decides the format. Without it, the older UserName and
                // Password elements are read and the password decrypted; with it, a LoginData is
                // loaded.
                if (loginDataNode == null)
                {
                    // old login sequence before domain support
                    string username = XmlHelper.LoadElementString((XmlNode)n, "UserName", "");
                    string password = Crypt.Decrypt(XmlHelper.LoadElementString((XmlNode)n, "Password", ""));

                    // Existing keys are never overwritten, so entries already in memory take
                    // precedence over the file. Entries with an empty server or user name are
                    // dropped.
                    lock (cacheLock)
                    if (!string.IsNullOrEmpty(server) &&
                        !string.IsNullOrEmpty(username) &&
                        !usersCache.ContainsKey(server))
                    {
                        usersCache.Add(server, new UserCacheEntry(username, password, true));
                    }
                }
                else
                {
                    // new login sequence with domain support
                    LoginData ld = new LoginData();
                    ld.Load(loginDataNode);

                    // Unlike the plain branch, this accepts an empty server. Building the entry
                    // may start re-authentication.
                    lock (cacheLock)
                    if (!usersCache.ContainsKey(server))
                    {
                        usersCache.Add(server, new UserCacheEntryEx(ld, server));
                    }
                }
            }
        }
        
        public static void RemoveServer(string server)
        {
            if (string.IsNullOrEmpty(server))
                return;

            server = server.ToLower();

            // The entry is replaced rather than removed, so GetUser still returns it with
            // ContainsUser false. UsersCacheUpdated also fires.
            UpdateCache(null, new CCLoginEventArgs(server, "admin", "", false));
        }

        public static void RemoveAllServersExcept(List<string> servers)
        {
            if (servers == null)
                return;

            List<string> keys;
            lock (cacheLock)
                keys = new List<string>(usersCache.Keys);

            // Removes the lower-cased listed names from a snapshot of keys taken under the lock,
            // then resets each remaining key. Example: a cache of a, b and c with the list ["B"]
            // resets a and c.
            foreach (string s in servers)
            {
                keys.Remove(s.ToLower());
            }

            foreach (string key in keys)
            {
                RemoveServer(key);
            }
        }
    
        public static void UpdateCache(object sender, CCLoginEventArgs e)
        {
            string server = e.Server.ToLower();

            try
            {
                // Looks up a public field named LoginData by reflection. The LoginData path is
                // taken only when that field holds a LoginData; otherwise, or on any exception,
                // the plain credentials are cached.
                System.Reflection.FieldInfo fi = typeof(CCLoginEventArgs).GetField("LoginData");
                if (fi != null &&
                    fi.GetValue(e) is LoginData)
                    UpdateCacheInternal(e.Server, e);
                else
                    UpdateCacheInternal(e.Server, e.UserName, e.Password, e.SavePassword); 
            }
            catch (Exception)
            {
                UpdateCacheInternal(e.Server, e.UserName, e.Password, e.SavePassword); 
            }
            finally
            {
                // Fires in every case, including when the fallback update itself throws.
                if (UsersCacheUpdated != null)
                    UsersCacheUpdated(sender, e);
            }
        }

        private static void UpdateCacheInternal(string server, string username, string pwd, bool bSavePwd)
        {
            UserCacheEntry entry = new UserCacheEntry(username, pwd, bSavePwd);
            // Replaces any existing entry for the lower-cased key.
            lock (cacheLock)
                usersCache[server.ToLower()] = entry;
        }

        private static void UpdateCacheInternal(string server, CCLoginEventArgs e)
        {
            // Built without a server name, so this path never starts re-authentication.
            UserCacheEntry entry = new UserCacheEntryEx(e.LoginData);
            lock (cacheLock)
                usersCache[server.ToLower()] = entry;
        }


    }

    public class UserCacheEntry
    {
        public string UserName;
        public string Password;
        public bool SavePassword;

        public UserCacheEntry(string name)
        {
            UserName = name;
            Password = "";
            SavePassword = false;
        }

        public UserCacheEntry(string name, string pass, bool bSavePassword)
        {
            UserName = name;
            Password = pass;
            SavePassword = bSavePassword;
        }

        // used in derived class
        protected UserCacheEntry(LoginData ld)
        {
            // A null LoginData leaves UserName and Password null and SavePassword false.
            if (ld != null)
            {
                UserName = ld.UserName;
                Password = ld.Pwd;
                SavePassword = ld.SavePwd;
            }
            LoginData = ld;
        }

        protected LoginData LoginData { get; set; }

        public bool ContainsUser
        {
            get
            {
                // False only for the user admin, in any letter case, with a null, empty or
                // whitespace password. That is the shape RemoveServer writes.
                return !(String.Equals(UserName, "admin", StringComparison.OrdinalIgnoreCase)
                    && String.IsNullOrWhiteSpace(Password));
            }
        }
    }

    public class UserCacheEntryEx : UserCacheEntry
    {
        string _server;

        public UserCacheEntryEx(LoginData ld) : base(ld)
        {   
        }

        public UserCacheEntryEx(LoginData ld, string serverName)
            : base(ld)
        {
            // _server is set only when re-authentication starts. RedoDomainAuthenticationFinished
            // uses it to decide whether to write the result back.
            if (ld.RedoDomainAuthentication)
            {
                _server = serverName;
                RedoDomainAuthenticationAsync(ld, serverName);
            }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            LoginData ld = LoginData;
            if (ld != null)
            {
                ld.Save(xmlOut);
            }
        }

        public LoginData GetLoginData()
        {
            return LoginData;
        }

        private void RedoDomainAuthenticationAsync(LoginData ld, string serverName)
        {
            Task<LoginForm.AuthenticationResponseData> responseTask = null;
            // When AuthenticateAsync returns false, no continuation is attached and the entry
            // keeps the loaded data.
            if (LoginForm.AuthenticateAsync(ld.UserName, ld.Pwd, ld.DoWindowsAuth, ld.SavePwd, serverName, out responseTask))
            {
                responseTask.ContinueWith(RedoDomainAuthenticationFinished, ld);
            }
        }

        void RedoDomainAuthenticationFinished(Task<LoginForm.AuthenticationResponseData> task, object state)
        {
            LoginData ld = (LoginData)state;
            // A faulted task, a null response or an unsuccessful result is logged, and the
            // authentication of the original LoginData is revoked. On success, ld is replaced by
            // the returned data.
            try
            {
                if (task.IsFaulted)
                {
                    throw new Exception(string.Format("RedoDomainAuthenticationAsync Task failed: {0}\r\n{1}",
                        task.Exception.Message, task.Exception.GetTaskExceptionString()));
                }

                LoginForm.AuthenticationResponseData resp = task.Result;
                if (resp == null)
                {
                    throw new Exception("No AuthenticationResponseData result");
                }

                if (!resp.Result.Successful)
                {
                    throw new Exception(string.Format("Redo Authentication failed: {0}", resp.Result.Message));
                }

                ld = resp.AuthenticationData;
            }
            catch (Exception ex)
            {
                ex.HandleException("UserCacheEntryEx RedoDomainAuthenticationFinished");

                ld.RevokeAuthentication();
            }

            // Writes the outcome back through UpdateCache with this entry as sender, which also
            // raises UsersCacheUpdated.
            if (!string.IsNullOrEmpty(_server))
                UsersCache.UpdateCache(this, new CCLoginEventArgs(_server, ld));
        }
    }
}
