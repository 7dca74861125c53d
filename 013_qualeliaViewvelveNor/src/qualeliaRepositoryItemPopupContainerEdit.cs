/*
 * Registers a custom DevExpress popup container editor under the name
 * "qualeliaPopupContainerEdit". The registration ties together the editor control, its repository
 * item, the view-info type and a painter. Both static constructors call the same registration
 * method, so registration happens whichever of the two types is used first. The painter replaces
 * the normal text drawing: it reads the edit value as a ButtonActionClass and draws an icon for
 * its action, followed by the action's display text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using Properties = qualelia.View.velveNor.Properties;
using qualelia.CaptureCAM;

namespace qualelia.View.velveNor
{
    [UserRepositoryItem("repositoryibaRepositoryItemPopupContainerEdit")]
    internal class qualeliaRepositoryItemPopupContainerEdit : RepositoryItemPopupContainerEdit
    {
        public const string CustomEditName = "qualeliaPopupContainerEdit";
        static qualeliaRepositoryItemPopupContainerEdit()
        {
            RegisteribaRepositoryItemPopupContainerEdit();
        }

        public static void RegisteribaRepositoryItemPopupContainerEdit()
        {
            // One painter instance is created here and handed to the registration. The last
            // argument supplies accessibility support for a popup editor.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName, typeof(qualeliaPopupContainerEdit), typeof(qualeliaRepositoryItemPopupContainerEdit),
            typeof(DevExpress.XtraEditors.ViewInfo.PopupBaseEditViewInfo), new qualeliaItemPopupContainerEditPainter(), false,
            EditImageIndexes.PopupContainerEdit, typeof(DevExpress.Accessibility.PopupEditAccessible)));
        }

        /// <summary>
        /// This name must match the one used at registration so that DevExpress resolves this item
        /// to the registered editor and painter.
        /// </summary>
        public override string EditorTypeName
        {
            get { return CustomEditName; }
        }
    }

    internal class qualeliaPopupContainerEdit : PopupContainerEdit
    {
        static qualeliaPopupContainerEdit()
        {
            qualeliaRepositoryItemPopupContainerEdit.RegisteribaRepositoryItemPopupContainerEdit();
        }

        public override string EditorTypeName
        {
            get { return qualeliaRepositoryItemPopupContainerEdit.CustomEditName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new qualeliaRepositoryItemPopupContainerEdit Properties
        {
            // The cast yields null if the base properties are not this custom repository item
            // type.
            get { return base.Properties as qualeliaRepositoryItemPopupContainerEdit; }
        }

        protected override void UpdateDisplayText()
        {
            base.UpdateDisplayText();
        }
    }

    internal class qualeliaItemPopupContainerEditPainter : ButtonEditPainter
    {
        /// <summary>
        /// The images are indexed by the action's numeric value, in the same order as the localized
        /// names in ButtonActionClass. The last two actions share the small camera image.
        /// </summary>
        private Image[] images = new Image[]
            {
                Properties.Resources.img_forbidden, Properties.Resources.map_pin,
                Properties.Resources.arrow_left, Properties.Resources.arrow_right,
                Properties.Resources.arrow_up, Properties.Resources.arrow_down,
                CamviewRibbonButtonImages.GetLargeImage(CamviewRibbonButtonImageIndex.zoomin),
                CamviewRibbonButtonImages.GetLargeImage(CamviewRibbonButtonImageIndex.zoomout),
                Properties.Resources.cam_small, Properties.Resources.cam_small
            };

        protected override void DrawText(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info)
        {
            DevExpress.XtraEditors.ViewInfo.PopupBaseEditViewInfo vi = info.ViewInfo as DevExpress.XtraEditors.ViewInfo.PopupBaseEditViewInfo;
            if (vi == null)
                return;

            var content = vi.EditValue as ButtonActionClass;

            var text = content == null ? Properties.Resources.PTZ_JoystickAction_None : content.ToString();
            // A missing value shows the forbidden icon. An action beyond the array falls back to
            // the first image, matching the None fallback for the text.
            Image img = content == null ? Properties.Resources.img_forbidden : ((int)content.Action < images.Length ? images[(int)content.Action] : images[0]);

            Rectangle r = vi.ContentRect;
            Point pt = vi.ContentRect.Location;

            // The content area is filled with white first so that earlier text or icons do not
            // show through.
            info.Graphics.FillRectangle(Brushes.White, r);

            if (img != null)
            {
                // The icon is inset 1 pixel and centered vertically. With a content height of 20
                // and an icon height of 16, it is drawn 2 pixels down. The text rectangle then
                // starts 2 pixels past the icon and keeps its original right edge.
                pt = new Point(pt.X + 1, pt.Y + (r.Height - img.Height) / 2);
                int nRight = r.Right;
                r.X = pt.X + img.Width + 2;
                r.Width = nRight - r.X;
                info.Graphics.DrawImage(img, pt.X, pt.Y, img.Width, img.Height);
            }

            // The text is drawn in the remaining rectangle, or in the full content area when no
            // image is available.
            vi.Appearance.DrawString(info.Cache, text, r);
        }
    }
}
