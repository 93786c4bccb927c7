using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using StudioToolkitNet;
using StudioToolkitWrapper;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The toolkit's jobs through StudioToolkitNet and its dispatcher, against the runtime
    /// stand-in and its demo project (stubs/StudioToolkit/project).
    /// </summary>
    [Collection("Runtime")]
    public class ToolkitTests
    {
        const string Host = "127.0.0.1";
        const int Port = 1234;

        /// <summary>
        /// Polls at most 400 times 25 ms, about 10 seconds, stopping once the condition holds. It
        /// then asserts it once more, so a timeout fails the test.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 400 && !condition(); i++)
                Thread.Sleep(25);
            Assert.True(condition());
        }

        /// <summary>
        /// Sets one tag through its own short-lived connection; Connect returning 0 means
        /// connected.
        /// </summary>
        internal static void Write(string tag, string value)
        {
            StudioToolkit toolkit = new StudioToolkit();
            Assert.Equal(0, toolkit.Connect(Host, Port, "", ""));
            toolkit.CreateVariable(tag).StringValue = value;
            toolkit.Dispose();
        }

        [Fact]
        public void ConnectsToThisMachineAtTheProjectPortOnly()
        {
            StudioToolkit toolkit = new StudioToolkit();
            // A wrong port returns 2 and leaves the toolkit disconnected; the same object can
            // still connect afterwards.
            Assert.Equal(2, toolkit.Connect(Host, 4321, "", ""));
            Assert.False(toolkit.IsConnected);
            Assert.Equal(0, toolkit.Connect(Host, Port, "user", "password"));
            Assert.True(toolkit.IsConnected);
            Assert.NotEqual(IntPtr.Zero, toolkit.Handle);
            // Connecting again while connected throws instead of returning a code.
            Assert.Throws<InvalidOperationException>(() => toolkit.Connect(Host, Port, "", ""));
            toolkit.Dispose();
            Assert.False(toolkit.IsConnected);
        }

        [Fact]
        public void VariableWritesAndReadsATagAndRejectsAnUnknownName()
        {
            StudioToolkit toolkit = new StudioToolkit();
            toolkit.Connect(Host, Port, "", "");
            StudioVariable variable = toolkit.CreateVariable("Tag2");
            variable.StringValue = "5";
            Assert.Equal("5", variable.StringValue);
            // An unknown tag name throws ArgumentException. After Dispose even a known name throws
            // InvalidOperationException.
            Assert.Throws<ArgumentException>(() => toolkit.CreateVariable("NoSuchTag"));
            toolkit.Dispose();
            Assert.Throws<InvalidOperationException>(() => toolkit.CreateVariable("Tag2"));
        }

        [Fact]
        public void TagWatcherReportsSubscribedTagsAndSendsQueuedWrites()
        {
            StudioTag tags = new StudioTag(Host, Port, "", "");
            var seen = new List<TagInfo>();
            tags.TagChanged += (s, e) => { lock (seen) seen.Add(e.ChangedTag); };
            Assert.True(tags.Subscribe("Tag1", true));
            // Subscribing to an unknown tag still returns true. The tag then arrives through
            // TagChanged marked bad.
            Assert.True(tags.Subscribe("NoSuchTag", true));
            WaitFor(() => { lock (seen) return seen.Any(t => t.TagName == "NoSuchTag"); });
            Assert.True(seen.First(t => t.TagName == "NoSuchTag").IsBad);
            // The write goes through the watcher. The test waits until Tag1 comes back good with
            // value 7.
            tags.Write("Tag1", "7", "tester", "station");
            WaitFor(() => { lock (seen) return seen.Any(t => t.TagName == "Tag1" && (string)t.TagValue == "7" && !t.IsBad); });
            Assert.True(tags.GetChangedTags().ContainsKey("Tag1"));
            // Unsubscribing returns true the first time and false once the tag is no longer
            // subscribed.
            Assert.True(tags.Subscribe("Tag1", false));
            Assert.False(tags.Subscribe("Tag1", false));
            tags.Dispose();
            // A TagWrapper disposed twice is expected not to throw; the same holds for ExprWrapper
            // below.
            TagWrapper wrapper = new TagWrapper();
            wrapper.Dispose();
            wrapper.Dispose();
        }

        [Fact]
        public void ExpressionWatcherEvaluatesOnChangesAndRunsOneShotExpressions()
        {
            Write("Tag1", "3");
            Write("Motor", "0");
            StudioExpression expressions = new StudioExpression(Host, Port, "", "");
            var seen = new List<ExprInfo>();
            expressions.ExpressionChanged += (s, e) => { lock (seen) seen.Add(e.ChangedExpression); };
            expressions.Subscribe("Tag1 + Tag1", ExprType.Expression, true);
            // A malformed expression is accepted at Subscribe and later reported bad with a
            // nonzero status.
            expressions.Subscribe("Tag1 +", ExprType.Expression, true);
            expressions.Subscribe("Motor is {Motor}", ExprType.StringExpression, true);
            WaitFor(() => { lock (seen) return seen.Any(x => x.Expression == "Tag1 + Tag1" && x.Value == "6"); });
            WaitFor(() => { lock (seen) return seen.Any(x => x.Expression == "Tag1 +" && x.IsBad && x.Status != 0); });
            // Raising Tag1 from 3 to 4 re-evaluates the subscribed sum from 6 to 8 without a new
            // subscription.
            Write("Tag1", "4");
            WaitFor(() => { lock (seen) return seen.Any(x => x.Expression == "Tag1 + Tag1" && x.Value == "8"); });
            // The one-shot expression toggles Motor from 0 to 1. The subscribed string expression,
            // which puts Motor's value in place of {Motor}, then reads "Motor is 1".
            expressions.ExecuteExpression("SetTagValue(\"Motor\", Toggle(Motor))");
            WaitFor(() => { lock (seen) return seen.Any(x => x.Value == "Motor is 1"); });
            expressions.Dispose();
            ExprWrapper wrapper = new ExprWrapper();
            wrapper.Dispose();
            wrapper.Dispose();
        }

        [Fact]
        public void AlarmWatcherListsLimitAlarmsAndAcknowledgesThem()
        {
            Write("Level", "50");
            StudioAlarm alarms = new StudioAlarm(Host, Port, "", "");
            AlarmItem none = new AlarmItem();
            // Refresh on an item that matches no listed alarm returns false.
            Assert.False(alarms.Refresh(ref none));
            var changes = new List<AlarmItem>();
            alarms.AlarmChanged += (s, e) => { lock (changes) changes.Add(e.Alarm); };
            Thread.Sleep(300);
            Write("Level", "97");
            // 97 crosses both the Hi and HiHi limits, so both keys, written tag/limit, appear; Lo
            // does not.
            WaitFor(() => alarms.Alarms != null && alarms.Alarms.ContainsKey("Level/HiHi") && alarms.Alarms.ContainsKey("Level/Hi"));
            AlarmItem hiHi = alarms.Alarms["Level/HiHi"];
            Assert.True(hiHi.Active && hiHi.AckReq);
            Assert.Equal(97, hiHi.Value);
            Assert.False(alarms.Alarms.ContainsKey("Level/Lo"));

            // Acknowledging HiHi clears only its AckReq; Hi still needs its own acknowledgement.
            alarms.Ack(hiHi);
            WaitFor(() => !alarms.Alarms["Level/HiHi"].AckReq);
            Assert.True(alarms.Alarms["Level/Hi"].AckReq);
            // Refresh copies the watcher's current state into the local item, so its AckReq turns
            // false.
            Assert.True(alarms.Refresh(ref hiHi));
            Assert.False(hiHi.AckReq);

            // Back at 50 the acknowledged HiHi leaves the list, while the unacknowledged Hi stays,
            // now inactive.
            Write("Level", "50");
            WaitFor(() => !alarms.Alarms.ContainsKey("Level/HiHi"));
            Assert.False(alarms.Alarms["Level/Hi"].Active);
            StudioToolkit toolkit = new StudioToolkit();
            toolkit.Connect(Host, Port, "", "");
            // AckAlarms returns 0 while connected and 2 after Dispose. The acknowledgement then
            // removes the inactive Hi, and its change carries the comment and station.
            Assert.Equal(0, toolkit.AckAlarms("Level", "Hi", "seen", "operator", "desk"));
            toolkit.Dispose();
            Assert.Equal(2, toolkit.AckAlarms("Level", "Hi", "seen", "operator", "desk"));
            WaitFor(() => !alarms.Alarms.ContainsKey("Level/Hi"));
            lock (changes)
                Assert.Contains(changes, a => a.Key == "Level/Hi" && a.Comment == "seen" && a.Station == "desk");
            alarms.Dispose();
        }

        [Fact]
        public void AlarmWrapperReloadsAfterItsWatcherIsLost()
        {
            Write("Pressure", "0");
            using (AlarmWrapper wrapper = new AlarmWrapper("lost-watcher", 100, 16))
            {
                wrapper.CheckAlarms();
                Assert.True(wrapper.Reloaded);
                Write("Pressure", "12");
                Thread.Sleep(300);
                // A check that reloads leaves ChangedAlarms null and refreshes Alarms as a whole.
                // Pressure/Hi is active at 12.
                wrapper.CheckAlarms();
                Assert.Null(wrapper.ChangedAlarms);
                Assert.True(wrapper.Reloaded);
                Assert.True(wrapper.Alarms["Pressure/Hi"].Active);
                Write("Pressure", "0");
                // This check reports exactly one change: Pressure/Hi going inactive.
                wrapper.CheckAlarms();
                Assert.False(wrapper.ChangedAlarms.Single().Active);
            }
        }

        [Fact]
        public void AlarmWatcherIsToldWhenTheConnectionFails()
        {
            // Port 4321 fails as in the connect test, and the watcher reports the same status 2
            // through ConnectionChanged.
            StudioAlarm alarms = new StudioAlarm("localhost", 4321, "", "");
            int status = -1;
            alarms.ConnectionChanged += (s, e) => status = e.StatusCode;
            WaitFor(() => status == 2);
            alarms.Dispose();
        }

        [Fact]
        public void TrendWatcherReturnsTheHistoryOfTheRequestedTags()
        {
            // start is taken before the three writes so the requested range covers them. The end
            // is set a second ahead to include the last write.
            DateTime start = DateTime.Now;
            foreach (string value in new[] { "1", "0", "1" })
                Write("Pump", value);
            StudioTrend trend = new StudioTrend(Host, Port, "", "");
            Assert.Equal(TrendRequestResult.NoRequest, trend.CheckResult());
            TrendRequest completed = null;
            trend.RequestCompleted += (s, e) => completed = e.Request;
            trend.PerformRequest(new[] { "Pump" }, start, DateTime.Now.AddSeconds(1), 100, 1, 10);
            // Before the request completes there is no data, so CheckHasMoreData is false.
            Assert.False(trend.CheckHasMoreData("Pump"));
            WaitFor(() => completed != null);
            Assert.Equal(TrendRequestResult.Ok, trend.CheckResult());
            Assert.Equal(new double[] { 1, 0, 1 }, trend.GetRequestData()["Pump"].Select(s => s.Value));
            Assert.False(trend.CheckHasMoreData("Pump"));

            // Capped at 2 samples, Pump returns two and reports more data. The unknown tag turns
            // the result into OkTagsNotFound.
            trend.PerformRequest(new[] { "Pump", "NoSuchTag" }, start, DateTime.Now.AddSeconds(1), 2, 1, 10);
            WaitFor(() => trend.CheckResult() != TrendRequestResult.Executing);
            Assert.Equal(TrendRequestResult.OkTagsNotFound, trend.CheckResult());
            Assert.Equal(2, trend.GetRequestData()["Pump"].Count);
            Assert.True(trend.CheckHasMoreData("Pump"));

            // When every requested tag is unknown the result is NoData.
            trend.PerformRequest(new[] { "NoSuchTag" }, start, DateTime.Now, 10, 1, 10);
            WaitFor(() => trend.CheckResult() != TrendRequestResult.Executing);
            Assert.Equal(TrendRequestResult.NoData, trend.CheckResult());
            trend.Dispose();

            // Requests of one context completed before they are fetched leave the latest.
            TrendWrapper wrapper = new TrendWrapper();
            for (int i = 0; i < 2; i++)
            {
                wrapper.AddRequest(new TrendRequest { Context = "Pump", Tags = new List<string> { "Pump" }, Start = start, End = DateTime.Now });
                wrapper.CheckRequests();
            }
            Assert.Single(wrapper.GetCompletedRequests());
        }

        [Fact]
        public void RemoteAuthenticationGivesTheLevelsOfTheUsersRanges()
        {
            StudioToolkit toolkit = new StudioToolkit();
            toolkit.Connect(Host, Port, "", "");
            using (RemoteAuthentication authentication = new RemoteAuthentication(toolkit.Handle))
            {
                Assert.False(authentication.Logon("engineer", "wrong"));
                Assert.True(authentication.Logon("engineer", "eng"));
                // Each array has 256 entries, one per level, and true marks the levels the user
                // may use: 0 to 100 at runtime, 0 to 50 for configuration.
                bool[] runtime = authentication.GetSecurityLevelArray(false);
                bool[] configuration = authentication.GetSecurityLevelArray(true);
                Assert.Equal(Enumerable.Range(0, 256).Select(l => l <= 100), runtime);
                Assert.Equal(Enumerable.Range(0, 256).Select(l => l <= 50), configuration);
                // Disposing the first object does not stop a second from logging on. Disposing the
                // first again leaves the second's check working, and the using block disposes it
                // once more.
                authentication.Dispose();
                RemoteAuthentication second = new RemoteAuthentication(toolkit.Handle);
                Assert.True(second.Logon("engineer", "eng"));
                authentication.Dispose();
                Assert.True(second.CheckSecurityLevel(100, false));
                second.Dispose();
            }
            toolkit.Dispose();
        }

        [Fact]
        public void WebFilesAreReadFromTheProjectsWebFolder()
        {
            StudioToolkit toolkit = new StudioToolkit();
            toolkit.Connect(Host, Port, "", "");
            // ReadWebFile gives a file's bytes from the project's web folder, or null when the
            // file is missing.
            Assert.Contains("Demo web folder", Encoding.UTF8.GetString(Helpers.ReadWebFile("index.html")));
            Assert.Null(Helpers.ReadWebFile("missing.html"));
            toolkit.Dispose();
        }
    }
}
