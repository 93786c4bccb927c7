using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using MobileAccessConfiguration;
using StudioToolkitNet;
using StudioToolkitWrapper;
using StudioWebView.Model;
using StudioWebView.Model.Util;
using Xunit;
using static Program.Tests.ToolkitTests;
using Alarm = StudioWebView.Model.Alarm;
using ExprInfo = StudioWebView.Model.Util.ExprInfo;

namespace Program.Tests
{
    /// <summary>
    /// The Mobile Access jobs, called on the models as the handlers call them. Over HTTP the
    /// licence check refuses every logon, so these tests start behind it: they build the
    /// application and session state of a logged-on user, and MAConfiguration then joins the
    /// session's runtime objects as it does in the app.
    /// </summary>
    [Collection("Runtime")]
    public class WebTests : IDisposable
    {
        readonly HttpApplicationState _app;
        readonly HttpSessionState _session;

        public WebTests()
        {
            // HttpApplicationState has no public constructor, so it is built through the
            // non-public one; the address and port here are the ones ReadTag connects to, and
            // SessionCounter starts at 0 so the logon test can see that a refused logon leaves it
            // unchanged.
            _app = (HttpApplicationState)Activator.CreateInstance(typeof(HttpApplicationState), true);
            _app["SessionCounter"] = 0;
            _app["wcDataServerIPAddress"] = "127.0.0.1";
            _app["wcTCPPort"] = "1234";
            _session = NewSession();
        }

