/*
 * Base class for wizard pages in the server configuration: each page is a leaf node in a virtual
 * tree list and hosts at most one docked child control. InitData swaps in a new view model, first
 * clearing bindings on the controls a subclass reports, then lets the subclass bind again.
 * AllowNext can follow a one-way binding to a source supplied by GetBindingData, and each change
 * is sent through PropertyChanged to the callback set by RegisterAllowNextMethod. Dispose releases
 * the binding, handler, child and view models, while DisposeTransformChildFromWizard first
 * detaches the child so that it survives the page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraTreeList;

using qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;
using qualelia.CaptureCAM.ViewModel.ServerConfig.ConfigTree;

namespace qualelia.CaptureCAM.Controls.ServerConfig.WizardPages
{
    public abstract class WizardBase : BaseQualeliaDxControl, IConfigTreeNode, IDisposable, TreeList.IVirtualTreeListData
    {
        /// <summary>
        /// Used both as the PropertyChanged name and as the Binding target, so it must match the
        /// AllowNext property name exactly or the binding cannot find it.
        /// </summary>
        public const string AllowNextPropName = "AllowNext";

        /// <summary>
        /// Starts true, so a page with no binding lets the wizard advance.
        /// </summary>
        private bool _allowNext = true;

        protected WizardBase()
        {
        }

        protected abstract string NodeName { get; }
        public abstract void OnClicked();
        public abstract CamConfigControlType ControlType { get; }

        public event EventHandler SelectNextPage;

        private Control childControl = null;
        protected IBodyControlContainer bodyControlContainer = null;
        protected CameraConfigViewModel vm = null;
        /// <summary>
        /// Holds the view model that the most recent InitData call replaced.
        /// </summary>
        protected CameraConfigViewModel prevVm = null;

        protected Control ChildControl
        {
            get { return childControl; }
        }

        public CameraConfigViewModel DataContext
        {
            get { return vm; }
        }

        /// <summary>
        /// Old bindings are cleared only when a view model was already set, so the first call skips
        /// that step; clearing before InitBindings keeps controls from holding a second binding to
        /// the old model. A null argument is still passed to InitBindings.
        /// </summary>
        public void InitData(CameraConfigViewModel camConfigViewModel)
        {
            if (vm != null)
            {
                IBindableComponent[] ctrls = GetBindedControls();
                if (ctrls != null)
                {
                    foreach (IBindableComponent ctrl in ctrls)
                    {
                        ctrl.DataBindings.Clear();
                    }
                }
            }
            prevVm = vm;
            vm = camConfigViewModel;
            InitBindings(vm);
        }

        public virtual void InitBindings(CameraConfigViewModel camConfigViewMode)
        {
        }

        public virtual IBindableComponent[] GetBindedControls()
        {
            return null;
        }

        public bool AllowNext
        {
            get
            {
                return _allowNext;
            }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // notifies once.
                if (_allowNext != value)
                {
                    _allowNext = value;
                    RaisePropertyChanged(AllowNextPropName);
                }
            }
        }

        /// <summary>
        /// Receives every AllowNext value forwarded by WizardBase_PropertyChanged; when it is null,
        /// nothing is forwarded.
        /// </summary>
        public Action<bool> UpdateAllowNextMethod { get; private set; }

        public virtual void SaveSettings()
        { }

        protected void RaiseSelectNextPage()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var temp = SelectNextPage;
            if (temp != null)
            {
                temp(this, EventArgs.Empty);
            }
        }

        public void RegisterAllowNextMethod(Action<bool> fnAllowNextUpdate)
        {
            UpdateAllowNextMethod = fnAllowNextUpdate;
            // Removing before adding keeps the handler subscribed once, even if registration is
            // repeated.
            PropertyChanged -= WizardBase_PropertyChanged;
            PropertyChanged += WizardBase_PropertyChanged;

            // Pushes the current value to the new callback even though it has not changed;
            // RefreshBinding may then change AllowNext, and the callback fires again with the
            // bound value.
            RaisePropertyChanged(AllowNextPropName);
            RefreshBinding();
        }

        void WizardBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AllowNextPropName)
            {
                Action<bool> fnAllowNext = UpdateAllowNextMethod;
                if (fnAllowNext != null)
                {
                    fnAllowNext(AllowNext);
                }
            }
        }

        /// <summary>
        /// Rebuilds the AllowNext binding from scratch. DataSourceUpdateMode.Never makes it
        /// one-way, so the source drives AllowNext and is never written back. With no binder or no
        /// source object, the binding stays removed.
        /// </summary>
        protected void RefreshBinding()
        {
            RemoveBinding();
            var bindingData = GetBindingData();
            if (bindingData != null && bindingData.AllowNextSourceObject != null)
            {
                bnAllowNext = new Binding(AllowNextPropName, bindingData.AllowNextSourceObject, bindingData.AllowNextPropName, false, DataSourceUpdateMode.Never);
                DataBindings.Add(bnAllowNext);
            }
        }

        protected void RemoveBinding()
        {
            if (bnAllowNext != null)
            {
                DataBindings.Remove(bnAllowNext);
                bnAllowNext = null;
                // The reset to true happens only when a binding existed; otherwise AllowNext keeps
                // its current value.
                AllowNext = true;
            }
        }

        Binding bnAllowNext;
        /// <summary>
        /// Subclasses return the object and property that AllowNext should follow; null means no
        /// binding.
        /// </summary>
        protected virtual IWizardBinder GetBindingData()
        {
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The binding and callback are released before the child, so no AllowNext update
                // reaches a callback during teardown.
                RemoveBinding();
                UpdateAllowNextMethod = null;

                this.PropertyChanged -= WizardBase_PropertyChanged;

                //avoid memory leaking
                if (childControl != null)
                {
                    Controls.Remove(childControl);
                    childControl.Dispose();
                    childControl = null;
                }
                bodyControlContainer = null;
                vm = null;
                prevVm = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lets a category control finish its wizard setup and leaves it undisposed for use
        /// elsewhere. Because childControl is cleared before Dispose, the Dispose override does not
        /// dispose it.
        /// </summary>
        public void DisposeTransformChildFromWizard()
        {
            if (childControl != null)
            {
                CamConfigCategoryControl control = childControl as CamConfigCategoryControl;
                if (control != null)
                    control.InitFromWizardFinish();

                //without disposing the control
                this.Controls.Remove(childControl);
                childControl = null;
            }
            this.Dispose();
        }

        /// <summary>
        /// Passing the current child again does nothing. When bDisposeCurrChild is false, the old
        /// child is only removed from Controls and its disposal is left to the caller.
        /// Controls.Clear removes every control on the page, not only the child.
        /// </summary>
        public void LoadControl(Control camConfigControl, bool bDisposeCurrChild)
        {
            //do not reload if already set
            if (childControl == camConfigControl)
                return;

            //avoid memory leaking
            if (bDisposeCurrChild && childControl != null)
            {
                childControl.Dispose();
                childControl = null;
            }
            this.Controls.Clear();

            if (camConfigControl != null)
            {
                childControl = camConfigControl;
                if (camConfigControl.Dock != DockStyle.Fill)
                    camConfigControl.Dock = DockStyle.Fill;
                Controls.Add(camConfigControl);
            }
        }


        #region VirtualTreeListData
        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // The tree cell shows the subclass's NodeName.
            info.CellData = NodeName;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            // Null children make every wizard page a leaf in the tree.
            info.Children = null;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            // Cancelling rejects any in-place edit of the node text.
            info.Cancel = true;
        }

        #endregion VirtualTreeListData

        #region IConfigTreeNode
        Guid nodeId = System.Guid.Empty;
        public Guid NodeId
        {
            get
            {
                // The id is created on the first read and stays the same for the life of the page.
                if (nodeId == Guid.Empty)
                    nodeId = System.Guid.NewGuid();
                return nodeId;
            }
        }

        public System.Drawing.Font GetNodeFont()
        {
            return ServerConfigTreeNode.DefaultFontSubChild;
        }

        public virtual int GetImageIndex()
        {
            return -1;
        }

        public virtual bool IsLoading
        {
            get { return false; }
        }

        public void UpdateBodyControl<T>(T control, Guid camConfigId) where T : WizardBase
        {
            // The body is swapped only when a container is attached, the control is not null, and
            // the container's ChangeControl<T> returns true for this id.
            if (bodyControlContainer != null && control != null &&
                bodyControlContainer.ChangeControl<T>(camConfigId))
            {
                bodyControlContainer.UpdateBodyControl(control, camConfigId);
            }
        }

        public void AttachBodyControlContainer(IBodyControlContainer container)
        {
            bodyControlContainer = container;
        }

        public System.Drawing.Color GetForeGround()
        {
            return System.Drawing.Color.Black;
        }

        public virtual string Tooltip
        {
            get { return null; }
        }

        public bool ShowNode
        {
            get { return true; }
        }

        #endregion IConfigTreeNode        

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "WizardBase";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Minimal concrete subclass with an empty node name and the Info control type, so WizardBase
    /// can be instantiated.
    /// </summary>
    public class WizardBaseDesigner : WizardBase
    {
        public WizardBaseDesigner()
        {
        }

        protected override string NodeName
        {
            get { return ""; }
        }

        public override CamConfigControlType ControlType
        {
            get { return CamConfigControlType.Info; }
        }

        public override void OnClicked()
        {
        }
    }
}
