namespace qualelia.Capture
{
    /// <summary>
    /// Level of a message reported through IWCFValidationCallback.
    /// </summary>
    public enum WCFValidationMessageType
    {
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}
