/*
 * Holds one row of the button mapping: the physical button, the assigned action key and, for
 * keypad buttons, the zone name and display index. The constructor fetches the shared button
 * instance and group from AxisButtonDataFactory and decides visibility once. ButtonData,
 * ButtonAction and GroupName raise PropertyChanged only when the new value differs.
 */
using System.ComponentModel;
using qualelia.View.velveNor.Axis.ControlBoard;

namespace qualelia.View.velveNor.Dialogs.DialogData
{
    /// <summary>
    /// contains the button data (button identifier and source device) and 
    /// the assigned action which should be triggered by an input
    /// </summary>
    public class AxisButtonMappingData : INotifyPropertyChanged
    {
        private IAxisButtonData buttonData;
        public IAxisButtonData ButtonData
        {
            get { return buttonData; }
            set
            {
                // Both sides are typed as the interface, so this is a reference comparison.
                if (buttonData != value)
                {
                    buttonData = value;
                    RaisePropertyChanged("ButtonData");
                }
            }
        }

        private AxisButtonActionKey actionKey;
        public AxisButtonActionKey ButtonAction
        {
            get { return actionKey; }
            set
            {
                // Uses AxisButtonActionKey's operator, which compares key ids, so assigning a
                // different instance with the same id keeps the old instance and raises no event.
                if (actionKey != value)
                {
                    actionKey = value;
                    RaisePropertyChanged("ButtonAction");
                }
            }
        }

        // only used by keypad buttons
        private int showIndex = -1;
        private string groupName = string.Empty;

        public string GroupName
        {
            get { return groupName; }
            set
            {
                if (groupName != value)
                {
                    groupName = value;
                    RaisePropertyChanged("GroupName");
                }
            }
        }

        /// <summary>
        /// Read-only; set only through the out argument in the constructor, so it never raises
        /// PropertyChanged.
        /// </summary>
        public int GroupShowIndex
        {
            get { return showIndex; }
        }

        public bool IsVisible { get; private set; }

        public AxisButtonMappingData(AxisDevices deviceInfo, int buttonIndex, AxisButtonActionKey key, bool bUseNumericPredefinedConfigs)
        {
            ButtonData = AxisButtonDataFactory.CreateOrGet(deviceInfo, buttonIndex);
            // showIndex is filled directly through the out parameter; it stays -1 for jog dial
            // buttons and for keypad indexes outside the zones.
            GroupName = AxisButtonDataFactory.GetButtonGroupName(deviceInfo, buttonIndex, out showIndex);
            ButtonAction = key;
            // Hidden only for keypad buttons that IsNumeric accepts while predefined numeric
            // configs are in use; every jog dial button is visible.
            IsVisible = (deviceInfo != AxisDevices.Keypad) || (!(AxisKeypadWorker.IsNumeric(buttonIndex) && bUseNumericPredefinedConfigs));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propname)
        {
            // The constructor's setter calls run before any handler can be attached, so they
            // notify no one.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }
    }
}
