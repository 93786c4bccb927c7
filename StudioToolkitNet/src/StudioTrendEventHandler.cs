using System;

namespace StudioToolkitNet
{
    /// <summary>
    /// Delegate for handling Request Completed events
    /// </summary>
    /// <param name="sender">The event sender, type of StudioTrend</param>
    /// <param name="e">Event info, type of StudioTrendEventArgs</param>
    public delegate void StudioTrendEventHandler(object sender, StudioTrendEventArgs e);
}
