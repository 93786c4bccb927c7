/*
 * Turns a screen definition file into an HTML fragment of nested div elements for Dojo widgets,
 * and tracks the live data that fragment depends on. The constructor loads and schema-validates
 * the file, then walks its nodes by schema type name. Each widget becomes a child div whose
 * properties are attributes written as JavaScript-style literals. While values are converted,
 * every expression and tag is subscribed and registered, and its id is appended to the node's own
 * text. Action parsers then read those ids back from the same nodes, so they must run after the
 * node's children are converted. UpdateExpressionValue later routes values to the recorded
 * actions, and Dispose unsubscribes everything.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Web;

using StudioToolkitNet;
using StudioToolkitWrapper;
using StudioWebView.Model.Actions;

namespace StudioWebView.Model.Util
{
   /// <summary>
   /// Holds the HTML document for one named screen, together with the subscriptions, commands and
   /// set-value actions created while building it.
   /// </summary>
   public class ScreenData : ModelBase, IDisposable
   {
      /// <summary>
      /// Shared by every instance and read and written only inside a lock on typeof(ScreenData) in
      /// CreateAnimation. It wraps back to 0 after Int64.MaxValue, so command ids stay unique
      /// across screens until it wraps.
      /// </summary>
      private static long _commandIdCount = 0;
      /// <summary>
      /// ParseExpression joins a node's original text and its expression id with this character.
      /// The action parsers split on it and expect the original value at index 0 and the id at
      /// index 1.
      /// </summary>
      private const char _separator = (char)9834; // eigth note character separator   

      /// <summary>
      /// Static, so every ScreenData shares one value; the property below is the only way it is
      /// read or set in this class.
      /// </summary>
      private static string _dataServerIpAddress = "127.0.0.1";
      private static int    _tcpPort = 1234;

      /// <summary>
      /// Owner document for every element and attribute this class creates. ParseScreen appends a
      /// single root div to it, and it stays empty when RequestScreen returns null.
      /// </summary>
      private XmlDocument              _htmlDoc;
      private string                   _screenName;

      /// <summary>
      /// Keys are PREFIX_DYN_EXPR plus screen name plus the id returned by Subscribe, or
      /// PREFIX_TAG_EXPR plus the tag name. An entry starts false and becomes true only when an
      /// action parser uses it as a min or max. UpdateExpressionValue forwards values only for true
      /// entries, and Dispose picks the unsubscribe call from the key's prefix.
      /// </summary>
      private Dictionary<string, bool> _expressions;
      /// <summary>
      /// The keys are the string ids generated in CreateAnimation, so GetCommand looks them up with
      /// a string even though the key type is object.
      /// </summary>
      private Dictionary<object, StudioScreen.CommandType>  _studioCommands;
      /// <summary>
      /// Keyed by the expression id taken from the second field of a separator-joined tag value.
      /// The first action registered for an id is the one kept.
      /// </summary>
      private Dictionary<string, ActionBase>       _actions;
      

      /// <summary>
      /// Both references are checked for null in the constructor. They are used for every subscribe
      /// and unsubscribe call, so they must outlive this object until Dispose has run.
      /// </summary>
      private StudioExpression _studioExpression;
      private StudioTag        _studioTag;
      /// <summary>
      /// Filled from Screen/Attributes/Security in ParseScreen. It keeps its default of 0 if the
      /// screen file could not be read.
      /// </summary>
      private int              _security;

      #region Accessors
      public static int TcpPort
      {
         get
         { return _tcpPort; }
         set
         { _tcpPort = value; }
      }

      public static string DataServerIpAddress
      {
         get
         { return _dataServerIpAddress; }
         set
         { _dataServerIpAddress = value; }
      }

      /// <summary>
      /// Holds the generated fragment after construction: one root div carrying the screen
      /// attributes, with widget divs inside it.
      /// </summary>
      public XmlDocument HtmlDoc
      {
         get
         { return _htmlDoc; }
      }

      /// <summary>
      /// Starts as the screen's Security attribute. The setter overwrites it without touching the
      /// per-action Security values set by the action parsers.
      /// </summary>
      public int Security
      {
         get { return _security; }
         set
         {
            _security = value;
         }
      }

      /// <summary>
      /// Undoes the subscriptions made by ParseExpression, then releases the dictionaries. A second
      /// call does nothing, because every field is null by then. After disposal, GetCommand and
      /// GetAction throw their "interface is null" errors and UpdateExpressionValue returns at
      /// once.
      /// </summary>
      public void Dispose()
      {
         String exprName = null;

         if (_expressions != null)
         {

            foreach (string exprId in _expressions.Keys)
            {
               // TAGS
               if (exprId.IndexOf(StudioTag.PREFIX_TAG_EXPR)>=0)
               {
                  // Replace removes every occurrence of the prefix, not just the leading one. For
                  // example, the key PREFIX_TAG_EXPR + "Tank1" yields "Tank1", the same name
                  // ParseExpression subscribed with true.
                  exprName = exprId.Replace (StudioTag.PREFIX_TAG_EXPR, "");

                  _studioTag.Subscribe(exprName, false);
               }
               // DYNAMICS
               else if (exprId.IndexOf(StudioExpression.PREFIX_DYN_EXPR + _screenName) >= 0)
               {
                  // Stripping the prefix and the screen name leaves the id that Subscribe returned
                  // when the expression was registered. That id is handed back with false.
                  exprName = exprId.Replace (StudioExpression.PREFIX_DYN_EXPR + _screenName, "");
                  _studioExpression.Subscribe(exprName, ExprType.Expression, false);
               }
               else
               {
                  // Covers keys that match neither pattern, such as a dynamic key whose screen
                  // name differs. The whole key is passed as the expression text.
                  _studioExpression.Subscribe(exprId, ExprType.Expression, false);
               }

            }

            // Clearing and nulling the dictionary makes UpdateExpressionValue return early from
            // now on.
            _expressions.Clear();
            _expressions = null;
         }

         if (_studioCommands != null)
         {
            _studioCommands.Clear();
            _studioCommands = null;
         }

         if (_actions != null)
         {
            _actions.Clear();
            _actions = null;
         }
      }

      public string ScreenName
      {
         get { return _screenName; }
      }
      #endregion
      #region Properties
      #endregion
      #region Public methods
      /// <summary>
      /// appState and sessionState go to ModelBase, which supplies the _appState and _sessionState
      /// that RequestScreen uses to open its connection.
      /// </summary>
      public ScreenData(string name, StudioExpression studioExpression, StudioTag studioTag, HttpApplicationState appState, System.Web.SessionState.HttpSessionState sessionState)
         : base (appState, sessionState)
      {
         _studioTag         = studioTag;
         _studioExpression  = studioExpression;

         // The check fails before anything is subscribed, so a thrown constructor leaves no
         // subscriptions behind.
         if (_studioExpression == null || _studioTag == null)
         {
            throw new Exception("HTMLScreen: Internal error,  either Expression or Tag were not loaded!");
         }
         _htmlDoc = new XmlDocument();

         _expressions   = new Dictionary<string, bool>();
         _studioCommands= new Dictionary<object, StudioScreen.CommandType>();
         _actions       = new Dictionary<string, ActionBase>();
         // Must be set before ParseScreen, because both the file name and every dynamic expression
         // id are built from it.
         _screenName    = name;

         // The whole screen is parsed eagerly. File, decryption and schema errors surface here as
         // exceptions whose message starts with "HTMLScreen:".
         ParseScreen();
      }

      /// <summary>
      /// The commandId is the value CreateAnimation stored in the command node's "id" child, which
      /// also reaches the client inside the _animations attribute. An unknown id throws rather than
      /// returning null.
      /// </summary>
      public StudioScreen.CommandType GetCommand(string commandId)
      {
         if (_studioCommands == null)
         {
            throw new Exception("HTMLScreen: Internal error, command interface is null");
         }
         if (_studioCommands.Count == 0 || !_studioCommands.ContainsKey(commandId))
         {
            throw new Exception("HTMLScreen: Internal error, command not found");
         }
         return (StudioScreen.CommandType)_studioCommands[commandId];
      }

      /// <summary>
      /// The expressionId is the second field of a widget's separator-joined Tag value. An id with
      /// no registered action throws.
      /// </summary>
      public ActionBase GetAction(string expressionId)
      {
         if (_actions == null)
         {
            throw new Exception("HTMLScreen: Internal error, action interface is null");
         }
         if (_actions.Count == 0 || !_actions.ContainsKey(expressionId))
         {
            throw new Exception("HTMLScreen: Internal error, action not found");
         }
         return _actions[expressionId];
      }

      /// <summary>
      /// The id must not carry a prefix. The dynamic form is tried first, then the tag form, and
      /// anything else is ignored. For a dynamic expression the caller passes the screen name
      /// followed by the Subscribe id, because that is what follows PREFIX_DYN_EXPR in the key.
      /// </summary>
      public void UpdateExpressionValue(string id, object value)
      {
         if (_expressions == null)
         {
            return;
         }
         if (_expressions.ContainsKey(StudioExpression.PREFIX_DYN_EXPR + id))
         {
            id = StudioExpression.PREFIX_DYN_EXPR + id;
            // Entries still marked false were never claimed as a min or max by an action parser,
            // so their values are dropped here.
            if (_expressions[id] == false)
               return;
         }
         else if (_expressions.ContainsKey(StudioTag.PREFIX_TAG_EXPR + id))
         {
            id = StudioTag.PREFIX_TAG_EXPR + id;
            if (_expressions[id] == false)
               return;
         }
         else
            return;

         // The prefixed id is offered to the actions in dictionary order. The loop stops at the
         // first action whose SetPropertyValue reports that it took the value, so one value
         // updates at most one action.
         foreach (string actionId in _actions.Keys)
         {
            if (_actions[actionId].SetPropertyValue(id, value))
               break;
         }
      }
      #endregion
      #region Private methods
      /// <summary>
      /// A null document leaves _htmlDoc without a root and the dictionaries untouched. Otherwise
      /// the dictionaries are cleared first, so a reparse would not keep stale ids. The file must
      /// contain Screen/Attributes/Security and Screen/ObjectsList, because the chained lookups
      /// below assume them.
      /// </summary>
      private void ParseScreen()
      {
         XmlDocument xmlDoc = this.RequestScreen(_screenName);

         if (xmlDoc == null)
         {
            return;
         }

         _expressions.Clear();
         _studioCommands.Clear();
         _actions.Clear();

         XmlNode divNode        = _htmlDoc.CreateElement("div");
         XmlNode screenNode     = xmlDoc.SelectSingleNode ("Screen");

         // The Security text must be an integer; anything else makes Convert.ToInt32 throw a
         // FormatException.
         _security = Convert.ToInt32(screenNode.SelectSingleNode("Attributes").SelectSingleNode("Security").FirstChild.Value.ToString());

         // The screen's direct children are parsed first. That lets the Attributes node give the
         // root div its _attr, data-dojo-type and screenName attributes before the widgets in
         // ObjectsList are added as child divs.
         XmlNode widgetsNode    = screenNode.SelectSingleNode ("ObjectsList");

         //ScreenAttributesNode
         this.ParseNodes(screenNode.ChildNodes, divNode);

         //ObjectsList 
         this.ParseNodes(widgetsNode.ChildNodes, divNode);
         
         // Besides the existing reason, an XmlElement with no children serializes as a
         // self-closing <div />. The empty text node forces a separate closing tag.
         if (divNode.ChildNodes.Count == 0)
         {
            divNode.AppendChild(_htmlDoc.CreateTextNode(""));   // dojo requires empty div null test
         }

         _htmlDoc.AppendChild(divNode);
      }

      /// <summary>
      /// Dispatches on the schema type names that validation in RequestScreen attaches, so every
      /// node passed in must carry a schema type. Widget types become child divs through the Create
      /// methods. Radio buttons, text boxes and check boxes then get ParseAction, after their
      /// children have been converted and their Tag text extended with ids. AnimationsList is
      /// matched by element name instead, and any other node becomes an attribute on the current
      /// div.
      /// </summary>
      private void ParseNodes(XmlNodeList xmlNodeList, XmlNode htmlDivNode)
      {
         XmlAttribute htmlAttribute;
         
         foreach (XmlNode node in xmlNodeList)
         {
            if (node.SchemaInfo.SchemaType.Name == "ScreenAttributesType")
            {
               this.CreateScreen(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "RectangleType")
            {
               this.CreateRectangle(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "EllipseType")
            {
               this.CreateEllipse(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "RadioButtonType")
            {
               this.CreateRadioButton(node, htmlDivNode);
               // This must come after CreateRadioButton, because that pass is what appends the
               // separator and expression id that ParseRadioButtonAction splits apart.
               this.ParseAction(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "LineType")
            {
               this.CreateLine(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "OpenPolygonType")
            {
               this.CreateOpenPolygon(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "ClosedPolygonType")
            {
               this.CreateClosedPolygon(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "RoundedRectangleType")
            {
               this.CreateRoundedRectangle(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "TextType")
            {
               this.CreateText(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "TextBoxType")
            {
               this.CreateTextBox(node, htmlDivNode);
               this.ParseAction(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "ComboBoxType")
            {
               this.CreateComboBox(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "ButtonType")
            {
               this.CreateButton(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "CheckBoxType")
            {
               this.CreateCheckBox(node, htmlDivNode);
               this.ParseAction(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "PushbuttonType")
            {
               this.CreatePushButton(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "ListBoxType")
            {
               this.CreateListBox(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "SmartMessageType")
            {
               this.CreateSmartMessage(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "TrendType")
            {
               this.CreateTrendType(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "GridType")
            {
               this.CreateGridType(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "AlarmEventType")
            {
               this.CreateAlarmEventType(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "LinkedPictureType")
            {
               this.CreateLinkedPictureType(node, htmlDivNode);
            }
            else if (node.SchemaInfo.SchemaType.Name == "GroupType" ||
                     node.SchemaInfo.SchemaType.Name == "SymbolType")
            {
               // Groups and symbols share one handler, which recurses into their ObjectsList so
               // their members nest inside the group div.
               this.CreateGroup(node, htmlDivNode);
            }
            #region Animation Types
            else if (node.Name == "AnimationsList")
            {
               // Animations get no div of their own. Each one is folded into the current div's
               // _animations attribute, and commands and actions are registered along the way.
               CreateAnimation(node, htmlDivNode);
            }
            #endregion
            else
            {
               // The name is camel-cased, so an element Left holding 12 with an integer type
               // becomes left="12". String-typed values arrive already wrapped in single quotes.
               htmlAttribute       = _htmlDoc.CreateAttribute(ToCamel(node.Name));
               htmlAttribute.Value = this.ParseAttribute(node);
               htmlDivNode.Attributes.Append(htmlAttribute);
            }
         }
      }

      /// <summary>
      /// Builds one fragment of the form 'name':{...} and adds it to the div's _animations object.
      /// The name is the schema type with every "Type" removed, so AnimationColorType gives
      /// 'animationColor':{}. Each member is inserted just before the final closing brace. For
      /// example, a first child Tag holding 'x' turns the fragment into
      /// 'animationColor':{'tag':'x'}.
      /// </summary>
      private void ParseAnimation(XmlNode node, XmlNode htmlDomNode)
      {
         XmlAttribute htmlAttribute = null;
         string htmlAttrName = null;
         bool firstItem = true;
         bool bHandled = false;

         if (node == null)
            return;

         // An existing attribute is reused, so several animations on the same div gather into one
         // object.
         htmlAttribute = htmlDomNode.Attributes["_animations"];

         if (htmlAttribute == null)
         {
            htmlAttribute = _htmlDoc.CreateAttribute("_animations");
            // The attribute always holds at least "{}" from here on. That means the final step
            // always takes its first branch.
            htmlAttribute.Value = "{}";
            htmlDomNode.Attributes.Append(htmlAttribute);            
         }
         #region Animation processing

         htmlAttrName = "'" + ToCamel(node.SchemaInfo.SchemaType.Name.Replace("Type", "")) + "':{}";       // remove "Type"; must not be "Animation"

         foreach (XmlNode childNode in node.ChildNodes)
         {
            // This is the text of a simple element, or null when the first child is an element.
            // The null case means the child has nested content and is handled in the else branch.
            object nodeValue = childNode.FirstChild != null ? childNode.FirstChild.Value : childNode.Value;
            bHandled = false;
            if (nodeValue != null)
            {
               string value = this.ParseAttribute(childNode);
               if (firstItem == true)
               {
                  // htmlAttrName always ends with '}', so inserting at Length - 1 places the entry
                  // just before that brace. Math.Max only matters for an empty string.
                  htmlAttrName = htmlAttrName.Insert(Math.Max(0, htmlAttrName.Length - 1), "'" + ToCamel(childNode.Name) + "':" + value);
                  firstItem = false;
               }
               else
               {
                  htmlAttrName = htmlAttrName.Insert(Math.Max(0, htmlAttrName.Length - 1), ",'" + ToCamel(childNode.Name) + "':" + value);
               }
            }
            else
            {
               string subTagJSon = null;
               bool firstSubItem = true;

               // For color animations, the Limits list becomes a colors array with one object per
               // limit whose ChangeLimit has text. The key colors is written without quotes,
               // unlike the other keys.
               if (node.SchemaInfo.SchemaType.Name == "AnimationColorType" && childNode.Name == "Limits")
               {
                  // new format, colors, don't create the limits there.
                 bHandled = true;

                  foreach (XmlNode limit in childNode)
                  {
                     if (limit["ChangeLimit"] != null && limit["ChangeLimit"].FirstChild != null && 
                         limit["ChangeLimit"].FirstChild.Value != null && limit["ChangeLimit"].FirstChild.Value.Length > 0)
                     {
                        // empty colors json.
                        if (htmlAttrName.IndexOf("colors") < 0)
                        {
                           if (firstItem == true)
                           {
                              htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, "colors:[]");
                              firstItem = false;
                           }
                           else
                           {
                              htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, ",colors:[]");
                           }
                        }

                        // Each item is inserted before the trailing space added after the previous
                        // one. Because firstSubItem is shared by all limits in this list, every
                        // limit after the first starts with a comma; the Replace calls below
                        // remove it.
                        subTagJSon = "";
                  
                        foreach (XmlNode item in limit.ChildNodes)
                        {
                           string value = ParseAttribute(item);
                           if (firstSubItem == true)
                           {
                              subTagJSon = subTagJSon.Insert(Math.Max(0, subTagJSon.Length - 1), "'" + ToCamel(item.Name) + "':" + value);
                              firstSubItem = false;
                           }
                           else
                           {
                              subTagJSon = subTagJSon.Insert(Math.Max(0, subTagJSon.Length - 1), ",'" + ToCamel(item.Name) + "':" + value);
                           }
                           subTagJSon += " ";
                        }
                     
                        if (subTagJSon.Length > 0)
                        {
                           // Each limit is inserted right after "colors:[", so later limits come
                           // first. Two limits A and B produce colors:[{,B },{A },]. The next
                           // lines rewrite that to colors:[{B },{A }].
                           int insertPos = htmlAttrName.IndexOf("colors:[") + "colors:[".Length;
                           htmlAttrName = htmlAttrName.Insert(insertPos, "{" + subTagJSon + "},");
                        }
                     }
                  }
                  htmlAttrName = htmlAttrName.Replace("colors:[{,", "colors:[{");
                  htmlAttrName = htmlAttrName.Replace("},{,", "},{");
                  int colorsPos = htmlAttrName.IndexOf("colors:[");
                  if (colorsPos > -1)
                  {
                     // The first ']' after "colors:[" is taken as the end of the array, and a
                     // comma just before it is removed.
                     colorsPos = htmlAttrName.IndexOf(']', colorsPos);
                     if (htmlAttrName[colorsPos-1] == ',' )
                        htmlAttrName = htmlAttrName.Remove(colorsPos-1, 1);
                  }
               }
               // since we ignore ColorEx, we make it work as if it was a <limits>
               else if (childNode.SchemaInfo.SchemaType != null && childNode.SchemaInfo.SchemaType.Name == "ColorExType")
               {
                  // A ColorEx child becomes name:{...} through ToJsonEx, again with an unquoted
                  // key.
                  string htmlSubAttrName = ToCamel(childNode.Name) + ":" + ColorEx2RGB(childNode);
                  if (firstItem == true)
                  {
                     htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, htmlSubAttrName);
                     firstItem = false;
                  }
                  else
                  {
                     htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, "," + htmlSubAttrName);
                  }
               }
               else if (childNode.SchemaInfo.SchemaType != null && childNode.SchemaInfo.SchemaType.Name == "ColorType")
               {
                  string htmlSubAttrName = ToCamel(childNode.Name) + ":" + Color2RGB(childNode);
                  if (firstItem == true)
                  {
                     htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, htmlSubAttrName);
                     firstItem = false;
                  }
                  else
                  {
                     htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, "," + htmlSubAttrName);
                  }
               }
               else if (childNode.ChildNodes.Count > 0 && bHandled == false)
               {
                  // Other nested children become a nested object built the same way. Item children
                  // without text are skipped.
                  subTagJSon   = "'" + ToCamel(childNode.Name) + "':{}";
                  
                  foreach (XmlNode item in childNode.ChildNodes)
                  {
                     object itemValue = item.FirstChild != null ? item.FirstChild.Value : item.Value;

                     if (itemValue == null)
                        continue;

                     string value = ParseAttribute(item);
                     if (firstSubItem == true)
                     {
                        subTagJSon = subTagJSon.Insert(Math.Max(0, subTagJSon.Length - 1), "'" + ToCamel(item.Name) + "':" + value);
                        firstSubItem = false;
                     }
                     else
                     {
                        subTagJSon = subTagJSon.Insert(Math.Max(0, subTagJSon.Length - 1), ",'" + ToCamel(item.Name) + "':" + value);
                     }
                     subTagJSon += " ";
                  }
                  
                  // An empty shell 'name':{} is exactly Name.Length + 5 characters long, since
                  // ToCamel keeps the length. Requiring more than Name.Length + 6 drops a child
                  // with no usable items. For example, 'text':{} is 9 characters, which is not
                  // more than 10.
                  if (subTagJSon.Length > (childNode.Name.Length + 6 )) // "text":{}
                  {
                     if (firstItem == true)
                     {
                        htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, subTagJSon);
                        firstItem = false;
                     }
                     else
                     {
                        htmlAttrName = htmlAttrName.Insert(htmlAttrName.Length - 1, "," + subTagJSon);
                     }
                  }
               }
            }
         }

         // Since Value is at least "{}", the fragment always goes right after the opening brace,
         // followed by a comma. Two animations X then Y give {Y,X,}, with the newest first.
         if (htmlAttribute.Value.Length > 0)
         {
            htmlAttribute.Value = htmlAttribute.Value.Insert(1, htmlAttrName + ",");            
         }
         else
         {
            htmlAttribute.Value = htmlAttribute.Value.Insert(1, htmlAttrName);
         }
         #endregion
      }

      /// <summary>
      /// Returns a JavaScript-style literal for one property node. Expression and tag nodes give
      /// their quoted id, structured types give nested objects, booleans give "1" or "0", integers
      /// stay bare, and strings and bytes are single-quoted. Other typed nodes go through ToJson,
      /// and nodes without schema information are quoted as raw text.
      /// </summary>
      private string ParseAttribute(XmlNode node)
      {
         if (node == null)
            return null;

         object value  = node.FirstChild != null ? node.FirstChild.Value : node.Value;
         object result = null;

         //try to parse EXPRESSION, STRING EXPRESSION
         result  = ParseExpression(node);

         if (result != null)
            return result.ToString();
         #region Special Cases
         else if (node.SchemaInfo != null && node.SchemaInfo.SchemaType != null)
         {
            if (node.SchemaInfo.SchemaType.Name == "ColorExType")
            {
               return this.ColorEx2RGB(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "ColorType")
            {
               return this.Color2RGB(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "BorderType")
            {
               return this.BorderParser(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "PenType")
            {
               return this.PenParser(node);
            }
            else if (node.SchemaInfo.SchemaType.Name == "FontType")
            {
               return this.FontParser(node);
            }
            else if (node.SchemaInfo.SchemaType.TypeCode == XmlTypeCode.Boolean)
            {
               // Convert.ToBoolean accepts only the words true and false, in any case, so the
               // screen file must spell booleans that way.
               if (Convert.ToBoolean(value) == true)
                  return "1";
               else
                  return "0";
            }
            else if (node.SchemaInfo.SchemaType.TypeCode == XmlTypeCode.Int || node.SchemaInfo.SchemaType.TypeCode == XmlTypeCode.Integer)
            {
               return value.ToString();
            }
            else if (node.SchemaInfo.SchemaType.TypeCode == XmlTypeCode.String) 
            {
               return "'" + value + "'";
            }
            else if (node.SchemaInfo.SchemaType.TypeCode == XmlTypeCode.Byte)
            {
               return "'" + value + "'";
            }
            else if (node.SchemaInfo.SchemaType.TypeCode == XmlTypeCode.UnsignedByte)
            {
               return "'" + value + "'";
            }
            else
            {
               return this.ToJson(node);
            }
         }
         else
         {
            // Nodes with no schema type, such as elements added after validation, are quoted as
            // raw text.
            return "'" + value + "'";
         }
         #endregion
      }

      /// <summary>
      /// Handles only ExpressionType, StringExpressionType and TagType, returning null for all
      /// other types so ParseAttribute falls back to its own cases. Expressions are subscribed and
      /// keyed by PREFIX_DYN_EXPR, screen name and the returned id. A non-empty tag is subscribed
      /// and keyed by PREFIX_TAG_EXPR plus its name. The key is registered as false, appended to
      /// the node text and returned in single quotes.
      /// </summary>
      private object ParseExpression(XmlNode node)
      {
         string   exprId = null;
         object   value  = null;
         
         //try to parse EXPRESSION, STRING EXPRESSION
         if (node.SchemaInfo == null || node.SchemaInfo.SchemaType == null)
            return null;      // evasive action
            
         if (node.SchemaInfo.SchemaType.Name != "ExpressionType" &&
             node.SchemaInfo.SchemaType.Name != "StringExpressionType" &&
             node.SchemaInfo.SchemaType.Name != "TagType" )
         {
            return null;
         }

         value = node.FirstChild != null ? node.FirstChild.Value : node.Value;

         // An empty element subscribes nothing and yields an empty string literal.
         if (value == null)
            return "''";

         if (node.SchemaInfo.SchemaType.Name == "ExpressionType")
         {
            // subscripción o des-subscripción deseada
            exprId = StudioExpression.PREFIX_DYN_EXPR + _screenName + _studioExpression.Subscribe(value.ToString(), ExprType.Expression, true);
         }
         else if (node.SchemaInfo.SchemaType.Name == "StringExpressionType")
         {
            exprId = StudioExpression.PREFIX_DYN_EXPR + _screenName + _studioExpression.Subscribe(value.ToString(), ExprType.StringExpression, true);
         }
         else if (node.SchemaInfo.SchemaType.Name == "TagType" && value.ToString().Length > 0)
         {
            // subscripción o des-subscripción deseada
            exprId = StudioTag.PREFIX_TAG_EXPR + value.ToString();
            _studioTag.Subscribe(value.ToString(), true);
         }

         // A tag used by two widgets produces the same key. It is registered once even though
         // Subscribe is called for each use.
         if (_expressions.ContainsKey(exprId) == false)
         {
            _expressions.Add(exprId, false);    // false means not initialized, just for our evasive action, avoid client errors
         }

         // this will be used by: DataBinding
         if (node.FirstChild.Value != null)
         {
            XmlNode firstChild= node.FirstChild;
            firstChild.Value += _separator + exprId;
         }
         else if (node.Value != null)
         {
            node.Value += _separator + exprId;
         }

         return "'" + exprId + "'";
      }

      /// <summary>
      /// Only these five schema types produce actions; every other node passed in, including most
      /// animations, is ignored.
      /// </summary>
      private void ParseAction(XmlNode node)
      {
         string name = node.SchemaInfo.SchemaType.Name;

         if (name == "AnimationPositionType")
         {
            this.ParseAnimationPositionAction(node);
         }
         else if (name == "TextDataLinkType")
         {
            this.ParseTextDataLinkAction(node);
         }
         else if (name == "RadioButtonType")
         {
            this.ParseRadioButtonAction(node);
         }
         else if (name == "CheckBoxType")
         {
            this.ParseCheckBoxAction(node);
         }
         else if (name == "TextBoxType")
         {
            this.ParseTextBoxAction(node);
         }
      }

      /// <summary>
      /// Creates one SetValueAction for the horizontal tag and one for the vertical tag, each keyed
      /// by its expression id. Their range expressions are marked true so UpdateExpressionValue
      /// forwards them. If the horizontal tag text has no separator, the method returns before the
      /// vertical part is examined.
      /// </summary>
      private void ParseAnimationPositionAction(XmlNode node)
      {
         string exprId;
         string tagName;
         SetValueAction setValueAction;
         string[] values;

         // The node is deserialized from its current InnerXml, so its string fields already hold
         // the separator-joined text written by ParseExpression.
         StudioScreen.AnimationPositionType animationPositionType = UnSerializeStudioScreenObjects(node) as StudioScreen.AnimationPositionType;

         if (animationPositionType == null)
            return;

         if (animationPositionType.HorizontalTagExpression != null)
         {
            values = animationPositionType.HorizontalTagExpression.Split(_separator);
            if (values.Length < 2)
               return;

            // values[0] = Tag Name || values[1] = expression id
            tagName         = values[0];
            exprId          = values[1];
           
            setValueAction = new SetValueAction(tagName);
            if (!string.IsNullOrEmpty(animationPositionType.Security))
            {
               setValueAction.Security = Convert.ToInt32(animationPositionType.Security);
            }

            if (!string.IsNullOrEmpty(animationPositionType.HorizontalValueRangeFrom))
            {
               values              = animationPositionType.HorizontalValueRangeFrom.Split(_separator);
               // Assumes ParseExpression already appended an id to the range text. Marking it true
               // lets UpdateExpressionValue pass the range value on to the actions.
               _expressions[values[1]] = true; // values[1] is expression ID
               setValueAction.AddMinId(values[1]);
            }
            if (!string.IsNullOrEmpty(animationPositionType.HorizontalValueRangeTo))
            {
               values              = animationPositionType.HorizontalValueRangeTo.Split(_separator);
               _expressions[values[1]] = true; // values[1] is expression ID
               setValueAction.AddMaxId(values[1]);
            }

            // Keeps the first action for an expression id; a later widget that shares the id is
            // ignored.
            if (_actions.ContainsKey(exprId) == false)
            {
               _actions.Add(exprId, setValueAction);
            }
         }

         if (animationPositionType.VerticalTagExpression != null)
         {
            values = animationPositionType.VerticalTagExpression.Split(_separator);
            if (values.Length < 2)
               return;

            // values[0] = Tag Name || values[1] = expression id
            tagName         = values[0];
            exprId          = values[1];
           
            setValueAction = new SetValueAction(tagName);
            if (animationPositionType.Security != null && animationPositionType.Security.Length > 0)
            {
               setValueAction.Security = Convert.ToInt32(animationPositionType.Security);
            }

            if (!string.IsNullOrEmpty(animationPositionType.VerticalValueRangeFrom))
            {
               values              = animationPositionType.VerticalValueRangeFrom.Split(_separator);
               _expressions[values[1]] = true; // values[1] is expression ID
               setValueAction.AddMinId(values[1]);
            }
            if (!string.IsNullOrEmpty(animationPositionType.VerticalValueRangeTo))
            {
               values              = animationPositionType.VerticalValueRangeTo.Split(_separator);
               _expressions[values[1]] = true; // values[1] is expression ID
               setValueAction.AddMaxId(values[1]);
            }

            if (_actions.ContainsKey(exprId) == false)
            {
               _actions.Add(exprId, setValueAction);
            }
         }
      }

      /// <summary>
      /// Same pattern as the position animation, for a single TagExpression with optional Min and
      /// Max range expressions.
      /// </summary>
      private void ParseTextDataLinkAction(XmlNode node)
      {
         string exprId;
         string tagName;
         SetValueAction setValueAction;
         string[] values;

         StudioScreen.TextDataLinkType textDataLinkType = UnSerializeStudioScreenObjects(node) as StudioScreen.TextDataLinkType;

         if (textDataLinkType == null)
            return;

         values = textDataLinkType.TagExpression.Split(_separator);
         if (values.Length < 2)
            return;

         // values[0] = Tag Name || values[1] = expression id
         tagName         = values[0];
         exprId          = values[1];

         setValueAction = new SetValueAction(tagName);
         if (!string.IsNullOrEmpty(textDataLinkType.Security))
         {
            setValueAction.Security = Convert.ToInt32(textDataLinkType.Security);
         }

         if (!string.IsNullOrEmpty(textDataLinkType.Min))
         {
            values              = textDataLinkType.Min.Split(_separator);
            _expressions[values[1]] = true; // values[1] is expression ID
            setValueAction.AddMinId(values[1]);
         }
         if (!string.IsNullOrEmpty(textDataLinkType.Max))
         {
            values              = textDataLinkType.Max.Split(_separator);
            _expressions[values[1]] = true; // values[1] is expression ID
            setValueAction.AddMaxId(values[1]);
         }

         if (_actions.ContainsKey(exprId) == false)
         {
            _actions.Add(exprId, setValueAction);
         }
      }

      /// <summary>
      /// Radio buttons get only a tag and an optional security level, with no range expressions.
      /// </summary>
      private void ParseRadioButtonAction(XmlNode node)
      {
         string exprId;
         string tagName;
         SetValueAction setValueAction;
         string[] values;

         StudioScreen.RadioButtonType radioButtontType = UnSerializeStudioScreenObjects(node) as StudioScreen.RadioButtonType;

         if (radioButtontType == null || radioButtontType.Tag == null)
         {
            return;
         }

         values = radioButtontType.Tag.Split(_separator);
         if (values.Length < 2)
         {
            return;
         }

         // values[0] = Tag Name || values[1] = expression id
         tagName         = values[0];
         exprId          = values[1];

         setValueAction = new SetValueAction(tagName);
         if (!string.IsNullOrEmpty(radioButtontType.Security))
         {
            setValueAction.Security = Convert.ToInt32(radioButtontType.Security);
         }

         if (_actions.ContainsKey(exprId) == false)
         {
            _actions.Add(exprId, setValueAction);
         }
      }

      /// <summary>
      /// Same as the radio button: a tag plus an optional security level.
      /// </summary>
      private void ParseCheckBoxAction(XmlNode node)
      {
         string           exprId;
         string           tagName;
         SetValueAction   setValueAction;
         string[]         values;

         StudioScreen.CheckBoxType checkBoxType = UnSerializeStudioScreenObjects(node) as StudioScreen.CheckBoxType;

         if (checkBoxType == null || checkBoxType.Tag == null)
         {
            return;
         }

         values = checkBoxType.Tag.Split(_separator);
         if (values.Length < 2)
         {
            return;
         }

         // values[0] = Tag Name || values[1] = expression id
         exprId = values[1];
         tagName = values[0];

         setValueAction = new SetValueAction(tagName);
         if (!string.IsNullOrEmpty(checkBoxType.Security))
         {
            setValueAction.Security = Convert.ToInt32(checkBoxType.Security);
         }

         if (_actions.ContainsKey(exprId) == false)
         {
            _actions.Add(exprId, setValueAction);
         }
      }

      /// <summary>
      /// Like the text data link, but reads the Tag field and the optional Min and Max range
      /// expressions.
      /// </summary>
      private void ParseTextBoxAction(XmlNode node)
      {
         string exprId;
         string tagName;
         SetValueAction setValueAction;
         string[] values;

         StudioScreen.TextBoxType textBoxType = UnSerializeStudioScreenObjects(node) as StudioScreen.TextBoxType;

         if (textBoxType == null || textBoxType.Tag == null)
         {
            return;
         }

         values = textBoxType.Tag.Split(_separator);
         if (values.Length < 2)
         {
            return;
         }

         // values[0] = Tag Name || values[1] = expression id
         tagName = values[0];
         exprId = values[1];

         setValueAction = new SetValueAction(tagName);
         if (!string.IsNullOrEmpty(textBoxType.Security))
         {
            setValueAction.Security = Convert.ToInt32(textBoxType.Security);
         }

         if (!string.IsNullOrEmpty(textBoxType.Min))
         {
            values              = textBoxType.Min.Split(_separator);
            _expressions[values[1]] = true; // values[1] is expression ID
            setValueAction.AddMinId(values[1]);
         }
         if (!string.IsNullOrEmpty(textBoxType.Max))
         {
            values              = textBoxType.Max.Split(_separator);
            _expressions[values[1]] = true; // values[1] is expression ID
            setValueAction.AddMaxId(values[1]);
         }

         if (_actions.ContainsKey(exprId) == false)
         {
            _actions.Add(exprId, setValueAction);
         }
      }

      #region Create XmlNode
      /// <summary>
      /// The div is attached to its parent before its own children are parsed. Nested widgets
      /// therefore land inside it, and plain properties become its attributes. A null node creates
      /// nothing and returns null, which the Points handlers check for.
      /// </summary>
      private XmlNode CreateWidget(XmlNode node, XmlNode domNode, string widgetName)
      {
         if (node == null)
         {
            return null;
         }

         //child node
         XmlNode childNode     = _htmlDoc.CreateElement("div");
         XmlAttribute typeAttr = _htmlDoc.CreateAttribute("data-dojo-type");
         typeAttr.Value        = widgetName;

         domNode.AppendChild(childNode);
         childNode.Attributes.Append(typeAttr);
         
         this.ParseNodes(node.ChildNodes, childNode);

         if (childNode.ChildNodes.Count == 0)
         {
            childNode.AppendChild(_htmlDoc.CreateTextNode(""));   // dojo requires empty div null test
         }

         return childNode; 
      }

      /// <summary>
      /// Adds attributes to the existing root div instead of creating a child. The screen's
      /// attribute children become one _attr object through ToJsonEx, and the screen name is
      /// written as a quoted literal.
      /// </summary>
      private void CreateScreen(XmlNode node, XmlNode htmlDomNode)
      {
         if (node == null)
         {
            return;
         }

         XmlAttribute screenAttr = _htmlDoc.CreateAttribute("_attr");
         screenAttr.Value        = this.ToJsonEx(node);

         XmlAttribute htmlAttribute;
         XmlAttribute dojoAttribute = _htmlDoc.CreateAttribute("data-dojo-type");
         dojoAttribute.Value        = WidgetNamespaces.SCREEN_DIALOG;

         htmlAttribute       = _htmlDoc.CreateAttribute("screenName");
         htmlAttribute.Value = "'"+_screenName+"'";

         htmlDomNode.Attributes.Append(screenAttr);
         htmlDomNode.Attributes.Append(dojoAttribute);
         htmlDomNode.Attributes.Append(htmlAttribute);
      }

      private void CreateRectangle(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.RECTANGLE);
      }

      private void CreateEllipse(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.ELLIPSE);
      }
      
      /// <summary>
      /// CreateWidget has already turned every child into attributes, Points included.
      /// XmlAttributeCollection.Append replaces an attribute of the same name, so the array built
      /// here is what the div keeps. Each point is serialized with ToJson, and the trailing comma
      /// is trimmed, giving [p1,p2], or [] when there are no points.
      /// </summary>
      private void CreateLine(XmlNode node, XmlNode domNode)
      {
         XmlAttribute  htmlAttr;
         XmlNode childNode = this.CreateWidget(node, domNode, WidgetNamespaces.LINE);
         if (childNode == null)
         {
            return;
         }

         XmlNodeList pointsNodes = node.SelectNodes("Points");
         foreach(XmlNode pointsNode in pointsNodes)
         {
            node.RemoveChild(pointsNode);
            htmlAttr       = _htmlDoc.CreateAttribute(ToCamel(pointsNode.Name));
            htmlAttr.Value = "[";

            foreach(XmlNode node2 in pointsNode.ChildNodes)
            {
               htmlAttr.Value = htmlAttr.Value + ToJson(node2)+",";
            }

            if (htmlAttr.Value[htmlAttr.Value.Length-1] == ',')
               htmlAttr.Value = htmlAttr.Value.Remove(htmlAttr.Value.Length - 1);

            htmlAttr.Value += "]";
            childNode.Attributes.Append(htmlAttr);
         }
      }
      /// <summary>
      /// Same Points handling as CreateLine, for the open polygon widget.
      /// </summary>
      private void CreateOpenPolygon(XmlNode node, XmlNode domNode)
      {
         XmlAttribute  htmlAttr;

         XmlNode childNode = this.CreateWidget(node, domNode, WidgetNamespaces.OPEN_POLIGON);
         if (childNode == null)
         {
            return;
         }

         XmlNodeList pointsNodes = node.SelectNodes("Points");
         foreach(XmlNode pointsNode in pointsNodes)
         {
            node.RemoveChild(pointsNode);
            htmlAttr       = _htmlDoc.CreateAttribute(ToCamel(pointsNode.Name));
            htmlAttr.Value = "[";

            foreach(XmlNode node2 in pointsNode.ChildNodes)
            {
               htmlAttr.Value = htmlAttr.Value + ToJson(node2)+",";
            }

            if (htmlAttr.Value[htmlAttr.Value.Length-1] == ',')
               htmlAttr.Value = htmlAttr.Value.Remove(htmlAttr.Value.Length - 1);

            htmlAttr.Value += "]";
            childNode.Attributes.Append(htmlAttr);
         }
      }

      /// <summary>
      /// Same Points handling as CreateLine, for the closed polygon widget.
      /// </summary>
      private void CreateClosedPolygon(XmlNode node, XmlNode domNode)
      {
         XmlAttribute  htmlAttr;
         XmlNode childNode = this.CreateWidget(node, domNode, WidgetNamespaces.CLOSED_POLIGON);
         if (childNode == null)
         {
            return;
         }

         XmlNodeList pointsNodes = node.SelectNodes("Points");
         foreach (XmlNode pointsNode in pointsNodes)
         {
            node.RemoveChild(pointsNode);
            htmlAttr = _htmlDoc.CreateAttribute(ToCamel(pointsNode.Name));
            htmlAttr.Value = "[";

            foreach (XmlNode node2 in pointsNode.ChildNodes)
            {
               htmlAttr.Value = htmlAttr.Value + ToJson(node2) + ",";
            }

            if (htmlAttr.Value[htmlAttr.Value.Length - 1] == ',')
               htmlAttr.Value = htmlAttr.Value.Remove(htmlAttr.Value.Length - 1);

            htmlAttr.Value += "]";
            childNode.Attributes.Append(htmlAttr);
         }
      }

      private void CreateRoundedRectangle(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.ROUNDED_RECTANGLE);
      }

      private void CreateRadioButton(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.RADIO_BUTTON);
      }

      private void CreateText(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.TEXT);
      }

      private void CreateTextBox(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.TEXT_BOX);
      }

      private void CreateComboBox(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.COMBOBOX);
      }

      private void CreateCheckBox(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.CHECKBOX);
      }

      private void CreateButton(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.BUTTON);
      }

      private void CreatePushButton(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.PUSH_BUTTON);
      }
      
      private void CreateListBox(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.LISTBOX);
      }

      private void CreateSmartMessage(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.SMART_MESSAGE);
      }

      private void CreateTrendType(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.TREND);
      }

      private void CreateGridType(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.GRID);
      }

      private void CreateAlarmEventType(XmlNode node, XmlNode domNode)
      {
         this.CreateWidget(node, domNode, WidgetNamespaces.ALARM_EVENT);
      }
      
      /// <summary>
      /// Backslashes in PicturePath become forward slashes before the widget is built, so the
      /// attribute carries the converted path. For example, img\pump.png becomes img/pump.png. Each
      /// PicturePath needs a text child.
      /// </summary>
      private void CreateLinkedPictureType(XmlNode node, XmlNode domNode)
      {
         if (node == null)
         {
            return;
         }

         XmlNodeList pictureList = node.SelectNodes("PicturePath");

         foreach (XmlNode item in pictureList)
         {
            item.FirstChild.Value = item.FirstChild.Value.Replace('\\', '/');
         }

         this.CreateWidget(node, domNode, WidgetNamespaces.LINKED_PICTURE);
      }

      /// <summary>
      /// CreateWidget has already handled the group's own properties. Its ObjectsList children are
      /// then parsed into the group div, so member widgets nest inside it. The node must contain an
      /// ObjectsList.
      /// </summary>
      private void CreateGroup(XmlNode node, XmlNode domNode)
      {
         if (node == null)
         {
            return;
         }

         XmlNode groupChildNode;
         XmlNode childNode = this.CreateWidget(node, domNode, WidgetNamespaces.GROUP);
         groupChildNode    = node.SelectSingleNode("ObjectsList");
         this.ParseNodes(groupChildNode.ChildNodes, childNode);
      }

      /// <summary>
      /// Every animation node goes to ParseAnimation and ParseAction against the current div.
      /// CommandType nodes first get a unique id child, registered in _studioCommands, and their
      /// VBScript event texts are blanked. Both changes happen before ParseAnimation, so the id
      /// reaches the _animations attribute and the script text does not.
      /// </summary>
      private void CreateAnimation(XmlNode node, XmlNode domNode)
      {
         XmlNode animationsNode;

         foreach (XmlNode animationsNode1 in node.ChildNodes)
         {
            animationsNode = animationsNode1;
            if (animationsNode.SchemaInfo.SchemaType.Name == "CommandType")
            {
               StudioScreen.CommandType commandObj = (StudioScreen.CommandType)UnSerializeStudioScreenObjects(animationsNode);
               string commandId = null;
               if (commandObj != null)
               {
                  lock (typeof(ScreenData))
                  {
                     // The counter reaches 1 on first use, so a screen named Main gets
                     // __xStudioCommandMain1 for its first command.
                     if (_commandIdCount >= Int64.MaxValue)
                        _commandIdCount = 0;
                     else
                        _commandIdCount++;
                     commandId = "__xStudioCommand" + _screenName + _commandIdCount;
                  }

                  // The element is created in _htmlDoc, so a copy is imported into the source
                  // document before being appended there.
                  XmlNode idNode = _htmlDoc.CreateNode(XmlNodeType.Element, "id", "");
                  idNode.AppendChild(_htmlDoc.CreateTextNode(commandId));
                  animationsNode.AppendChild(animationsNode.OwnerDocument.ImportNode(idNode, true));

                  _studioCommands.Add(commandId, commandObj);
               }

               string[] tagsWithVbCode = { "OnDown", "OnUp", "OnWhile", "OnRightDown", "OnRightUp", "OnDoubleClick", "OnTouch", "OnTouchDelta", "OnTouchStart", "OnTouchComplete" };

               foreach (string tagName in tagsWithVbCode)
               {
                  // Each name in the list is used as an XPath relative to the command node, for
                  // example OnDown/VBScript.
                  XmlNodeList scriptNodes = animationsNode.SelectNodes(tagName + "/VBScript");

                  foreach (XmlNode vbScriptNode in scriptNodes)
                  {

                     if (vbScriptNode.FirstChild != null)
                        vbScriptNode.FirstChild.Value = "";

                     if (vbScriptNode.Value != null)
                        vbScriptNode.Value = "";
                  }
               }
            }
            ParseAnimation(animationsNode, domNode);
            ParseAction(animationsNode);
         }
      }
      #endregion Create XmlNode
            
      #region Widget Property Parsers
      /// <summary>
      /// ColorEx, border, pen and font values are all written as nested objects, one key per child
      /// element, through ToJsonEx.
      /// </summary>
      private string ColorEx2RGB(XmlNode colorEx)
      {
         return ToJsonEx(colorEx);
      }

      private string BorderParser(XmlNode border)
      {
         return ToJsonEx(border);
      }
      
      private string PenParser(XmlNode  pen)
      {
         return ToJsonEx(pen);
      }

      private string FontParser(XmlNode  font)
      {
         return ToJsonEx(font);
      }
       
      /// <summary>
      /// Returns a quoted CSS color, so r=255, g=128, b=0 gives 'rgb(255,128,0)'. A missing node or
      /// one with no children gives black. Otherwise r, g and b children must all be present.
      /// </summary>
      private string Color2RGB(XmlNode color)
      {         
         if (color == null || color.ChildNodes.Count <= 0)
         {
            return "'rgb(0,0,0)'"; // default
         }

         return "'rgb("
             + color.SelectSingleNode("r").InnerText
             + ","
             + color.SelectSingleNode("g").InnerText
             + ","
             + color.SelectSingleNode("b").InnerText 
             +")'";
      }
      #endregion Widget Property Parsers

      #region Convert Helpers
      /// <summary>
      /// The node is deserialized into its StudioScreen class and exported with Jayrock. Every
      /// double quote, including any inside string values, then becomes a single quote to match the
      /// other single-quoted literals. A node without a schema type name yields null.
      /// </summary>
      private string ToJson(XmlNode node)
      {
         if (    node.SchemaInfo             == null
              || node.SchemaInfo.SchemaType  == null
              || node.SchemaInfo.SchemaType.Name == null)
         {
            return null;
         }

         StringBuilder               strBuilder = new StringBuilder();

         Jayrock.Json.Conversion.JsonConvert.Export(UnSerializeStudioScreenObjects(node), strBuilder);

         strBuilder=strBuilder.Replace('"', '\'');

         return strBuilder.ToString();
      }

      /// <summary>
      /// Builds {'a':v1,'b':v2}, converting each child through ParseAttribute, so nested colors,
      /// fonts and expressions are handled recursively. A comma goes after every child except the
      /// node's last child.
      /// </summary>
      private string ToJsonEx(XmlNode node)
      {
         StringBuilder strBuilder = new StringBuilder(256);

         strBuilder.Append("{");
         foreach (XmlNode child in node.ChildNodes)
         {
            strBuilder.Append("'" + ToCamel(child.Name) + "':" + this.ParseAttribute(child));
            if (node.LastChild != child)
            {
               strBuilder.Append(",");
            }
         }
         strBuilder.Append("}");

         return strBuilder.ToString();
      }
      
      /// <summary>
      /// Names of zero or one character yield null. Hyphens become underscores and the first letter
      /// is lowercased, so Fill-Color becomes fill_Color.
      /// </summary>
      private string ToCamel(string str)
      {
         if (str == null || str.Length <= 1)
         {
            return null;
         }

         //replace '-' by '_' (Possibilidad server-side)
         str = str.Replace('-', '_');

         return str[0].ToString().ToLower() + str.Substring(1);
      }

      /// <summary>
      /// True when the node's schema type derives from AnimationBase directly or through one
      /// intermediate base type.
      /// </summary>
      private static bool IsAnimation(XmlNode node)
      {
         return    node.SchemaInfo.SchemaType.BaseXmlSchemaType != null
               && (    node.SchemaInfo.SchemaType.BaseXmlSchemaType.Name == "AnimationBase"
                    || (   node.SchemaInfo.SchemaType.BaseXmlSchemaType.BaseXmlSchemaType != null
                        && node.SchemaInfo.SchemaType.BaseXmlSchemaType.BaseXmlSchemaType.Name == "AnimationBase"));
      }
      #endregion Convert Helpers
    
      #region screen data
      /// <summary>
      /// Prefers the encrypted name.ssma. If reading it returns null or throws, it falls back to
      /// name.xml. The text is validated against the schema from StudioToolkit.GetScreenSchema,
      /// which attaches the schema types that all parsing here depends on. Any failure is rethrown
      /// with an "HTMLScreen:" prefix, and the connection and stream are disposed in finally.
      /// </summary>
      private XmlDocument RequestScreen(string name)
      {
         XmlReaderSettings    xmlReaderSettings = null;
         MemoryStream         xsdMemStream      = null;
         XmlReader            xmlReader         = null;
         XmlDocument          xmlDoc            = null;

         StudioToolkitConnection studioConnection = null;

         byte[]               contents          = null;

         try
         {
            //Encriptación
            bool encrypting = true;
            
            studioConnection= new StudioToolkitConnection(_appState, _sessionState);
            
            try
            {
               contents = StudioToolkitWrapper.Helpers.ReadWebFile(name+".ssma");
               if (contents == null)
                  encrypting = false;
            }
            catch
            {
               encrypting = false;
            }

            // The ssma file doesn't exists. Get the normal file then...
            if (!encrypting)
               contents = StudioToolkitWrapper.Helpers.ReadWebFile(name+".xml");

            // The bytes are copied before a stream is built over them.
            xsdMemStream   = new MemoryStream((byte[])contents.Clone());
            StreamReader reader = new StreamReader(xsdMemStream);
            string content;
            if (encrypting)
            {
               content = Crypto.Decrypt(reader.ReadToEnd(), Crypto.GetAuxString(ProtectedData.CP));
               // The decrypted text is re-encoded as UTF-16 bytes for the XML reader that follows.
               xsdMemStream = new MemoryStream(Encoding.Unicode.GetBytes(content));
            }

            xmlReaderSettings = new XmlReaderSettings();
            // Without a ValidationEventHandler, schema errors throw while loading and end up in
            // the wrapping catch.
            xmlReaderSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;  // check xsi:noNamespaceSchemaLocation
            xmlReaderSettings.ValidationType   = ValidationType.Schema;

            //StudioScreenSchema.xsd
            XmlReader xmlSchemaReader = XmlReader.Create(new StringReader(StudioToolkit.GetScreenSchema()));
            
            // A null namespace tells the schema set to use the target namespace declared in the
            // schema itself.
            xmlReaderSettings.Schemas.Add(null, xmlSchemaReader);
            
            xmlReader = XmlReader.Create(xsdMemStream, xmlReaderSettings);

            xmlDoc    = new XmlDocument();
            // Loading through a validating reader attaches schema information to each node's
            // SchemaInfo. ParseNodes, ParseAttribute and ParseExpression all branch on it.
            xmlDoc.Load(xmlReader);

            return xmlDoc;
         }
         catch (Exception e)
         {
            throw new Exception("HTMLScreen:" + e.Message, e);
         }
         finally
         {//close connection
            if (xsdMemStream != null)
               xsdMemStream.Dispose();
            if (studioConnection != null)
               studioConnection.Dispose();
         }
      }
      #endregion

      #region StudioScreen serialization
      /// <summary>
      /// Wraps the node's InnerXml in an element named after its schema type, for example
      /// &lt;CheckBoxType&gt;…&lt;/CheckBoxType&gt;. XmlSerializer can then read it into
      /// StudioScreen.CheckBoxType. The node's own attributes are not included. If the calling
      /// assembly has no such type, GetType returns null and the XmlSerializer constructor throws.
      /// </summary>
      private static object UnSerializeStudioScreenObjects(XmlNode node)
      {
         string typeName, strName; Type type; XmlSerializer serializer;
         object returnValue = null;

         typeName = node.SchemaInfo.SchemaType.Name;
         strName = "StudioScreen." + typeName;
         type = null;
         serializer = null;

         type = Assembly.GetCallingAssembly().GetType(strName);
         serializer = new XmlSerializer(type);

         returnValue = serializer.Deserialize(new StringReader(
         "<?xml version='1.0'?><" + typeName + ">" + node.InnerXml + "</" + typeName + ">"));

         return returnValue;
      }
      #endregion
      #endregion
   }
}
