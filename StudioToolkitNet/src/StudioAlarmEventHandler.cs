namespace StudioToolkitNet
{
    /// <summary>
    /// Event handler for new acknowledged alarms
    /// </summary>
    /// <param name="sender">The event sender, type of StudioAlarm</param>
    /// <param name="e">Event info, type of StudioAlarmEventArgs</param>
    public delegate void StudioAlarmEventHandler(object sender, StudioAlarmEventArgs e);
}
