/*
 * Makes one pass through the toolkit against the local runtime on port 1234. It covers a direct
 * variable write and read, tag and expression subscriptions, listing and acknowledging alarms, a
 * trend query over values just written, logon and security levels, one web file and the licence
 * count. Its waits are fixed sleeps or WaitFor polls, so which events print depends on how fast
 * the runtime answers.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using StudioToolkitNet;
using StudioToolkitWrapper;

// One short tour of the toolkit's jobs against the runtime at 127.0.0.1:1234.
class Program
{
    static void WaitFor(Func<bool> condition)
    {
        // Polls at most 200 times at 25 ms, about five seconds. A timeout is not reported.
        for (int i = 0; i < 200 && !condition(); i++)
            Thread.Sleep(25);
    }

    static void Main()
    {
        StudioToolkit toolkit = new StudioToolkit();
        Console.WriteLine("Connect: {0}, connected: {1}", toolkit.Connect("127.0.0.1", 1234, "", ""), toolkit.IsConnected);

        StudioVariable variable = toolkit.CreateVariable("Tag2");
        variable.StringValue = "5";
        Console.WriteLine("Tag2 written 5, read {0}", variable.StringValue);

        StudioTag tags = new StudioTag("127.0.0.1", 1234, "", "");
        StudioExpression expressions = new StudioExpression("127.0.0.1", 1234, "", "");
        tags.TagChanged += (s, e) => Console.WriteLine("Tag {0} changed: {1}", e.ChangedTag.TagName, e.ChangedTag.TagValue);
        expressions.ExpressionChanged += (s, e) => Console.WriteLine("Expression {0} = {1}", e.ChangedExpression.Expression, e.ChangedExpression.Value);
        tags.Subscribe("Tag1", true);
        expressions.Subscribe("Tag1 * 2", ExprType.Expression, true);
        // The sleeps give the subscriptions time to register, so the write of 7 to Tag1 can show
        // as a tag change and as the expression Tag1 * 2, which is 14.
        Thread.Sleep(300);
        tags.Write("Tag1", "7", "example", "console");
        Thread.Sleep(300);

        StudioAlarm alarms = new StudioAlarm("127.0.0.1", 1234, "", "");
        alarms.AlarmChanged += (s, e) => Console.WriteLine("Alarm {0} {1}: active {2}, ack required {3}", e.Alarm.TagName, e.Alarm.Type, e.Alarm.Active, e.Alarm.AckReq);
        Thread.Sleep(300);
        tags.Write("Level", "90", "example", "console");
        // Writing 90 to Level is meant to raise an alarm. The loop below lists every alarm and
        // acknowledges each one as user operator.
        WaitFor(() => alarms.Alarms != null && alarms.Alarms.Count > 0);
        foreach (AlarmItem alarm in alarms.Alarms.Values)
        {
            Console.WriteLine("Listed alarm {0}: {1}", alarm.Key, alarm.Message);
            alarm.UserName = "operator";
            alarms.Ack(alarm);
        }
        // Waits until no alarm still needs acknowledging, so the count printed is 0 unless the
        // wait timed out.
        WaitFor(() => alarms.Alarms.Values.All(a => !a.AckReq));
        Console.WriteLine("After the ack, alarms awaiting ack: {0}", alarms.Alarms.Values.Count(a => a.AckReq));

        // The window starts a second before the first write and ends a second after the request is
        // made, so the values 2, 4 and 6 fall inside it.
        DateTime start = DateTime.Now.AddSeconds(-1);
        foreach (string value in new[] { "2", "4", "6" })
        {
            tags.Write("Pressure", value, "example", "console");
            Thread.Sleep(100);
        }
        StudioTrend trend = new StudioTrend("127.0.0.1", 1234, "", "");
        trend.PerformRequest(new[] { "Pressure" }, start, DateTime.Now.AddSeconds(1), 100, 1, 10);
        // The request runs in the background, and its result is polled until it is no longer
        // Executing.
        WaitFor(() => trend.CheckResult() != TrendRequestResult.Executing);
        Console.WriteLine("Trend: {0}", trend.CheckResult());
        foreach (TrendSample sample in trend.GetRequestData()["Pressure"])
            Console.WriteLine("  {0:HH:mm:ss.fff} {1}", sample.TimeStamp, sample.Value);

        using (RemoteAuthentication authentication = new RemoteAuthentication(toolkit.Handle))
        {
            Console.WriteLine("Logon operator: {0}", authentication.Logon("operator", "op"));
            bool[] levels = authentication.GetSecurityLevelArray(false);
            // Indexes 0, 5, 10 and 11 must lie within the returned array, or this line throws.
            Console.WriteLine("Runtime levels 0, 5, 10, 11: {0} {1} {2} {3}", levels[0], levels[5], levels[10], levels[11]);
        }

        byte[] page = Helpers.ReadWebFile("index.html");
        // ReadWebFile gives null for a missing file, which prints as (none).
        Console.WriteLine("Web file index.html: {0}", page == null ? "(none)" : Encoding.UTF8.GetString(page).Trim());
        Console.WriteLine("Mobile Access licences: {0}", UN.GetMaxSMAConnections());

        tags.Dispose();
        expressions.Dispose();
        alarms.Dispose();
        trend.Dispose();
        toolkit.Dispose();
    }
}
