/*
 * Plain data holder pairing an expression Id with its Value.
 */
namespace StudioWebView.Model.Util
{
    using System.Xml.Serialization;

    public class ExprInfo
    {
        public string Value { get; set; }

        public string Id { get; set; }
    }
}
