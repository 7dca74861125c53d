namespace qualelia.Utility.Components
{
    /// <summary>
    /// Represents a method that will handle the DoWork event of a qualeliaBackgroundWorker.
    /// </summary>
    public delegate void qualeliaDoWorkEventHandler(object sender, qualeliaDoWorkEventArgs e);

    /// <summary>
    /// Represents a method that will handle the ProgressChanged event of a qualeliaBackgroundWorker.
    /// </summary>
    public delegate void qualeliaProgressChangedEventHandler(object sender, qualeliaProgressChangedEventArgs e);

    /// <summary>
    /// Represents the method that will handle the RunWorkerCompleted event of a qualeliaBackgroundWorker.
    /// </summary>
    public delegate void qualeliaRunWorkerCompletedEventHandler(object sender, qualeliaRunWorkerCompletedEventArgs e);
}
