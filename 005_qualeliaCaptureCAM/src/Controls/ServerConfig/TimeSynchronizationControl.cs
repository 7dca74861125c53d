/*
 * Builds the PTP time synchronisation page from one EditorTable bound to the view model. The table
 * holds three editable settings, a read-only switch and eleven info rows for the reported state
 * and counters. The view model gets this control as its Parent in the constructor, and dispose
 * clears it again.
 */
using System;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    /// <summary>
    /// Page of the server's PTP time synchronisation: its settings and the state and counters the
    /// server reports.
    /// </summary>
    public class TimeSynchronizationControl : BaseQualeliaDxControl, IEditable
    {
        private TimeSynchronizationViewModel vm;
        private EditorTable table;

        public bool ReadOnly => vm.ConfigReadOnly;

        public TimeSynchronizationControl(TimeSynchronizationViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced TimeSynchronizationViewModel passed");
            this.vm = vm;
            Name = "TimeSynchronizationControl";
            vm.Parent = this;

            table = new EditorTable();
            table.AddCheck("EnabledPTP", vm, "EnabledPTP");
            table.AddChoice("InterfaceName", vm, "InterfaceName", vm.AdapterNames);
            // The domain editor is limited to 0–255, the range of PTP's one-byte domain number.
            table.AddSpin("Domain", vm, "Domain", 0, 255);
            table.BindReadOnly(vm, "ReadOnly");
            foreach (string property in new[] { "PTPStatus", "CurrentMaster", "SystemOffset", "FreqAdj", "CounterSync", "CounterFollowUp",
                "CounterDelayReq", "CounterDelayResp", "CounterManagement", "CounterAnnounce", "CounterPeer" })
                table.AddInfo(property, vm, property);
            Controls.Add(table);
        }

        protected override void Dispose(bool disposing)
        {
            // Parent is cleared only on an explicit dispose, so the view model keeps no reference
            // to a disposed control.
            if (disposing)
                vm.Parent = null;
            base.Dispose(disposing);
        }
    }
}
