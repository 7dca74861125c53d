/*
 * Edits a PDA communication view model: the port spin box and protocol radio group are bound to
 * it, and, unless signal assignments are hidden, a grid lists those assignments with Up/Down
 * buttons and drag-and-drop to reorder them. Every reorder is sent to SignalAssignments.Move, and
 * the grid is then rebuilt by RefreshSignalAssignments when AssignmentsChanged fires. movedRow
 * carries the target row from the click or drop handler to that rebuild, so the moved entry gets
 * focus. A timer applies the scroll direction that DragOver records.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Controls.ServerConfig
{
    public partial class PDAConfigControl : BaseQualeliaDxControl, IEditable
    {
        PDACommViewModel configPDA;
        /// <summary>
        /// Rebuilt on every refresh; stays null while assignments are hidden, which is why the
        /// handlers test it for null.
        /// </summary>
        BindingList<PDACamIdWrapper> bsSignals;
        //=============================
        // Data for drag & drop
        GridHitInfo downHitInfo = null;
        /// <summary>
        /// -1 means no focus is pending; set before calling Move and consumed by the next refresh.
        /// </summary>
        int movedRow = -1;
        /// <summary>
        /// -1 scrolls up, +1 scrolls down and 0 does nothing; DragOver sets it and DoScrollView
        /// resets it.
        /// </summary>
        int autoscroll = 0;
        /// <summary>
        /// Created only when assignments are shown, so Dispose checks it for null.
        /// </summary>
        System.Timers.Timer tmrDragDrop;

        public bool ReadOnly => configPDA.ConfigReadOnly;

        public PDAConfigControl(PDACommViewModel commVm)
        {
            if (commVm == null)
                throw new Exception("Unreferenced PDACommViewModel passed");
            configPDA = commVm;
            bsSignals = null;
            InitializeComponent();

            if (!configPDA.HideSignalAssignments)
            {
                tmrDragDrop = new System.Timers.Timer();
                tmrDragDrop.Elapsed += tmrDragDrop_Elapsed;
                // Lets the timer raise Elapsed through this control's ISynchronizeInvoke.
                tmrDragDrop.SynchronizingObject = this;

                configPDA.SignalAssignments.AssignmentsChanged += RefreshSignalAssignments;
            }
            else
            {
                // Hiding the layout items removes the grid, its label and both buttons from the
                // table layout.
                lciGridSignals.Visibility = lciLblSignals.Visibility =
                lciBtnUp.Visibility = lciBtnDown.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }

            InitBinding();

            if (!configPDA.HideSignalAssignments)
            {
                // Fills the grid before the timer starts, so the first scroll tick acts on real
                // rows.
                RefreshSignalAssignments();
                tmrDragDrop.Enabled = true;
            }
        }

        void InitBinding()
        {
            layout.UseLocalBindingContext = true;

            sePortNr.DataBindings.Add("Value", configPDA, "ControlPortNr", false, DataSourceUpdateMode.OnPropertyChanged);
            rgProtocol.DataBindings.Add("EditValue", configPDA, "UseTcp", false, DataSourceUpdateMode.OnPropertyChanged);
            // The ReadOnly bindings use DataSourceUpdateMode.Never, so the editors follow the view
            // model but never write back to it.
            sePortNr.DataBindings.Add("ReadOnly", configPDA, "ReadOnly", false, DataSourceUpdateMode.Never);
            rgProtocol.DataBindings.Add("ReadOnly", configPDA, "ReadOnly", false, DataSourceUpdateMode.Never);
            gridSignals.DataBindings.Add("Enabled", configPDA, "ReadOnly", true, DataSourceUpdateMode.Never);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Runs only once the handle exists, and the view model receives the spin editor
            // itself.
            configPDA.InitSettings(sePortNr);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the timer and detaches from AssignmentsChanged, so neither can call into
                // the control after it is disposed.
                if (tmrDragDrop != null)
                    tmrDragDrop.Enabled = false;
                if (components != null)
                {
                    components.Dispose();
                }
                if (configPDA != null && configPDA.SignalAssignments != null)
                    configPDA.SignalAssignments.AssignmentsChanged -= RefreshSignalAssignments;
            }
            base.Dispose(disposing);
        }

        void RefreshSignalAssignments()
        {
            // AssignmentsChanged may be raised off the UI thread, so the call re-posts itself and
            // the work is done on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshSignalAssignments));
                return;
            }

            PDASignalCamID[] sourceList = configPDA.SignalAssignments.Assignments;
            List<PDACamIdWrapper> wrappers = new List<PDACamIdWrapper>();
            // Row i wraps assignment i with SignalID i, so a grid row handle indexes bsSignals
            // directly; every handler below depends on this. A null assignment yields an empty
            // wrapper.
            for (int i = 0; i < sourceList.Length; i++)
            {
                wrappers.Add(new PDACamIdWrapper(i, sourceList[i]));
            }
            bsSignals = new BindingList<PDACamIdWrapper>(wrappers);

            gridSignals.BeginUpdate();
            gridSignals.DataSource = bsSignals;
            gridSignals.EndUpdate();
            gridSignals.RefreshDataSource();

            if (movedRow != -1)
            {
                // Selecteer de verplaatste camera
                gvSignals.FocusedRowHandle = movedRow;
                movedRow = -1;
            }
        }

        private void gvSignals_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            GridView view = sender as GridView;
            if (e.RowHandle < 0 || e.Column != gridColName) return;
            // Colours only the Name cell: the focused row is LightBlue, otherwise even rows are
            // PaleGreen and odd rows Gainsboro; for example, unfocused row 3 gives 3 % 2 = 1, so
            // Gainsboro.
            e.Appearance.BackColor = (view.FocusedRowHandle == e.RowHandle) ? Color.LightBlue : ((e.RowHandle % 2 == 0) ? Color.PaleGreen : Color.Gainsboro);
        }

        private void gvSignals_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Both buttons are disabled when read-only, before the first refresh, or on an empty
            // slot; Down is also blocked at row handle 63 and Up at 0, matching the click
            // handlers.
            bool notenabled = configPDA.ReadOnly || bsSignals == null || bsSignals[e.FocusedRowHandle].CamID == null;
            btnDown.Enabled = !notenabled && e.FocusedRowHandle != 63;
            btnUp.Enabled = !notenabled && e.FocusedRowHandle != 0;
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            // For example, focused row 5 sets movedRow to 6 and asks Move to place that camera at
            // 6; the refresh then focuses row 6.
            int pos = gvSignals.FocusedRowHandle;
            if (pos >= 63 || bsSignals == null || bsSignals[pos].CamID == null)
                return;
            movedRow = pos + 1;
            configPDA.SignalAssignments.Move(bsSignals[pos].CamID, movedRow);
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            int pos = gvSignals.FocusedRowHandle;
            if (pos <= 0 || bsSignals == null || bsSignals[pos].CamID == null)
                return;
            movedRow = pos - 1;
            configPDA.SignalAssignments.Move(bsSignals[pos].CamID, movedRow);
        }

        private void gvSignals_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            // check if not Modifiers is pressed.  
            downHitInfo = null;
            // Any modifier key, a button other than left, or a press outside a row with a camera
            // leaves downHitInfo null, so no drag starts.
            GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
            if (Control.ModifierKeys != Keys.None)
                return;
            if (e.Button == MouseButtons.Left && hitInfo.InRow && hitInfo.RowHandle != GridControl.InvalidRowHandle && bsSignals[hitInfo.RowHandle].CamID != null)
                downHitInfo = hitInfo;
        }

        private void gvSignals_MouseMove(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (e.Button == MouseButtons.Left && downHitInfo != null)
            {
                Size dragSize = SystemInformation.DragSize;
                // A DragSize box is centred on the press point, e.g. 4x4 at (100,50) spans 98..102
                // by 48..52; moving outside it starts DoDragDrop with the hit info as payload.
                Rectangle dragRect = new Rectangle(new Point(downHitInfo.HitPoint.X - dragSize.Width / 2, downHitInfo.HitPoint.Y - dragSize.Height / 2), dragSize);
                if (!dragRect.Contains(new Point(e.X, e.Y)))
                {
                    view.GridControl.DoDragDrop(downHitInfo, DragDropEffects.All);
                    downHitInfo = null;
                }
            }
        }

        private void gridSignals_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(GridHitInfo)))
            {
                GridHitInfo prevHitInfo = e.Data.GetData(typeof(GridHitInfo)) as GridHitInfo;
                if (prevHitInfo == null)
                    return;
                GridControl grid = sender as GridControl;
                GridView view = grid.MainView as GridView;
                Point pt = grid.PointToClient(new Point(e.X, e.Y));
                GridHitInfo hitInfo = view.CalcHitInfo(pt);
                // AutoScroll Up or Down
                if (hitInfo.HitTest == GridHitTest.RowCell)
                {
                    // Picks the nearer edge of the scroll area: with Top 0, Bottom 200 and Y 40,
                    // 40 < 160 gives -1, so the next timer tick scrolls up one row.
                    Rectangle client = (view.GetViewInfo() as GridViewInfo).ViewRects.Scroll;
                    autoscroll = (pt.Y - client.Top < client.Bottom - pt.Y) ? -1 : 1;
                }
                // A move is offered only over a valid row other than the dragged one.
                if (hitInfo.InRow && hitInfo.RowHandle != prevHitInfo.RowHandle && hitInfo.RowHandle != GridControl.InvalidRowHandle)
                    e.Effect = DragDropEffects.Move;
                else
                    e.Effect = DragDropEffects.None;
            }
        }

        private void gridSignals_DragDrop(object sender, DragEventArgs e)
        {
            GridControl grid = sender as GridControl;
            GridView view = grid.MainView as GridView;
            GridHitInfo moveRowHitInfo = e.Data.GetData(typeof(GridHitInfo)) as GridHitInfo;
            GridHitInfo targetRowHitInfo = view.CalcHitInfo(grid.PointToClient(new Point(e.X, e.Y)));

            // The dragged row comes from the GridHitInfo payload, and the row under the cursor
            // becomes both the Move target and the row to focus after the refresh.
            PDASignalCamID moveCamId = bsSignals[moveRowHitInfo.RowHandle].CamID;

            movedRow = targetRowHitInfo.RowHandle;
            configPDA.SignalAssignments.Move(moveCamId, movedRow);
        }

        /// <summary>
        /// Sroll de camera lijst als dat kan
        /// </summary>
        private void DoScrollView()
        {
            if (autoscroll == 0)
                return;
            // Shifts the first visible row by one, then clears the direction, so each DragOver
            // over a cell gives at most one step per tick.
            gvSignals.TopRowIndex += autoscroll;
            autoscroll = 0;
        }

        private void tmrDragDrop_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Posts the scroll to the UI thread, where TopRowIndex may be changed.
            BeginInvoke(new MethodInvoker(DoScrollView));
        }

        /// <summary>
        /// Exposes SignalID and Name for the grid columns; for an empty slot, CamID and Name stay
        /// null, which the handlers use to refuse moves.
        /// </summary>
        private class PDACamIdWrapper
        {
            public int SignalID { get; private set; }
            public string Name { get; private set; }
            public PDASignalCamID CamID { get; private set; }

            public PDACamIdWrapper(int signalId, PDASignalCamID camId)
            {
                SignalID = signalId;
                if (camId != null)
                {
                    CamID = camId;
                    Name = camId.Name;
                }
            }
        }
    }
}
