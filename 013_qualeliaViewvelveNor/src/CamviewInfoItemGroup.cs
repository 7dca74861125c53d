using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using qualelia.CaptureCAM;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// grouped ribbon items, whose visibility can be switched
    /// Group displays information about currently displayed camera.
    /// </summary>
    internal class CamviewInfoItemGroup : CamviewRibbonItemGroup
    {
        /// <summary>
        /// Captions for all CamViewItems
        /// </summary>
        private string[] captions;

        /// <summary>
        /// constructor for CamView info item group
        /// </summary>
        /// <param name="ribbonProvider"></param>
        /// <param name="parent"></param>
        /// <param name="barItemId"></param>
        /// <param name="caption"></param>
        /// <param name="addSeparator"></param>
        public CamviewInfoItemGroup(ICamViewRibbonProvider ribbonProvider, ICamViewRibbonItem parent, int barItemId, string caption, bool addSeparator)
            : base(ribbonProvider, parent, barItemId, caption, addSeparator, 
            true, 
            true)
        {
            InitRibbon();
        }

        /// <summary>
        /// Initializes the Ribbon Elements
        /// </summary>
        private void InitRibbon()
        {
            //create Captions
            int end = 6;
            InitCaptions(end);

            //create CheckItems
            for (int i = 0; i < end; i++)
            {
                // The item index equals the enum value, which SetValue and GetValue rely on when
                // they cast CamViewItems to int.
                AddItem(i, captions[i]);
            }
            //add Check Items to Ribbon and set visibility
            CreateInRibbon();
        }

        /// <summary>
        /// creates all the captions for the items in the info group
        /// </summary>
        /// <param name="end"></param>
        private void InitCaptions(int end)
        {
            this.captions = new string[end];
            for (int i = 0; i < end; i++)
            {
                // Casting the loop index to the enum assumes CamViewItems values run 0 to 5 with
                // no gaps. For example, index 2 gets the TimeStamp caption.
                captions[i] = GetCaption((CamViewItems)i);
            }
            
        }

        /// <summary>
        /// creates the caption for the CamView item
        /// </summary>
        /// <param name="item"></param>
        private string GetCaption(CamViewItems item)
        {
            switch (item)
            {
                case CamViewItems.Name:
                    return Resources.Name;
                case CamViewItems.PlayMode:
                    return Resources.Playmode;
                case CamViewItems.TimeStamp:
                    return Resources.Timestamp;
                case CamViewItems.PlaySpeed:
                    return Resources.PlaySpeed;
                case CamViewItems.KeyFrames:
                    return Resources.KeyFrames;
                case CamViewItems.Recording:
                    return Resources.Recording;
                // Any value outside the six known items gets an empty caption rather than an
                // exception.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// set item state
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isChecked"></param>
        public void SetValue(CamViewItems item, bool isChecked)
        {
            // The enum value is used directly as the item index, so the enum order must stay the
            // same as the order in which the items were added.
            SetCheckedState((int)item, isChecked);
        }

        /// <summary>
        /// gets the items state
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool? GetValue(CamViewItems item)
        {
            return GetCheckedState((int)item);
        }
    }
}
