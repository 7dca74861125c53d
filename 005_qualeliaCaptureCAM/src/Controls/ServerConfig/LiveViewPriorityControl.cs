/*
 * Builds the live view priority page. It has an on/off check, a grid of client priority rules
 * bound directly to the view model's collection, and buttons to add a rule, remove the current row
 * and remove invalid rules. Each button does nothing while the view model is read-only.
 */
using System;
using System.Windows.Forms;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.SAC;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    /// <summary>
    /// Page of the live view priorities: on/off and the rules giving a client (by name) its
    /// priority.
    /// </summary>
    public class LiveViewPriorityControl : BaseQualeliaDxControl, IEditable
    {
        private ServerConfigViewmodel configVm;
        private LivePriorityViewModel vm;
        private EditorTable table;
        private DataGridView gridRules;

        public bool ReadOnly => vm.ConfigReadOnly;

        public LiveViewPriorityControl(ServerConfigViewmodel configVm, LivePriorityViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced LivePriorityViewModel passed");
            this.configVm = configVm;
            this.vm = vm;
            Name = "LiveViewPriorityControl";

            table = new EditorTable();
            table.AddCheck("EnableClientPriorities", vm, "EnableClientPriorities");
            table.BindReadOnly(vm, "ReadOnly");
            gridRules = table.AddGrid("PriorityClients", vm.PriorityClients);
            // One-way binding: the grid only reads ReadOnly from the view model.
            gridRules.DataBindings.Add("ReadOnly", vm, "ReadOnly", false, DataSourceUpdateMode.Never);
            table.AddButton("CreateClientRule", (s, e) =>
            {
                if (!vm.ReadOnly)
                    vm.PriorityClients.Add(vm.CreateClientRule());
            });
            table.AddButton("Remove", (s, e) =>
            {
                // The current row's bound item is used only if it is a SACPriorityLicenseVM. With
                // no current row, or an item of another type, nothing is removed.
                var rule = gridRules.CurrentRow != null ? gridRules.CurrentRow.DataBoundItem as SACPriorityLicenseVM : null;
                if (rule != null && !vm.ReadOnly)
                {
                    vm.PriorityClients.Remove(rule);
                    // Removal sets HasPendingChanges explicitly after changing the collection.
                    vm.HasPendingChanges = true;
                }
            });
            table.AddButton("RemoveInvalidRules", (s, e) =>
            {
                if (!vm.ReadOnly)
                    vm.RemoveInvalidRules();
            });
            Controls.Add(table);
        }
    }
}
