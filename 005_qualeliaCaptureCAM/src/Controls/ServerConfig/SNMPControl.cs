/*
 * Builds the SNMP agent page. It shows agent settings, the engine ID, a coloured status label, a
 * client grid and an object tree built by the view model. It also shows read-only details of the
 * selected object and buttons to reset diagnostics and generate MIB files. Once the control's
 * handle exists it asks the view model to set up diagnostics. Focusing a non-folder tree node asks
 * the view model for that object's information by OID. The view model refers to the control
 * through SnmpControl from construction until dispose.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.SNMPTree;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    /// <summary>
    /// Page of the SNMP agent: its settings, the agent's state and clients, and the object tree
    /// whose selected object is read from the agent.
    /// </summary>
    public class SNMPControl : BaseQualeliaDxControl, IEditable
    {
        private SNMPServerViewModel vm;
        private EditorTable table;
        private TreeList treeObjects;

        public bool ReadOnly => vm.ConfigReadOnly;

        public SNMPControl(SNMPServerViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced SNMPServerViewModel passed");
            this.vm = vm;
            Name = "SNMPControl";
            vm.SnmpControl = this;

            table = new EditorTable();
            table.AddCheck("Enabled", vm, "Enabled");
            table.AddSpin("PortNr", vm, "PortNr", 1, 65535);
            table.AddText("CommunityString", vm, "CommunityString");
            table.AddText("Username", vm, "Username");
            table.AddPassword("Password", vm, "Password");
            table.AddSpin("AuthenticationAlgo", vm, "AuthenticationAlgo", 0, int.MaxValue);
            table.AddSpin("EncryptionAlgo", vm, "EncryptionAlgo", 0, int.MaxValue);
            table.AddPassword("EncryptionKey", vm, "EncryptionKey");
            table.AddChoice("CodePage", vm, "CodePage", vm.EncodingEntries);
            table.BindReadOnly(vm, "ReadOnly");
            table.AddInfo("EngineID", vm, "EngineID");
            var lblStatus = table.AddInfo("Status", vm, "Status");
            lblStatus.DataBindings.Add("ForeColor", vm, "StatusColor", false, DataSourceUpdateMode.Never);
            table.AddGrid("ClientVMs", vm.ClientVMs);

            // The tree is built before the TreeList binds to the view model as its data source.
            vm.CreateTree();
            treeObjects = table.AddRow(null, new TreeList { Height = 250 });
            // Adds a single column to the tree and makes it visible.
            treeObjects.Columns.Add().Visible = true;
            treeObjects.DataSource = vm;
            treeObjects.FocusedNodeChanged += TreeObjects_FocusedNodeChanged;
            table.AddInfo("SnmpOid", vm, "SnmpOid");
            table.AddInfo("MibName", vm, "MibName");
            table.AddInfo("MibType", vm, "MibType");
            table.AddInfo("SnmpValue", vm, "SnmpValue");
            table.AddButton("ResetSnmpServerDiag", (s, e) => vm.ResetSnmpServerDiag());
            table.AddButton("GenerateMibFiles", (s, e) => vm.GenerateMibFiles());
            Controls.Add(table);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Runs after the base handler, once the window handle exists.
            vm.ConfigureProviderForSnmpDiag();
        }

        private void TreeObjects_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // A null node, or a record that is not an SNMPTreeNode, yields null and triggers
            // nothing.
            SNMPTreeNode node = e.Node != null ? treeObjects.GetDataRecordByNode(e.Node) as SNMPTreeNode : null;
            // Type is tested as a flag set: any node with the Folder bit is skipped.
            if (node != null && (node.Type & SNMPTreeNodeTypes.Folder) == 0)
                vm.ConfigureProviderForObjectInfo(node.Oid);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the tree handler and clears the view model's reference before base
                // disposal.
                treeObjects.FocusedNodeChanged -= TreeObjects_FocusedNodeChanged;
                vm.SnmpControl = null;
            }
            base.Dispose(disposing);
        }
    }
}
