/*
 * Runs historical trend queries in two steps. SetTrendQuery checks each tag against the current
 * area, starts the request and stores the start and end ticks in the session. TrendData is then
 * polled until the request finishes, and it returns one TrendData per tag stamped with those
 * stored ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using StudioToolkitNet;
using StudioToolkitWrapper;
using MobileAccessConfiguration;
using StudioWebView.Model.Util;
using System.Web.SessionState;

namespace StudioWebView.Model
{
    public class Trend : ModelBase
    {
        public Trend(HttpApplicationState appState, HttpSessionState sessionState)
            : base(appState, sessionState )
        {

        }

        /// <summary>
        /// Code 2 rejects the whole query if any tag is missing from the current area, compared
        /// case-sensitively; an empty tags array passes this check. Code 1 means no trend object,
        /// and code 3 means the request did not start.
        /// </summary>
        public ServiceResult SetTrendQuery(string[] tags, long startTicks, long endTicks, int numSamples, int shortTimeOut, int longTimeOut)
        {
            StudioTrend trend = _sessionState["StudioTrend"] as StudioTrend;
            if (trend == null)
                return new ServiceResult(1, "Internal error, trend interface is null", null);

            Stack<AreaNode> stack = _sessionState["AreaStack"] as Stack<AreaNode>;
            AreaNode area = stack.Peek();
            foreach (string tag in tags)
            {
                IEnumerable<ProcessValue> pvs = area.ProcessValues.Where(a => a.TagName == tag);
                if (pvs.Count() == 0)
                {
                    return new ServiceResult(2, "Access denied, the current area does not have the tag specified configured", false);
                }
            }
            DateTime start = JSTicks2DateTime(startTicks);
            DateTime end = JSTicks2DateTime(endTicks);

            if (!trend.PerformRequest(tags, start, end, numSamples, shortTimeOut, longTimeOut))
            {
                return new ServiceResult(3, "Internal error, coult not start trend query", false);
            }

            // TrendData reads these keys back and unboxes them as long, so a successful call must
            // set them before results are read.
            _sessionState["TrendStartQuery"] = startTicks;
            _sessionState["TrendEndQuery"] = endTicks;
            return new ServiceResult(0, "", true);
        }

        public ServiceResult TrendData()
        {
            StudioTrend trend = _sessionState["StudioTrend"] as StudioTrend;

            // NoRequest gives code 1. Executing gives code 0 with Executing as data, so the client
            // knows to poll again.
            TrendRequestResult result = trend.CheckResult();
            if (result == TrendRequestResult.NoRequest)
            {
                return new ServiceResult(1, "Invalid request, SetTrendRequest not called", null);
            }
            if (result == TrendRequestResult.Executing)
            {
                return new ServiceResult(0, "", TrendRequestResult.Executing);
            }
            switch (result)
            {
                case TrendRequestResult.Ok:
                case TrendRequestResult.OkTagsNotFound:
                    Dictionary<string, List<TrendSample>> data = trend.GetRequestData();
                    if (data == null)
                    {
                        return new ServiceResult(0, "", TrendRequestResult.NoData);
                    }
                    List<TrendData> list = new List<TrendData>();
                    TrendData p;
                    foreach (KeyValuePair<string, List<TrendSample>> kvp in data)
                    {
                        
                        // Each tag's entry carries the stored query range and whether
                        // CheckHasMoreData reports more samples for that tag.
                        p = new TrendData(kvp.Key, (long)_sessionState["TrendStartQuery"], (long)_sessionState["TrendEndQuery"], trend.CheckHasMoreData(kvp.Key));
                        foreach (TrendSample sample in kvp.Value)
                        {
                            p.AddSample(sample);
                        }
                        list.Add(p);
                    }
                    // OkTagsNotFound still returns the samples found, with code 0 and a warning
                    // message.
                    if (result == TrendRequestResult.OkTagsNotFound)
                        return new ServiceResult(0, "The server could not find historical information for some of the tags you specified, please make sure these tags exist on the server trendData", list);
                    return new ServiceResult(0, "", list);
                // Any other result is returned as data under code 2.
                default:
                    return new ServiceResult(2, "Error to perform query", result);
            }

        }

    }
}
