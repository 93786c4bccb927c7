/*
 * Serves tag values, tag writes, expression updates and screen commands for one session. Each call
 * is gated by the current area on top of "AreaStack" or by the session's security-level array.
 * Changes are pulled from the session's StudioTag and StudioExpression objects.
 * CheckChangedExpressions merges both into the session list "ChangedExpressions", which
 * GetChangedExpressions hands out once and then empties. Most public methods turn exceptions into
 * a ServiceResult with a nonzero code instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using StudioToolkitNet;
using StudioToolkitWrapper;
using StudioWebView.Model.Actions;
using StudioWebView.Model.Util;
using System.Web.SessionState;
using MobileAccessConfiguration;
using StudioScreen;
using System.Diagnostics;

namespace StudioWebView.Model
{
    public class TagExpression : ModelBase
    {

        public TagExpression(HttpApplicationState appState, HttpSessionState sessionState)
            :base(appState, sessionState )
        {

        }

        /// <summary>
        /// Keeps only changed tags whose name matches a process value of the current area exactly,
        /// case included, and returns their TagInfo values as an array. Any failure, such as an
        /// empty area stack, gives code 1.
        /// </summary>
        public ServiceResult TagData()
        {
            try
            {
                StudioTag tag = _sessionState["StudioTag"] as StudioTag;
                Dictionary<string, TagInfo> items = tag.GetChangedTags();
                Stack<AreaNode> stack = _sessionState["AreaStack"] as Stack<AreaNode>;
                AreaNode area = stack.Peek();

                var list = items.Where(a => area.ProcessValues.Any(pv => (pv.TagName == a.Value.TagName))).Select(a => a.Value);
                TagInfo[] dictOut = list.ToArray();
                return new ServiceResult(0, "", dictOut);
            }
            catch (Exception e)
            {
                string message = String.Format("[QueryTagData]: Error to retrieve tag data (Message: {0}, Stack Trace {1})", e.Message, e.StackTrace);
                return new ServiceResult(1, message, null);
            }
        }

        public ServiceResult WriteTag(string tag, string value, string station)
        {
            try
            {
                StudioTag studioTag = _sessionState["StudioTag"] as StudioTag;
                if (studioTag == null)
                    return new ServiceResult(1, "Internal error, tag interface is null", null);
                Stack<AreaNode> stack = _sessionState["AreaStack"] as Stack<AreaNode>;
                AreaNode area = stack.Peek();
                // Upper-casing both names makes this check ignore case, so "pump1" may write a tag
                // configured as "PUMP1". Code 2 with false means the tag is not in the area; code
                // 0 carries the write result.
                IEnumerable<ProcessValue> pvs= area.ProcessValues.Where(a => a.TagName.ToUpper() == tag.ToUpper());
                if (pvs.Count() == 0)
                {
                    //no write access
                    return new ServiceResult(2, "Access denied, the current area does not have the tag specified configured", false);
                }
                bool ret = studioTag.Write(tag, value, _sessionState["User"] as string, station);
                return new ServiceResult(0, "", ret);
            }
            catch (Exception e)
            {
                string message = String.Format("[WriteTag]: Error to write to tag (Message: {0}, Stack Trace {1})", e.Message, e.StackTrace);
                return new ServiceResult(3, message, null);
            }
        }

        /// <summary>
        /// Refreshes the pending list first, then copies it to an array before clearing it, so each
        /// change reaches the client once. A missing list makes the call fail with code 1.
        /// </summary>
        public ServiceResult GetChangedExpressions()
        {
            try
            {
                CheckChangedExpressions();
                List<StudioWebView.Model.Util.ExprInfo> list = _sessionState["ChangedExpressions"] as List<StudioWebView.Model.Util.ExprInfo>;
                ServiceResult ret = new ServiceResult(0, "", list.ToArray());
                list.Clear();
                return ret;
            }
            catch (Exception e)
            {
                string message = String.Format("[UpdateExpressions]: Error to retrieve expression data (Message: {0}, Stack Trace {1})", e.Message, e.StackTrace);
                return new ServiceResult(1, message, null);
            }
        }

        /// <summary>
        /// The action's Security value indexes the session's bool array, so Security 2 requires
        /// securityLevels[2] to be true. CheckChangedExpressions runs first so the screen's
        /// expression values are current before the action runs. Exceptions here are not caught.
        /// </summary>
        public ServiceResult SetActionValue(SetValueData data)
        {
            ScreenData screenData = _sessionState["HTMLScreen"] as ScreenData;
            CheckChangedExpressions();
            ActionBase action = screenData.GetAction(data.Id);
            bool[] securityLevels = _sessionState["SecurityLevels"] as bool[];
            if (!securityLevels[action.Security])
            {
               return new ServiceResult(-1, "Access denied, user does not have access to execute this action", false);
            }
            return action.Execute(data);
        }


        /// <summary>
        /// Does nothing unless both the screen data and the expression object exist. Expression ids
        /// get the screen name as a prefix, so expression 7 on screen "Main" becomes "Main7", and
        /// the screen's stored value is updated as well. Changed tags are added under their bare
        /// tag name, with TagValue as text.
        /// </summary>
        private void CheckChangedExpressions()
        {
            StudioExpression expr = _sessionState["StudioExpression"] as StudioExpression;
            ScreenData screenData = _sessionState["HTMLScreen"] as ScreenData;
            if(screenData==null || expr==null)
                return ;
            var exprUpdate = expr.GetChangedExpressions();
            StudioTag tag = _sessionState["StudioTag"] as StudioTag;
            var tagUpdate = tag.GetChangedTags();

            List<StudioWebView.Model.Util.ExprInfo> list = _sessionState["ChangedExpressions"] as List<StudioWebView.Model.Util.ExprInfo>;
            StudioWebView.Model.Util.ExprInfo item = null;
            foreach (StudioToolkitWrapper.ExprInfo ex in exprUpdate)
            {
                item = new StudioWebView.Model.Util.ExprInfo();
                item.Id = screenData.ScreenName + ex.Id.ToString();
                item.Value = ex.Value;
                screenData.UpdateExpressionValue(item.Id, item.Value);
                list.Add(item);
            }

            foreach (string key in tagUpdate.Keys)
            {
                item = new StudioWebView.Model.Util.ExprInfo();
                item.Id = tagUpdate[key].TagName;
                item.Value = tagUpdate[key].TagValue.ToString();
                list.Add(item);
            }
        }

        /// <summary>
        /// An empty or missing Security becomes "0", so the command is checked against level 0. A
        /// non-numeric value, or an index past the end of the array, throws and is returned as code
        /// 3. Event types other than down and up return code 0 with no data.
        /// </summary>
        public ServiceResult ExecuteCommand(string commandId, COMMAND_EVENT eventType, string station)
        {
            try
            {
                ScreenData screenData = _sessionState["HTMLScreen"] as ScreenData;
                CommandType command = screenData.GetCommand(commandId);
                if (command.Security == null || command.Security.Length==0)
                    command.Security = "0";
                bool[] securityLevels = _sessionState["SecurityLevels"] as bool[];
                if (!securityLevels[Convert.ToInt32(command.Security)])
                {
                    return new ServiceResult(-1, "Access denied, user does not have access to execute this command", false);
                }
                switch (eventType)
                {
                    case COMMAND_EVENT.ON_DOWN:
                        return CommandOnDown(command, station);
                    case COMMAND_EVENT.ON_UP:
                        return CommandOnUp(command, station);
                }
                return new ServiceResult(0, "", null);
            }
            catch (Exception e)
            {
                string message = String.Format("[ExecuteCommand]: Error to execute command (Message: {0}, Stack Trace {1})", e.Message, e.StackTrace);
                return new ServiceResult(3, message, null);
            }
        }

        ServiceResult CommandOnDown(CommandType command, string station)
        {
            StudioExpression expr;
            // SetTag writes "1" and ResetTag writes "0". OpenScreen returns an object-literal
            // string naming the screen for the client, and ToggleTag runs an expression that sets
            // the tag to its toggled value. Any other choice gives code -2.
            switch (command.OnDown.ItemElementName)
            {
                case ItemChoiceType.SetTag:
                    return CommandWriteTag(command.OnDown.Item.ToString(), "1", station);
                case ItemChoiceType.ResetTag:
                    return CommandWriteTag(command.OnDown.Item.ToString(), "0", station);
                case ItemChoiceType.OpenScreen:
                    return new ServiceResult(0, "", "{openScreen:'" + command.OnDown.Item + "'}");
                case ItemChoiceType.ToggleTag:
                    expr = _sessionState["StudioExpression"] as StudioExpression;
                    expr.ExecuteExpression("SetTagValue(\"" + command.OnDown.Item + "\", Toggle("+command.OnDown.Item+"))");
                    return new ServiceResult(0, "", null);
                default:
                    return new ServiceResult(-2, "Unsupported command type!!!", null);
            }
        }

        /// <summary>
        /// Uses the same mapping as CommandOnDown, applied to the command's OnUp settings.
        /// </summary>
        ServiceResult CommandOnUp(CommandType command, string station)
        {
            StudioExpression expr;
            switch (command.OnUp.ItemElementName)
            {
                case ItemChoiceType.SetTag:
                    return CommandWriteTag(command.OnUp.Item.ToString(), "1", station);
                case ItemChoiceType.ResetTag:
                    return CommandWriteTag(command.OnUp.Item.ToString(), "0", station);
                case ItemChoiceType.OpenScreen:
                    return new ServiceResult(0, "", "{openScreen:'" + command.OnUp.Item + "'}");
                case ItemChoiceType.ToggleTag:
                    expr = _sessionState["StudioExpression"] as StudioExpression;
                    expr.ExecuteExpression("SetTagValue(\"" + command.OnUp.Item + "\", Toggle(" + command.OnUp.Item + "))");
                    return new ServiceResult(0, "", null);
                default:
                    return new ServiceResult(-2, "Unsupported command type!!!", null);
            }

        }


        /// <summary>
        /// No area check is made here; ExecuteCommand has already checked the command's own
        /// security level.
        /// </summary>
        ServiceResult CommandWriteTag(string tag, string value, string station)
        {
            try
            {
                StudioTag studioTag = _sessionState["StudioTag"] as StudioTag;
                if (studioTag == null)
                    return new ServiceResult(1, "Internal error, tag interface is null", null);

                bool ret = studioTag.Write(tag, value, _sessionState["User"] as string, station);
                return new ServiceResult(0, "", ret);
            }
            catch (Exception e)
            {
                string message = String.Format("[WriteTag]: Error to write to tag by command (Message: {0}, Stack Trace {1})", e.Message, e.StackTrace);
                return new ServiceResult(3, message, null);
            }
        }

        /// <summary>
        /// Passes enable to Subscribe once for each process value of the node, so a tag name listed
        /// twice is subscribed twice.
        /// </summary>
        public void SubscribeTag(AreaNode node, bool enable)
        {
            StudioTag studioTag = _sessionState["StudioTag"] as StudioTag;
            foreach (ProcessValue pv in node.ProcessValues)
            {
                studioTag.Subscribe(pv.TagName, enable);
            }
        }
    }
}
