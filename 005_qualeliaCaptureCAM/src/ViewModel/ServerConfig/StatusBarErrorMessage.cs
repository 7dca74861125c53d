/*
 * Holds a status-bar message that cannot be changed after construction: a title, content text, the
 * action to take on double-click and a flag marking it as a warning. The two shorter constructors
 * chain to the four-argument one, defaulting the action to None and the warning flag to false.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig
{
    #region StatusBarErrorMessage
    public class StatusBarErrorMessage
    {
        public string Title { get; private set; }
        public string Content { get; private set; }
        public StatusBarErrorMessageDoubleClickAction DoubleClickAction { get; private set; }
        public bool IsWarning { get; private set; }

        public StatusBarErrorMessage(string title, string content)
            : this(title, content, StatusBarErrorMessageDoubleClickAction.None, false)
        { }
        public StatusBarErrorMessage(string title, string content, StatusBarErrorMessageDoubleClickAction doubleClickAction)
            : this(title, content, doubleClickAction, false)
        { }
        public StatusBarErrorMessage(string title, string content, StatusBarErrorMessageDoubleClickAction doubleClickAction, bool isWarning)
        {
            Title = title;
            Content = content;
            DoubleClickAction = doubleClickAction;
            IsWarning = isWarning;
        }
    }
    #endregion
}
