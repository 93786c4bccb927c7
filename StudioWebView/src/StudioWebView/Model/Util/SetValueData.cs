/*
 * Plain data holder carrying an Id and the Value to set for it.
 */
namespace StudioWebView.Model.Util
{
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Web;

    public class SetValueData
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }
}
