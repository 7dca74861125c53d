/*
 * Base for camera settings pages that fit in one editor table. It adds the table, names the
 * control after its concrete type and implements ICameraConfig as a single page without
 * categories.
 */
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    /// <summary>
    /// A camera settings page of one category (as PicoloAnalogControl): its editors in a table.
    /// </summary>
    public abstract class PlainCameraConfigControl : BaseQualeliaDxControl, ICameraConfig, IEditable
    {
        /// <summary>
        /// Subclass constructors fill this table after the base constructor has already added it to
        /// Controls.
        /// </summary>
        protected readonly EditorTable Table = new EditorTable();

        protected PlainCameraConfigControl()
        {
            Name = GetType().Name;
            Controls.Add(Table);
        }

        public abstract bool ReadOnly { get; }

        #region ICameraConfig Implementation
        public CameraSourceCategory[] Categories
        {
            get { return null; }
        }

        /// <summary>
        /// Moving forward always succeeds and passes the same index to the callback; a null
        /// callback is skipped.
        /// </summary>
        public bool ShowNextCategory(int catIndex, ShowCategoryDelegate callback)
        {
            if (callback != null)
                callback(catIndex);

            return true;
        }

        /// <summary>
        /// There is no previous category, so moving back always fails.
        /// </summary>
        public bool ShowPrevCategory(int catIndex, ShowCategoryDelegate callback)
        {
            return false;
        }

        public void ShowFirstCategory()
        {
        }

        public virtual void RefreshAfterApply()
        {
        }

        public virtual void ShownStateChanged(bool isShown)
        {
        }
        #endregion
    }
}
