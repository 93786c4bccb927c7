using System;

namespace StudioToolkitNet
{
    /// <summary>
    /// Delegate for handling Triggered events
    /// </summary>
    /// <param name="sender">The event sender, type of StudioComputedExpression</param>
    /// <param name="e">Event info, type of StudioExpressionEventArgs</param>
    public delegate void StudioExpressionEventHandler(object sender, StudioExpressionEventArgs e);
}
