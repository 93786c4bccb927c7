/*
 * Maps each widget kind to a fixed dotted type name, grouped into shapes, actions, data views,
 * library items, groups and dialogs. The class has no access modifier, so it is internal to its
 * assembly.
 */
namespace StudioWebView.Model.Util
{
    /// <summary>
    /// Represent all the widget types
    /// </summary>
    static class WidgetNamespaces
    {

        /// <summary>
        /// Each property has only a getter and returns the same literal on every call.
        /// </summary>
        public static string RECTANGLE { get { return "viewer.object.shape.Rectangle"; } }
        public static string ELLIPSE { get { return "viewer.object.shape.Ellipse"; } }
        public static string LINE { get { return "viewer.object.shape.Line"; } }
        public static string OPEN_POLIGON { get { return "viewer.object.shape.OpenPolygon"; } }
        public static string CLOSED_POLIGON { get { return "viewer.object.shape.ClosedPolygon"; } }
        public static string ROUNDED_RECTANGLE { get { return "viewer.object.shape.RoundedRectangle"; } }

        /// <summary>
        /// Interactive controls, from radio buttons to list boxes, sit under viewer.object.action.
        /// </summary>
        public static string RADIO_BUTTON { get { return "viewer.object.action.RadioButton"; } }

        public static string TEXT { get { return "viewer.object.action.Text"; } }
        public static string TEXT_BOX { get { return "viewer.object.action.TextBox"; } }
        public static string COMBOBOX { get { return "viewer.object.action.ComboBox"; } }
        public static string CHECKBOX { get { return "viewer.object.action.CheckBox"; } }
        public static string BUTTON { get { return "viewer.object.action.Button"; } }
        public static string PUSH_BUTTON { get { return "viewer.object.action.PushButton"; } }
        public static string LISTBOX { get { return "viewer.object.action.ListBox"; } }

        /// <summary>
        /// SmartMessage sits under action, while the trend, grid and alarm views use
        /// viewer.object.data.
        /// </summary>
        public static string SMART_MESSAGE { get { return "viewer.object.action.SmartMessage"; } }
        public static string TREND { get { return "viewer.object.data.Trend"; } }
        public static string GRID { get { return "viewer.object.data.Grid"; } }
        public static string ALARM_EVENT { get { return "viewer.object.data.AlarmEvent"; } }

        public static string LINKED_PICTURE { get { return "viewer.object.libraries.LinkedPicture"; } }

        /// <summary>
        /// Dialog sits under viewer.screens rather than viewer.object.
        /// </summary>
        public static string GROUP { get { return "viewer.object.Group"; } }
        public static string SCREEN_DIALOG { get { return "viewer.screens.Dialog"; } }
    }
}
