/*
 * Shows a dialog listing directory objects from the domain this computer is joined to, chosen by
 * the LDAP filter one of the two factory methods passes in. The search runs when the form loads,
 * and each result becomes an ADObject kept in its row's Tag. Closing with OK copies the selected
 * rows' ADObjects into SelectedObjects. A failure, including not being joined, is logged and shown
 * as a single row with no Tag, so it never reaches the selection.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Utility.AD
{
    /// <summary>
    /// Lists the users or the groups of the computer's domain and lets some be picked. Without a
    /// reachable domain the list stays empty and shows why.
    /// </summary>
    public class DirectoryObjectPickerWindow : Form
    {
        private readonly string filter;
        private readonly ListView list;
        private readonly Button btnOk;
        private readonly Button btnCancel;

        private DirectoryObjectPickerWindow(string title, string filter)
        {
            this.filter = filter;
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            Width = 480;
            Height = 400;
            MinimizeBox = MaximizeBox = false;

            list = new ListView { View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false, Dock = DockStyle.Fill };
            list.Columns.Add("Name", 200);
            list.Columns.Add("Logon name", 120);
            list.Columns.Add("Domain", 120);
            // Setting DialogResult closes the modal form, and OnFormClosing then collects the
            // selection.
            list.DoubleClick += (s, e) => { if (list.SelectedItems.Count > 0) { DialogResult = DialogResult.OK; } };

            btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            btnCancel.Location = new System.Drawing.Point(buttons.Width - btnCancel.Width - 8, 6);
            btnOk.Location = new System.Drawing.Point(btnCancel.Left - btnOk.Width - 8, 6);
            buttons.Controls.Add(btnOk);
            buttons.Controls.Add(btnCancel);

            // The panel is added last, so it is docked first and takes the bottom strip, and the
            // Fill list gets the rest.
            Controls.Add(list);
            Controls.Add(buttons);
            // Enter and Esc press these buttons; OK with no row selected gives an empty list, not
            // null.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public static DirectoryObjectPickerWindow CreateForUsersInDomain()
        {
            // objectCategory=person keeps computer accounts out, since they also have
            // objectClass=user.
            return new DirectoryObjectPickerWindow("Users", "(&(objectCategory=person)(objectClass=user))");
        }

        public static DirectoryObjectPickerWindow CreateForUserGroupsInDomain()
        {
            // Matches every group kind, security and distribution alike.
            return new DirectoryObjectPickerWindow("Groups", "(objectClass=group)");
        }

        /// <summary>
        /// The picked objects after OK; null before.
        /// </summary>
        public List<ADObject> SelectedObjects { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on the UI thread, which waits until the search finishes.
            LoadObjects();
        }

        /// <summary>
        /// Fills the list with what the query finds in the computer's domain.
        /// </summary>
        private void LoadObjects()
        {
            list.Items.Clear();
            bool joined = false;
            string domain = string.Empty;
            try
            {
                // A failed or missing join is thrown so that the catch below reports it as a row.
                if (!ADGetInfo.GetJoinInfo(ref joined, ref domain) || !joined)
                    throw new AdException(AdHelperErrors.NotJoinedInDomain, domain, null);

                // Bound without credentials, so the search runs as the current Windows user.
                using (DirectoryEntry root = new DirectoryEntry("LDAP://" + domain))
                using (DirectorySearcher searcher = new DirectorySearcher(root, filter, new[] { "name", "sAMAccountName", "objectSid" }))
                {
                    // A page size makes the server return results in pages, so large domains are
                    // not cut off at the server's size limit.
                    searcher.PageSize = 500;
                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        foreach (SearchResult result in results)
                        {
                            // Missing attributes become null in the ADObject.
                            ADObject adObject = new ADObject(ReadProperty<string>(result, "name"), ReadProperty<string>(result, "sAMAccountName"), domain, ReadProperty<byte[]>(result, "objectSid"));
                            list.Items.Add(new ListViewItem(new[] { adObject.Name, adObject.LogonName, adObject.Domain }) { Tag = adObject });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("DirectoryObjectPickerWindow: domain query failed: {0}", ex.Message);
                // The message row has no Tag, so OnFormClosing drops it from the selection.
                list.Items.Add(new ListViewItem(ex.Message));
            }
        }

        private static T ReadProperty<T>(SearchResult result, string name) where T : class
        {
            ResultPropertyValueCollection values = result.Properties[name];
            // as T yields null, not an exception, when the stored type differs from T.
            return values != null && values.Count > 0 ? values[0] as T : null;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only an OK close sets SelectedObjects; Cancel or the close box leaves it null.
            if (DialogResult == DialogResult.OK)
                SelectedObjects = list.SelectedItems.Cast<ListViewItem>().Select(item => item.Tag as ADObject).Where(o => o != null).ToList();
            base.OnFormClosing(e);
        }
    }
}
