using System;
using StudioToolkitWrapper;

namespace StudioToolkitNet
{
    /// <summary>
    /// Delegate for handling tag changes
    /// </summary>
    /// <param name="sender">The event sender, type of StudioTag</param>
    /// <param name="e">Event info, type of StudioTagEventArgs</param>
    public delegate void StudioTagEventHandler(object sender, StudioTagEventArgs e);
}
