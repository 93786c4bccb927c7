namespace StudioWebView.Model.Actions
{
    using StudioWebView.Model.Util;

    /// <summary>
    /// A value a screen input sends back. Security is the level (an index into the session's
    /// SecurityLevels) the user needs.
    /// </summary>
    public abstract class ActionBase
    {
        public int Security { get; set; }

        public abstract ServiceResult Execute(SetValueData data);

        /// <summary>
        /// Takes the current value of one of the action's expressions; false when the id is not
        /// one of them.
        /// </summary>
        public abstract bool SetPropertyValue(string exprId, object value);
    }
}
