/*
 * Holds the tag an input writes to and the ids of the expressions that give its minimum and
 * maximum. SetPropertyValue keeps the latest value of each of those expressions. Execute checks
 * the sent value against them and then writes it through the session's StudioTag. The limits are
 * read only in Execute, so the range used is the one received last.
 */
namespace StudioWebView.Model.Actions
{
    using System;
    using System.Globalization;
    using System.Web;
    using StudioToolkitNet;
    using StudioWebView.Model.Util;

    /// <summary>
    /// Writes an input's value to its tag, within the range given by the current values of its
    /// min and max expressions.
    /// </summary>
    public class SetValueAction : ActionBase
    {
        private string _tagName;
        private string _minId;
        private string _maxId;
        private object _min;
        private object _max;

        public SetValueAction(string tagName)
        {
            _tagName = tagName;
        }

        public void AddMinId(string id)
        {
            _minId = id;
        }

        public void AddMaxId(string id)
        {
            _maxId = id;
        }

        public override bool SetPropertyValue(string exprId, object value)
        {
            // A null exprId matches a min or max id that AddMinId or AddMaxId never set, since
            // null equals null. The min is tested first, so an id used for both limits sets only
            // _min.
            if (exprId == _minId)
                _min = value;
            else if (exprId == _maxId)
                _max = value;
            else
                return false;
            return true;
        }

        private static double? Limit(object limit)
        {
            double bound;
            // A limit that is null or not an invariant-culture number gives null, which turns that
            // bound off. For example, "10" gives 10 and "abc" gives no bound.
            if (limit != null && double.TryParse(limit.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out bound))
                return bound;
            return null;
        }

        public override ServiceResult Execute(SetValueData data)
        {
            double value;
            double? min = Limit(_min);
            double? max = Limit(_max);
            // A value that does not parse is not range-checked. With min 0 and max 100, "150" is
            // refused with code 1, while "150x" goes on to the tag.
            if (double.TryParse(data.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                && ((min.HasValue && value < min.Value) || (max.HasValue && value > max.Value)))
            {
                return new ServiceResult(1, "The value is out of range", false);
            }
            HttpContext context = HttpContext.Current;
            StudioTag studioTag = context.Session["StudioTag"] as StudioTag;
            // The raw text is written, not the parsed double, along with the session's user and
            // the client's REMOTE_HOST.
            studioTag.Write(_tagName, data.Value, context.Session["User"] as string, context.Request.ServerVariables["REMOTE_HOST"]);
            return new ServiceResult(0, "", true);
        }
    }
}
