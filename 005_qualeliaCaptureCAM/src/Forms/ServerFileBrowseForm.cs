/*
 * A dialog that shows a recording server's drives and folders in a tree and returns a choice in
 * FileName: with filters, a file in the selected folder that matches the chosen pattern; without
 * filters, the selected folder itself. The root drives load asynchronously when the form loads.
 * Subfolders load synchronously the first time a node is expanded, through a placeholder child.
 * The file list reloads asynchronously whenever the folder selection or the filter changes.
 * Browser callbacks may arrive on another thread, so they are re-posted to the UI thread and
 * ignored once the form is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Forms
{
    /// <summary>
    /// Browses the drives and folders of a recording server and picks a file in them (with
    /// filters), or, without filters, a folder.
    /// </summary>
    public class ServerFileBrowseForm : XtraForm
    {
        /// <summary>One entry of the file type list: its text and its pattern (e.g. *.dcf).</summary>
        public class FileSearchFilter
        {
            public FileSearchFilter(string text, string filter)
            {
                Text = text;
                Filter = filter;
            }

            public string Text { get; private set; }
            public string Filter { get; private set; }

            /// <summary>
            /// The filter combo holds these objects, so this text is what it shows; for example,
            /// text "Video" and filter "*.dcf" give "Video (*.dcf)".
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0} ({1})", Text, Filter);
            }
        }

        private readonly IServerBrowser browser;
        private readonly bool bSelectFolder;
        private TreeView treeFolders;
        private ListBox lstFiles;
        private ComboBoxEdit cbFilter;
        private LabelControl lblFeedback;

        /// <summary>The chosen file (or folder) on the server.</summary>
        public string FileName { get; private set; }

        public ServerFileBrowseForm(IServerBrowser browser, List<FileSearchFilter> filters)
        {
            // Every load goes through the browser, so a missing one fails here rather than later.
            if (browser == null)
                throw new Exception("Unreferenced IServerBrowser passed");
            this.browser = browser;
            // A null or empty filter list puts the form in folder mode. Then lstFiles and cbFilter
            // are never created and stay null, so every use of them is guarded by bSelectFolder.
            bSelectFolder = filters == null || filters.Count == 0;
            Name = "ServerFileBrowseForm";
            Text = Name;
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(560, 480);
            EditorTable table = new EditorTable();
            lblFeedback = table.AddRow(null, new LabelControl { Text = Properties.Resources.ServerFileBrowserForm_LoadingDrives });
            treeFolders = table.AddRow(null, new TreeView { Height = 220, HideSelection = false });
            treeFolders.BeforeExpand += TreeFolders_BeforeExpand;
            // Each new folder selection reloads the file list; in folder mode LoadFiles returns at
            // once.
            treeFolders.AfterSelect += (s, e) => LoadFiles();
            if (!bSelectFolder)
            {
                lstFiles = table.AddRow(null, new ListBox { Height = 120 });
                // A double click closes the dialog with OK only when Accept succeeds, meaning a
                // folder and a file are selected; otherwise nothing happens.
                lstFiles.DoubleClick += (s, e) => { if (Accept()) { DialogResult = DialogResult.OK; Close(); } };
                cbFilter = table.AddRow(null, new ComboBoxEdit());
                cbFilter.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                foreach (FileSearchFilter filter in filters)
                    cbFilter.Properties.Items.Add(filter);
                // The list is known to be non-empty here because bSelectFolder is false, so the
                // first filter can be preselected.
                cbFilter.EditValue = filters[0];
                cbFilter.EditValueChanged += (s, e) => LoadFiles();
            }
            table.AddDialogButtons(this, Accept);
            Controls.Add(table);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The feedback label shows the loading text until OnRootsLoaded replaces it with an
            // error or clears it.
            browser.LoadRootsAsync(OnRootsLoaded);
        }

        private void OnRootsLoaded(Utility.ServerRoots result)
        {
            // The callback can arrive after the dialog was closed and disposed; it must not touch
            // the controls then.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // Re-posts the call to the UI thread, where InvokeRequired is false and the method
                // runs to the end.
                BeginInvoke(new Action<Utility.ServerRoots>(OnRootsLoaded), result);
                return;
            }
            // On failure only the label changes and the tree keeps its current nodes.
            if (result == null || !result.Succeeded || result.Roots == null)
            {
                lblFeedback.Text = Properties.Resources.ServerFileBrowserForm_LoadingDrivesError;
                return;
            }
            lblFeedback.Text = string.Empty;
            treeFolders.Nodes.Clear();
            foreach (Utility.ServerBrowseItem root in result.Roots)
                treeFolders.Nodes.Add(CreateNode(root));
        }

        private static TreeNode CreateNode(Utility.ServerBrowseItem item)
        {
            // The Tag carries the browse item; SelectedFolder and TreeFolders_BeforeExpand read
            // its Path from there.
            TreeNode node = new TreeNode(item.Name) { Tag = item };
            // A placeholder child makes the node expandable; its folders load on expanding.
            node.Nodes.Add(new TreeNode());
            return node;
        }

        private void TreeFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only a node whose single child is the untagged placeholder is loaded. Loaded
            // children always carry a Tag, and a folder with no subfolders is left with zero
            // children, so later expansions skip the load.
            if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null)
                return;
            // The placeholder is removed first, so a failed load leaves the node empty and it is
            // not retried.
            e.Node.Nodes.Clear();
            try
            {
                // This call runs on the UI thread and waits for the server's answer.
                List<Utility.ServerBrowseItem> folders = browser.LoadSubFolders(((Utility.ServerBrowseItem)e.Node.Tag).Path);
                if (folders != null)
                    foreach (Utility.ServerBrowseItem folder in folders)
                        if (folder.ItemType != Utility.ServerBrowseItemType.File)
                            e.Node.Nodes.Add(CreateNode(folder));
            }
            catch (Exception ex)
            {
                lblFeedback.Text = ex.Message;
                Logging.HandleSilent(ex, "ServerFileBrowseForm LoadSubFolders");
            }
        }

        private string SelectedFolder
        {
            // Null when no node is selected; LoadFiles and Accept stop on null.
            get { return treeFolders.SelectedNode != null ? ((Utility.ServerBrowseItem)treeFolders.SelectedNode.Tag).Path : null; }
        }

        private void LoadFiles()
        {
            if (bSelectFolder)
                return;
            // Cleared at once so the previous folder's files do not stay visible while the new
            // list loads.
            lstFiles.Items.Clear();
            FileSearchFilter filter = cbFilter.EditValue as FileSearchFilter;
            if (SelectedFolder == null || filter == null)
                return;
            // The result arrives later in OnFilesLoaded, possibly on another thread.
            browser.GetFilesInFolderAsync(SelectedFolder, filter.Filter, OnFilesLoaded);
        }

        private void OnFilesLoaded(string filter, List<qualelia.CaptureCAM.ServiceReference.ServerFileInfo> files)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, List<qualelia.CaptureCAM.ServiceReference.ServerFileInfo>>(OnFilesLoaded), filter, files);
                return;
            }
            lstFiles.Items.Clear();
            if (files == null)
                return;
            foreach (qualelia.CaptureCAM.ServiceReference.ServerFileInfo file in files)
                lstFiles.Items.Add(file.FileName);
        }

        private bool Accept()
        {
            string folder = SelectedFolder;
            // No folder selected means no result in either mode.
            if (folder == null)
                return false;
            if (bSelectFolder)
            {
                FileName = folder;
                return true;
            }
            string file = lstFiles.SelectedItem as string;
            // In file mode a selected file name is required as well.
            if (string.IsNullOrEmpty(file))
                return false;
            FileName = CombineServerPath(folder, file);
            return true;
        }

        /// <summary>Joins a server folder and a file name with the folder's own separator.</summary>
        public static string CombineServerPath(string folder, string name)
        {
            // A name that already contains a separator is returned unchanged, as a full path.
            if (name.IndexOfAny(new[] { '\\', '/' }) >= 0)
                return name;
            // Backslash is used unless the folder contains only forward slashes. Examples:
            // "/data/rec/" and "a.dcf" give "/data/rec/a.dcf"; "D:\rec\" gives "D:\rec\a.dcf";
            // "D:" gives "D:\a.dcf".
            char separator = folder.IndexOf('\\') < 0 && folder.IndexOf('/') >= 0 ? '/' : '\\';
            return folder.TrimEnd('\\', '/') + separator + name;
        }
    }
}
