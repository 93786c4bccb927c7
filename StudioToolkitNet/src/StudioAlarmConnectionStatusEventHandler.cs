namespace StudioToolkitNet
{
    /// <summary>
    /// Event handler for connection status changes
    /// </summary>
    /// <param name="sender">The event sender, type of StudioAlarm</param>
    /// <param name="e">Event info, type of StudioAlarmConnectionStatusArgs</param>
    public delegate void StudioAlarmConnectionStatusEventHandler(object sender, StudioAlarmConnectionStatusArgs e);
}
