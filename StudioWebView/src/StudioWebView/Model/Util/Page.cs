namespace StudioWebView.Model.Util
{
    /// <summary>
    /// Represnets the value of each page.
    /// </summary>
    public enum Page
    {
        // Menu page
        Menu,

        // Trend page
        Trend,

        // Alarm page
        Alarm,

        // Tag page
        Tags,

        // Screen page
        Screen
    }
}