        static HttpSessionState NewSession()
        {
            // The container is a new, writable, in-process session with id "test" and a 20-minute
            // timeout, as a real request would give.
            var container = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // HttpSessionState is only built by System.Web through a non-public constructor that
            // wraps an IHttpSessionState, so reflection invokes it with the container.
            var session = (HttpSessionState)typeof(HttpSessionState).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(IHttpSessionState) }, null).Invoke(new object[] { container });
            session["Counted"] = false;
            // AlarmChanged starts true; the navigation test clears it so it can show that
            // SetNavigationPoint sets it again.
            session["AlarmChanged"] = true;
            session["ChangedExpressions"] = new List<ExprInfo>();
            return session;
        }

        /// <summary>
        /// What a granted logon leaves in the session, with the runtime levels 0 to maxLevel.
        /// </summary>
        void LogOn(int maxLevel)
        {
            _session["User"] = "operator";
            // Index l of the 256 flags is true when l is at most maxLevel, so LogOn(2) grants
            // levels 0, 1 and 2 and nothing above.
            _session["SecurityLevels"] = Enumerable.Range(0, 256).Select(l => l <= maxLevel).ToArray();
            _session["Counted"] = true;
            // The instance is discarded; constructing it is what places the runtime objects and
            // Config in the session.
            new MAConfiguration(_app, _session);
            // The runtime objects start on the dispatcher's next pass, which gives expressions
            // subscribed before it new ids.
            Thread.Sleep(200);
        }

        public void Dispose()
        {
            // Unloading first and then logging out clears HTMLScreen and releases the session's
            // runtime objects, so the next test in the collection starts from a clean runtime.
            new Screen(_app, _session).UnLoadScreen();
            new SecuritySystem().Logout(_session);
        }

        static T Data<T>(ServiceResult result)
        {
            // Checking ResultCode before the cast makes a refused call fail here with its code
            // instead of as an InvalidCastException on a null Data.
            Assert.Equal(0, result.ResultCode);
            return (T)result.Data;
        }

        [Fact]
        public void LogonIsRefusedByTheLicenceCount()
        {
            // No LogOn runs here, so this is the real logon path; it must leave User, Counted,
            // SessionCounter and the security levels as the constructor set them.
            ServiceResult result = new SecuritySystem().Logon(_app, _session, "operator", "op");
            Assert.Equal(SecuritySystem.LogonStatus.LicenseCountError, result.Data);
            Assert.Null(_session["User"]);
            Assert.False((bool)_session["Counted"]);
            Assert.Equal(0, (int)_app["SessionCounter"]);
            Assert.Null(new SecuritySystem().SecurityLevels(_session).Data);
        }

        [Fact]
        public void LogoutReleasesTheSessionsRuntimeObjects()
        {
            LogOn(10);
            StudioTag tag = (StudioTag)_session["StudioTag"];
            Assert.NotNull(_session["StudioAlarm"]);
            Assert.True(new SecuritySystem().Logout(_session));
            Assert.Null(_session["StudioTag"]);
            Assert.Null(_session["Config"]);
            // After Logout the kept StudioTag reference can no longer subscribe, which shows the
            // object itself was released and not only removed from the session.
            Assert.Throws<NullReferenceException>(() => tag.Subscribe("Tag1", true));
        }

        [Fact]
        public void ConfigurationGivesSettingsColumnsAndScreens()
        {
            LogOn(10);
            var settings = Data<GlobalSettings>(new MAConfiguration(_app, _session).GlobalSettings());
            // The global settings name three alarm columns in this order, while Alarm.Columns
            // gives all five.
            Assert.Equal(new[] { "tagName", "message", "startTime" }, settings.AlarmColumns.Select(c => c.Name));
            var columns = Data<IEnumerable<AlarmColumn>>(new Alarm(_app, _session).Columns((Configuration)_session["Config"]));
            Assert.Equal(5, columns.Count());
            Assert.Equal(new[] { "Main", "Tank" }, Data<List<string>>(new MAConfiguration(_app, _session).Screens()));
        }

        [Fact]
        public void NavigationMovesBetweenAreasAndTheirValues()
        {
            LogOn(10);
            MAConfiguration config = new MAConfiguration(_app, _session);
            // Clearing the flag first means the assertion below proves that navigating set it.
            _session["AlarmChanged"] = false;
            Assert.True(Data<bool>(config.SetNavigationPoint("Tank", Page.Menu)));
            Assert.Equal(new[] { "Tank" }, Data<List<string>>(config.Screens()));
            Assert.True((bool)_session["AlarmChanged"]);
            // An area name that matches nothing returns code 2 and does not move the navigation
            // point.
            Assert.Equal(2, config.SetNavigationPoint("Nowhere", Page.Menu).ResultCode);
            Assert.True(Data<bool>(config.SetNavigationPoint("Plant", Page.Menu)));
            // After moving to Plant, the area stack holds Plant alone, not Tank with Plant above
            // it.
            Assert.Equal("Plant", ((Stack<AreaNode>)_session["AreaStack"]).Single().Name);
        }

        [Fact]
        public void TagDataAndWritesAreLimitedToTheCurrentArea()
        {
            LogOn(10);
            // The screen shows the area's Level too; closing it leaves the area's subscription.
            new Screen(_app, _session).LoadScreen("Main");
            new Screen(_app, _session).UnLoadScreen();
            TagExpression tags = new TagExpression(_app, _session);
            // Tag2 lies outside the current area, so writing it is refused with code 2; the
            // lower-case "level" is accepted, and its value later appears under the name "Level".
            Assert.Equal(2, tags.WriteTag("Tag2", "1", "desk").ResultCode);
            Assert.True(Data<bool>(tags.WriteTag("level", "21", "desk")));
            var seen = new List<TagInfo>();
            // Results are collected across polls, so the final check covers every tag any call
            // returned, not only the last batch.
            WaitFor(() =>
            {
                seen.AddRange(Data<TagInfo[]>(tags.TagData()));
                return seen.Any(t => t.TagName == "Level" && (string)t.TagValue == "21");
            });
            Assert.All(seen, t => Assert.Contains(t.TagName, new[] { "Tag1", "Level", "Pump" }));
        }

        [Fact]
        public void TrendQueryReturnsTheAreasHistory()
        {
            LogOn(10);
            Trend trend = new Trend(_app, _session);
            // Before any query is set, TrendData returns code 1.
            Assert.Equal(1, trend.TrendData().ResultCode);
            // The query window is given in Unix seconds, here one minute on either side of now.
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            // A trend query on a tag outside the area is refused with code 2, as for writes.
            Assert.Equal(2, trend.SetTrendQuery(new[] { "Tag2" }, now - 60, now + 60, 10, 1, 10).ResultCode);
            new TagExpression(_app, _session).WriteTag("Level", "33", "desk");
            // The pause lets the written value of 33 be recorded before the history is queried.
            Thread.Sleep(200);
            Assert.True(Data<bool>(trend.SetTrendQuery(new[] { "Level" }, now - 60, now + 60, 10, 1, 10)));
            // While the query is pending TrendData returns a TrendRequestResult; the loop waits
            // until it returns the sample list.
            WaitFor(() => !(trend.TrendData().Data is TrendRequestResult));
            TrendData data = Data<List<TrendData>>(trend.TrendData()).Single();
            Assert.Equal("Level", data.TagName);
            Assert.Contains(data.Data, sample => sample.Contains(33.0));
            // A second value at a sample's second joins that sample's row.
            var rows = new TrendData("Level", now, now + 60, false);
            foreach (double value in new[] { 1.0, 2.0 })
                rows.AddSample(new TrendSample { TimeStamp = TrendData.JSTicks2DateTime(now + 5), Value = value });
            // The row starts with 5, the sample's offset in seconds from the start time now,
            // followed by both values, so two samples at now+5 give one row [5, 1.0, 2.0].
            Assert.Equal(new object[] { 5L, 1.0, 2.0 }, rows.Data.Single());
        }

        [Fact]
        public void AlarmsAreListedWhenChangedAndAcknowledged()
        {
            // Level is set to 50 before logon so that the later write of 85 is a fresh change that
            // raises Level/Hi.
            Write("Level", "50");
            LogOn(10);
            Alarm alarm = new Alarm(_app, _session);
            new TagExpression(_app, _session).WriteTag("Level", "85", "desk");
            List<AlarmItem> alarms = null;
            WaitFor(() => (alarms = alarm.AlarmData(true).Data as List<AlarmItem>) != null && alarms.Any(a => a.Key == "Level/Hi" && a.AckReq));
            // Straight after a listing, a call with false returns no data.
            Assert.Null(alarm.AlarmData(false).Data);
            // Acknowledging succeeds when at least one key matches a listed alarm; a list with
            // only the unknown key returns false.
            Assert.True(alarm.AckAlarms(new[] { "Level/Hi", "No/Such" }, "seen", "desk"));
            Assert.False(alarm.AckAlarms(new[] { "No/Such" }, "seen", "desk"));
            WaitFor(() => ((List<AlarmItem>)alarm.AlarmData(true).Data).Single(a => a.Key == "Level/Hi").AckReq == false);
            Assert.True(alarm.CheckAreaMatch(alarms.First(), ((Configuration)_session["Config"]).RootArea));
            // An alarm on Tag2 in group 1 does not match the first child area of the root, while
            // the Level alarm matches the root area.
            Assert.False(alarm.CheckAreaMatch(new AlarmItem { TagName = "Tag2", Group = 1 }, ((Configuration)_session["Config"]).RootArea.Children[0]));
            // Level goes back to 50 so the alarm is no longer active for later tests.
            Write("Level", "50");
        }

        [Fact]
        public void ImagesAreSentAsDataUrls()
        {
            Images images = new Images(_app, _session);
            // The image file is returned as a PNG data URL, and a missing file gives code 1.
            Assert.StartsWith("data:image/png;base64,iVBORw0KGgo", Data<string>(images.Load("images/logo.png")));
            Assert.Equal(1, images.Load("images/none.png").ResultCode);
            // With the wrong port the connection is not up after construction; with the port
            // restored, Connect brings it up.
            _app["wcTCPPort"] = "4321";
            StudioToolkitConnection connection = new StudioToolkitConnection(_app, _session);
            Assert.False(connection.IsConnected);
            _app["wcTCPPort"] = "1234";
            connection.Connect();
            Assert.True(connection.IsConnected);
            connection.Dispose();
        }

        /// <summary>
        /// OuterXml gives the whole screen as one string so the command ids can be found with a
        /// regular expression.
        /// </summary>
        static string Markup(XmlDocument doc) => doc.OuterXml;

        [Fact]
        public void ScreensLoadAsWidgetMarkupWithinTheUsersLevels()
        {
            LogOn(10);
            Screen screen = new Screen(_app, _session);
            // Loading Tank gives a document whose root is "error" and stores nothing in the
            // session, as does a screen name that does not exist.
            Assert.Equal("error", screen.LoadScreen("Tank").DocumentElement.Name);
            Assert.Null(_session["HTMLScreen"]);
            Assert.Equal("error", screen.LoadScreen("NoSuchScreen").DocumentElement.Name);

            XmlDocument doc = screen.LoadScreen("Main");
            XmlElement root = doc.DocumentElement;
            Assert.Equal("viewer.object.shape.Rectangle", ((XmlElement)root.ChildNodes[0]).GetAttribute("data-dojo-type"));
            // Attribute values are written as single-quoted script literals, so the screen name
            // reads 'Main' with its quotes.
            Assert.Equal("'Main'", root.GetAttribute("screenName"));
            Assert.Contains("'security':0", root.GetAttribute("_attr"));
            XmlElement rectangle = (XmlElement)root.ChildNodes[0];
            Assert.Equal("'rgb(0,128,255)'", rectangle.GetAttribute("fillColor"));
            Assert.StartsWith("'" + StudioExpression.PREFIX_DYN_EXPR + "Main", rectangle.GetAttribute("caption"));
            string animations = rectangle.GetAttribute("_animations");
            Assert.Contains("'animationColor':{'tagExpression':'" + StudioExpression.PREFIX_DYN_EXPR + "Main", animations);
            Assert.Contains("colors:[{'changeLimit':'80'", animations);
            // Each command is written inline with its security level and an id made of
            // __xStudioCommandMain and digits; the commands test later finds its ids by this
            // pattern.
            Assert.Matches("'command':\\{'security':0,'onDown':\\{'toggleTag':'Pump'\\} ,'id':'__xStudioCommandMain\\d+'\\}", animations);
            Assert.Equal("'" + StudioTag.PREFIX_TAG_EXPR + "Level'", ((XmlElement)root.ChildNodes[2]).GetAttribute("tag"));
            Assert.Equal("[{'X':'10','Y':'220'},{'X':'110','Y':'220'}]", ((XmlElement)root.ChildNodes[5]).GetAttribute("points"));
            XmlElement group = (XmlElement)root.ChildNodes[6];
            Assert.Equal("viewer.object.shape.Ellipse", ((XmlElement)group.LastChild).GetAttribute("data-dojo-type"));
            Assert.Equal("'images/logo.png'", ((XmlElement)root.ChildNodes[7]).GetAttribute("picturePath"));
            Assert.Equal("''", ((XmlElement)root.ChildNodes[8]).GetAttribute("min"));
            Assert.Equal("{'name':'Arial','size':12,'bold':1}", ((XmlElement)root.ChildNodes[1]).GetAttribute("font"));
            // The returned document is the same object the session keeps as the loaded screen.
            Assert.Same(doc, ((ScreenData)_session["HTMLScreen"]).HtmlDoc);

            // Unloading returns a document rooted at div and clears the stored screen.
            Assert.Equal("div", screen.UnLoadScreen().DocumentElement.Name);
            Assert.Null(_session["HTMLScreen"]);
        }

        [Fact]
        public void EventsCarryTheScreensExpressionAndTagValues()
        {
            Write("Level", "50");
            LogOn(10);
            new Screen(_app, _session).LoadScreen("Main");
            TagExpression tags = new TagExpression(_app, _session);
            var events = new List<ExprInfo>();
            WaitFor(() =>
            {
                events.AddRange(Data<ExprInfo[]>(tags.GetChangedExpressions()));
                // The wait ends only once both kinds of event have arrived: an expression
                // evaluating to "Level 50" and the Level tag's own value.
                return events.Any(e => e.Value == "Level 50") && events.Any(e => e.Id == "Level" && e.Value == "50");
            });
            // Expression events carry ids that start with the screen name.
            Assert.All(events.Where(e => e.Value == "Level 50"), e => Assert.StartsWith("Main", e.Id));
        }

        [Fact]
        public void CommandsRunWithinTheUsersLevels()
        {
            Write("Pump", "0");
            Write("Motor", "0");
            // Logging on with levels 0 to 2 lets the first command on Main run but not the second.
            LogOn(2);
            string markup = Markup(new Screen(_app, _session).LoadScreen("Main"));
            // The ids come out in markup order, so ids[0] is the first command on the screen and
            // ids[1] the second.
            string[] ids = Regex.Matches(markup, "__xStudioCommandMain\\d+").Cast<Match>().Select(m => m.Value).ToArray();
            TagExpression tags = new TagExpression(_app, _session);
            // An unknown id returns 3, a command above the user's levels returns -1, and a
            // permitted one returns 0.
            Assert.Equal(3, tags.ExecuteCommand("no such command", COMMAND_EVENT.ON_DOWN, "desk").ResultCode);
            Assert.Equal(-1, tags.ExecuteCommand(ids[1], COMMAND_EVENT.ON_DOWN, "desk").ResultCode);
            Assert.Equal(0, tags.ExecuteCommand(ids[0], COMMAND_EVENT.ON_DOWN, "desk").ResultCode);
            WaitFor(() => ReadTag("Pump") == "1");

            // Widening the levels to 0 to 3 lets the second command run: its down event returns
            // the openScreen script for Tank, and its up event writes Motor.
            _session["SecurityLevels"] = Enumerable.Range(0, 256).Select(l => l <= 3).ToArray();
            Assert.Equal("{openScreen:'Tank'}", Data<string>(tags.ExecuteCommand(ids[1], COMMAND_EVENT.ON_DOWN, "desk")));
            Assert.True(Data<bool>(tags.ExecuteCommand(ids[1], COMMAND_EVENT.ON_UP, "desk")));
            WaitFor(() => ReadTag("Motor") == "1");
            // The first command has no up action, so it returns 3, the same code as an unknown id.
            Assert.Equal(3, tags.ExecuteCommand(ids[0], COMMAND_EVENT.ON_UP, "desk").ResultCode);
        }

        static string ReadTag(string tag)
        {
            // ReadTag opens its own connection with empty credentials, so the value it reads does
            // not pass through the session's runtime objects.
            StudioToolkit toolkit = new StudioToolkit();
            toolkit.Connect("127.0.0.1", 1234, "", "");
            string value = toolkit.CreateVariable(tag).StringValue;
            toolkit.Dispose();
            return value;
        }

        [Fact]
        public void ActionsWriteInputsWithinTheirRangeAndLevel()
        {
            // At level 0 the write to Level below is refused with -1; the levels are raised to 0
            // to 1 afterwards.
            LogOn(0);
            // Child 2 of Main is the input bound to Level; its min and max attributes hold the ids
            // of the expressions that give its range.
            XmlElement textBox = (XmlElement)new Screen(_app, _session).LoadScreen("Main").DocumentElement.ChildNodes[2];
            string[] range = { textBox.GetAttribute("min"), textBox.GetAttribute("max") };
            // Removing the quotes and the dynamic-expression prefix turns each attribute into the
            // id that the expression's change events carry.
            range = range.Select(id => id.Trim('\'').Replace(StudioExpression.PREFIX_DYN_EXPR, "")).ToArray();
            TagExpression tags = new TagExpression(_app, _session);
            string levelId = StudioTag.PREFIX_TAG_EXPR + "Level";
            Assert.Equal(-1, tags.SetActionValue(new SetValueData { Id = levelId, Value = "42" }).ResultCode);

            _session["SecurityLevels"] = Enumerable.Range(0, 256).Select(l => l <= 1).ToArray();
            var seen = new List<ExprInfo>();
            // The range checks need both limit expressions to have values, so the wait lasts until
            // each id has appeared in an event.
            WaitFor(() =>
            {
                seen.AddRange(Data<ExprInfo[]>(tags.GetChangedExpressions()));
                return range.All(id => seen.Any(e => e.Id == id));
            });
            // A value of 150 lies outside the range and is refused with code 1.
            Assert.Equal(1, tags.SetActionValue(new SetValueData { Id = levelId, Value = "150" }).ResultCode);
            // A request's context makes Mono's System.Web take over the configuration system for
            // good; the test puts the application's one back afterwards.
            FieldInfo configSystem = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object applicationConfig = configSystem.GetValue(null);
            ServiceResult result = null;
            // The request context is set up on a separate thread, and Join ensures the write has
            // finished before the configuration system is put back.
            Thread request = new Thread(() =>
            {
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("test",
                    CopyItems(), new HttpStaticObjectsCollection(), 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                result = tags.SetActionValue(new SetValueData { Id = levelId, Value = "42" });
            });
            request.Start();
            request.Join();
            configSystem.SetValue(null, applicationConfig);
            Assert.True(Data<bool>(result));
            WaitFor(() => ReadTag("Level") == "42");
            // Level goes back to 50 for the tests that start from that value.
            Write("Level", "50");
        }

        SessionStateItemCollection CopyItems()
        {
            // Assigning each item puts the same objects into the new collection, so the copy
            // shares the security levels array with the test session.
            var items = new SessionStateItemCollection();
            foreach (string key in _session.Keys)
                items[key] = _session[key];
            return items;
        }
    }
}
