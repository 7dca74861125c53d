using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout;
using DevExpress.XtraWaitForm;

namespace qualelia.CaptureCAM.Controls.ServerConfig.OnvifConfig
{
    partial class DeleteProfilesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private readonly IContainer components;

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteProfilesControl));
            layout = new LayoutControl();
            progress = new ProgressPanel();
            btnCancel = new SimpleButton();
            btnDelete = new SimpleButton();
            memoOverview = new MemoEdit();
            lblWarningHeader = new LabelControl();
            layoutControlGroup1 = new LayoutControlGroup();
            layoutControlItem1 = new LayoutControlItem();
            layoutControlItem2 = new LayoutControlItem();
            layoutControlItem3 = new LayoutControlItem();
            layoutControlItem4 = new LayoutControlItem();
            layoutItemProgress = new LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(layout)).BeginInit();
            layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(memoOverview.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(layoutItemProgress)).BeginInit();
            SuspendLayout();
            // 
            // layout
            // 
            layout.AllowCustomization = false;
            layout.Controls.Add(progress);
            layout.Controls.Add(btnCancel);
            layout.Controls.Add(btnDelete);
            layout.Controls.Add(memoOverview);
            layout.Controls.Add(lblWarningHeader);
            resources.ApplyResources(layout, "layout");
            layout.Name = "layout";
            layout.Root = layoutControlGroup1;
            // 
            // progress
            // 
            progress.Appearance.BackColor = ((Color)(resources.GetObject("progress.Appearance.BackColor")));
            progress.Appearance.Options.UseBackColor = true;
            progress.StyleController = layout;
            resources.ApplyResources(progress, "progress");
            progress.Name = "progress";
            progress.ShowCaption = false;
            // 
            // btnCancel
            // 
            btnCancel.AutoWidthInLayoutControl = true;
            btnCancel.Image = global::qualelia.CaptureCAM.Properties.Resources.door_exit_16;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.StyleController = layout;
            btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDelete
            // 
            btnDelete.AutoWidthInLayoutControl = true;
            btnDelete.Image = global::qualelia.CaptureCAM.Properties.Resources.erase_16;
            resources.ApplyResources(btnDelete, "btnDelete");
            btnDelete.Name = "btnDelete";
            btnDelete.StyleController = layout;
            btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // memoOverview
            // 
            resources.ApplyResources(memoOverview, "memoOverview");
            memoOverview.Name = "memoOverview";
            memoOverview.Properties.ReadOnly = true;
            memoOverview.StyleController = layout;
            // 
            // lblWarningHeader
            // 
            lblWarningHeader.Appearance.Font = ((Font)(resources.GetObject("lblWarningHeader.Appearance.Font")));
            resources.ApplyResources(lblWarningHeader, "lblWarningHeader");
            lblWarningHeader.Name = "lblWarningHeader";
            lblWarningHeader.StyleController = layout;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem1,
            layoutControlItem2,
            layoutControlItem3,
            layoutControlItem4,
            layoutItemProgress});
            layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            layoutControlGroup1.Location = new Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            ColumnDefinition columnDefinition1 = new ColumnDefinition();
            columnDefinition1.SizeType = SizeType.Percent;
            columnDefinition1.Width = 100D;
            ColumnDefinition columnDefinition3 = new ColumnDefinition();
            columnDefinition3.SizeType = SizeType.AutoSize;
            columnDefinition3.Width = 63D;
            ColumnDefinition columnDefinition4 = new ColumnDefinition();
            columnDefinition4.SizeType = SizeType.AutoSize;
            columnDefinition4.Width = 52D;
            layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new ColumnDefinition[] {
            columnDefinition1,
            columnDefinition3,
            columnDefinition4});
            RowDefinition rowDefinition1 = new RowDefinition();
            rowDefinition1.Height = 23D;
            rowDefinition1.SizeType = SizeType.AutoSize;
            RowDefinition rowDefinition3 = new RowDefinition();
            rowDefinition3.Height = 100D;
            rowDefinition3.SizeType = SizeType.Percent;
            RowDefinition rowDefinition4 = new RowDefinition();
            rowDefinition4.Height = 26D;
            rowDefinition4.SizeType = SizeType.AutoSize;
            layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new RowDefinition[] {
            rowDefinition1,
            rowDefinition3,
            rowDefinition4});
            layoutControlGroup1.Size = new Size(861, 542);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = lblWarningHeader;
            layoutControlItem1.Location = new Point(0, 0);
            layoutControlItem1.MaxSize = new Size(0, 23);
            layoutControlItem1.MinSize = new Size(1, 23);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.OptionsTableLayoutItem.ColumnSpan = 3;
            layoutControlItem1.Size = new Size(841, 23);
            layoutControlItem1.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = memoOverview;
            layoutControlItem2.Location = new Point(0, 23);
            layoutControlItem2.MinSize = new Size(1, 20);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.OptionsTableLayoutItem.ColumnSpan = 3;
            layoutControlItem2.OptionsTableLayoutItem.RowIndex = 1;
            layoutControlItem2.Size = new Size(841, 473);
            layoutControlItem2.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutControlItem2.TextSize = new Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = btnDelete;
            layoutControlItem3.Location = new Point(726, 496);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 1;
            layoutControlItem3.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItem3.Size = new Size(63, 26);
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = btnCancel;
            layoutControlItem4.Location = new Point(789, 496);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.OptionsTableLayoutItem.ColumnIndex = 2;
            layoutControlItem4.OptionsTableLayoutItem.RowIndex = 2;
            layoutControlItem4.Size = new Size(52, 26);
            layoutControlItem4.TextSize = new Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // layoutItemProgress
            // 
            layoutItemProgress.Control = progress;
            layoutItemProgress.Location = new Point(0, 496);
            layoutItemProgress.MinSize = new Size(54, 20);
            layoutItemProgress.Name = "layoutItemProgress";
            layoutItemProgress.OptionsTableLayoutItem.RowIndex = 2;
            layoutItemProgress.Size = new Size(726, 26);
            layoutItemProgress.SizeConstraintsType = SizeConstraintsType.Custom;
            layoutItemProgress.TextSize = new Size(0, 0);
            layoutItemProgress.TextVisible = false;
            // 
            // DeleteProfilesControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(layout);
            Name = "DeleteProfilesControl";
            ((System.ComponentModel.ISupportInitialize)(layout)).EndInit();
            layout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(memoOverview.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(layoutItemProgress)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private LayoutControl layout;
        private LabelControl lblWarningHeader;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem layoutControlItem1;
        private MemoEdit memoOverview;
        private LayoutControlItem layoutControlItem2;
        private SimpleButton btnCancel;
        private SimpleButton btnDelete;
        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem4;
        private ProgressPanel progress;
        private LayoutControlItem layoutItemProgress;
    }
}
