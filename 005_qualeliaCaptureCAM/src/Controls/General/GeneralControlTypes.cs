/*
 * Option enums for general controls: annotation-to-label policy, bar label position, on/off switch
 * image index and toggle drawing style.
 */
namespace qualelia.CaptureCAM.Controls.General
{
    public enum AnnotationToLabelKind
    {
        Never = 0,
        Always = 1,
        BestFit = 2
    }

    public enum LabelPosition
    {
        BelowBar = 0,
        InsideBar = 1
    }

    enum SwitchImageIndex
    {
        Off = 0,
        On = 1
    }

    public enum ToggleStyle
    {
        Default = 0,
        CustomImage = 1,
        Rectangle = 2
    }
}
