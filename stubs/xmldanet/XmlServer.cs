// Stand-in for the OPC XML-DA client library's server proxy: instead of SOAP calls, each URL names
// a small in-memory OPC XML-DA server (Simulation), seeded from OpcXmlServers.txt beside this
// assembly. No network traffic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using xmldanet.xmlda;

namespace xmldanet
{
    public class XmlServer : IDisposable
    {
        private const string ResultNamespace = "http://opcfoundation.org/webservices/XMLDA/1.0/";
        private readonly string _url;
        private bool _disposed;

        public XmlServer(string url)
        {
            _url = url;
            Timeout = 100000;
        }

        public ICredentials Credentials { get; set; }

        /// <summary>
        /// The stub stores Timeout, but no call here waits on it. On the SOAP proxy it bounds each
        /// request in milliseconds, with the same default of 100000.
        /// </summary>
        public int Timeout { get; set; }

        public void Dispose()
        {
            _disposed = true;
        }

        /// <summary>
        /// The server behind the URL, as a call over HTTP would reach it.
        /// </summary>
        private Simulation Connect()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);
            Simulation server = Simulation.At(_url);
            if (server == null)
                throw new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure);
            if (server.Credentials != null)
            {
                NetworkCredential given = Credentials == null ? null : Credentials.GetCredential(new Uri(_url), "Basic");
                if (given == null || given.UserName != server.Credentials.UserName || given.Password != server.Credentials.Password)
                    throw new WebException("The remote server returned an error: (401) Unauthorized.", WebExceptionStatus.ProtocolError);
            }
            return server;
        }

        private static XmlQualifiedName Result(string name)
        {
            return new XmlQualifiedName(name, ResultNamespace);
        }

        private static OPCError Error(string text)
        {
            return new OPCError { Text = text };
        }

        private static ItemValue Value(Simulation.Item item, RequestOptions options, string name, string handle)
        {
            ItemValue value = new ItemValue { ClientItemHandle = handle };
            if (options == null || options.ReturnItemName)
                value.ItemName = name;
            if (item == null)
            {
                value.ResultID = Result("E_UNKNOWNITEMNAME");
                return value;
            }
            value.Value = item.Value is Array ? ((Array)item.Value).Clone() : item.Value;
            value.Quality = new OPCQuality();
            if (options != null && options.ReturnItemTime)
            {
                value.Timestamp = item.Timestamp;
                value.TimestampSpecified = true;
            }
            return value;
        }

        /// <summary>
        /// Here status is an empty object, and locale and the request handle are ignored. An XML-DA
        /// server's reply fills the status with fields such as its start time, vendor info and
        /// product version.
        /// </summary>
        public ReplyBase GetStatus(string locale, string clientRequestHandle, out ServerStatus status)
        {
            Simulation server = Connect();
            status = new ServerStatus();
            return new ReplyBase { ServerState = server.State };
        }

        /// <summary>
        /// In this stub MaxAge is never looked at, and every found item comes back with good
        /// quality and its current value. An XML-DA server may answer from a cache no older than
        /// MaxAge and reports the item's own quality.
        /// </summary>
        public ReplyBase Read(RequestOptions options, ReadRequestItemList itemList, out ReplyItemList results, out OPCError[] errors)
        {
            Simulation server = Connect();
            var failed = new List<OPCError>();
            lock (server)
            {
                results = new ReplyItemList
                {
                    Items = (itemList.Items ?? new ReadRequestItem[0]).Select(request =>
                    {
                        ItemValue value = Value(server.Find(request.ItemName), options, request.ItemName, request.ClientItemHandle);
                        if (value.ResultID != null)
                            failed.Add(Error("The item name is not in the server address space: " + request.ItemName));
                        return value;
                    }).ToArray()
                };
            }
            errors = failed.ToArray();
            return new ReplyBase { ServerState = server.State };
        }

        private sealed class Reply
        {
            public ReplyBase Base;
            public ReplyItemList Results;
            public OPCError[] Errors;
        }

        private static IAsyncResult Begin(Func<Reply> call, AsyncCallback callback, object state)
        {
            Task<Reply> task = Task.Factory.StartNew(s => call(), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        private static ReplyBase End(IAsyncResult result, out ReplyItemList results, out OPCError[] errors)
        {
            Reply reply = ((Task<Reply>)result).Result;
            results = reply.Results;
            errors = reply.Errors;
            return reply.Base;
        }

        public IAsyncResult BeginRead(RequestOptions options, ReadRequestItemList itemList, AsyncCallback callback, object state)
        {
            return Begin(() =>
            {
                Reply reply = new Reply();
                reply.Base = Read(options, itemList, out reply.Results, out reply.Errors);
                return reply;
            }, callback, state);
        }

        public ReplyBase EndRead(IAsyncResult result, out ReplyItemList results, out OPCError[] errors)
        {
            return End(result, out results, out errors);
        }

        /// <summary>
        /// Stores each value converted to the item's type (whole arrays); unknown items, read-only
        /// items and values of another type fail.
        /// </summary>
        public ReplyBase Write(RequestOptions options, WriteRequestItemList itemList, bool returnValuesOnReply, out ReplyItemList results, out OPCError[] errors)
        {
            Simulation server = Connect();
            var failed = new List<OPCError>();
            var replies = new List<ItemValue>();
            lock (server)
            {
                foreach (ItemValue request in itemList.Items ?? new ItemValue[0])
                {
                    Simulation.Item item = server.Find(request.ItemName);
                    string result = item == null ? "E_UNKNOWNITEMNAME" : item.ReadOnly ? "E_READONLY" : server.Set(request.ItemName, request.Value) ? null : "E_BADTYPE";
                    ItemValue reply = returnValuesOnReply && result == null
                        ? Value(item, options, request.ItemName, request.ClientItemHandle)
                        : new ItemValue { ItemName = request.ItemName, ClientItemHandle = request.ClientItemHandle };
                    if (result != null)
                    {
                        reply.ResultID = Result(result);
                        failed.Add(Error("The item " + request.ItemName + " was not written: " + result));
                    }
                    replies.Add(reply);
                }
            }
            results = new ReplyItemList { Items = replies.ToArray() };
            errors = failed.ToArray();
            return new ReplyBase { ServerState = server.State };
        }

        public IAsyncResult BeginWrite(RequestOptions options, WriteRequestItemList itemList, bool returnValuesOnReply, AsyncCallback callback, object state)
        {
            return Begin(() =>
            {
                Reply reply = new Reply();
                reply.Base = Write(options, itemList, returnValuesOnReply, out reply.Results, out reply.Errors);
                return reply;
            }, callback, state);
        }

        public ReplyBase EndWrite(IAsyncResult result, out ReplyItemList results, out OPCError[] errors)
        {
            return End(result, out results, out errors);
        }

        /// <summary>
        /// A new polled subscription; the server revises a sampling rate below 100 ms.
        /// </summary>
        public ReplyBase Subscribe(RequestOptions options, SubscribeRequestItemList itemList, bool returnValuesOnReply, int subscriptionPingRate,
            out SubscribeReplyItemList results, out OPCError[] errors, out string serverSubHandle)
        {
            Simulation server = Connect();
            lock (server)
            {
                var subscription = new Simulation.Subscription
                {
                    Items = (itemList.Items ?? new SubscribeRequestItem[0]).ToList(),
                    Deadband = itemList.DeadbandSpecified ? itemList.Deadband : 0f,
                    PingRate = subscriptionPingRate,
                    LastPoll = DateTime.UtcNow,
                };
                foreach (SubscribeRequestItem request in subscription.Items)
                {
                    Simulation.Item item = server.Find(request.ItemName);
                    subscription.Sent[request.ClientItemHandle] = item == null ? null : item.Value;
                }
                serverSubHandle = Guid.NewGuid().ToString();
                server.Subscriptions[serverSubHandle] = subscription;
                results = new SubscribeReplyItemList();
                if (itemList.RequestedSamplingRateSpecified && itemList.RequestedSamplingRate < 100)
                {
                    results.RevisedSamplingRate = 100;
                    results.RevisedSamplingRateSpecified = true;
                }
                results.Items = returnValuesOnReply
                    ? subscription.Items.Select(r => new SubscribeItemValue { ItemValue = Value(server.Find(r.ItemName), options, r.ItemName, r.ClientItemHandle) }).ToArray()
                    : new SubscribeItemValue[0];
                errors = subscription.Items.Where(r => server.Find(r.ItemName) == null)
                    .Select(r => Error("The item name is not in the server address space: " + r.ItemName)).ToArray();
            }
            return new ReplyBase { ServerState = server.State };
        }

        /// <summary>
        /// For each known handle, the items that changed since its last poll (beyond the deadband),
        /// or all of them; no list when nothing changed. A subscription left unpolled longer than
        /// its ping rate has expired.
        /// </summary>
        public ReplyBase SubscriptionPolledRefresh(RequestOptions options, string[] serverSubHandles, DateTime holdTime, bool holdTimeSpecified,
            int waitTime, bool returnAllItems, out string[] invalidServerSubHandles, out SubscribePolledRefreshReplyItemList[] itemLists,
            out OPCError[] errors, out bool dataBufferOverflow)
        {
            // holdTime and waitTime are ignored here, so the reply comes at once. An XML-DA server
            // holds the reply until holdTime and then waits up to waitTime for a change before
            // answering.
            Simulation server = Connect();
            var invalid = new List<string>();
            var lists = new List<SubscribePolledRefreshReplyItemList>();
            lock (server)
            {
                DateTime now = DateTime.UtcNow;
                server.Expire(now);
                foreach (string handle in serverSubHandles)
                {
                    Simulation.Subscription subscription;
                    if (!server.Subscriptions.TryGetValue(handle, out subscription))
                    {
                        invalid.Add(handle);
                        continue;
                    }
                    subscription.LastPoll = now;
                    var changed = new List<ItemValue>();
                    foreach (SubscribeRequestItem request in subscription.Items)
                    {
                        Simulation.Item item = server.Find(request.ItemName);
                        object sent = subscription.Sent[request.ClientItemHandle];
                        if (item == null || !(returnAllItems || Simulation.Changed(sent, item.Value, subscription.Deadband)))
                            continue;
                        subscription.Sent[request.ClientItemHandle] = item.Value;
                        changed.Add(Value(item, options, request.ItemName, request.ClientItemHandle));
                    }
                    if (changed.Count > 0)
                        lists.Add(new SubscribePolledRefreshReplyItemList { SubscriptionHandle = handle, Items = changed.ToArray() });
                }
            }
            invalidServerSubHandles = invalid.ToArray();
            itemLists = lists.ToArray();
            errors = new OPCError[0];
            dataBufferOverflow = false;
            return new ReplyBase { ServerState = server.State };
        }

        /// <summary>
        /// An unknown handle throws InvalidOperationException in this stub. Through the SOAP proxy,
        /// a server fault arrives as a SoapException instead.
        /// </summary>
        public void SubscriptionCancel(string serverSubHandle, ref string clientRequestHandle)
        {
            Simulation server = Connect();
            lock (server)
            {
                if (!server.Subscriptions.Remove(serverSubHandle))
                    throw new InvalidOperationException("E_NOSUBSCRIPTION: unknown subscription " + serverSubHandle);
            }
        }

        /// <summary>
        /// The children of itemName ("" is the root), all at once; item names are paths split by '/'.
        /// </summary>
        public ReplyBase Browse(XmlQualifiedName[] propertyNames, string locale, string clientRequestHandle, string itemPath, string itemName,
            ref string continuationPoint, int maxElementsReturned, browseFilter browseFilter, string elementNameFilter, string vendorFilter,
            bool returnAllProperties, bool returnPropertyValues, bool returnErrorText, out BrowseElement[] elements, out OPCError[] errors, out bool moreElements)
        {
            // Only itemName and browseFilter are used. The name, vendor and property arguments,
            // maxElementsReturned and the continuation point are ignored, and moreElements is
            // always false. An XML-DA server may cut a browse short and return a continuation
            // point.
            Simulation server = Connect();
            string prefix = string.IsNullOrEmpty(itemName) ? "" : itemName + "/";
            lock (server)
            {
                var names = server.Items.Keys.Where(n => n.StartsWith(prefix, StringComparison.Ordinal)).ToList();
                if (names.Count == 0)
                {
                    elements = new BrowseElement[0];
                    errors = new[] { Error("Unknown branch " + itemName) };
                }
                else
                {
                    elements = names.Select(n => n.Substring(prefix.Length).Split('/')[0]).Distinct().Where(child =>
                    {
                        string full = prefix + child;
                        bool isItem = server.Items.ContainsKey(full);
                        bool hasChildren = names.Any(n => n.StartsWith(full + "/", StringComparison.Ordinal));
                        return browseFilter == browseFilter.all || (browseFilter == browseFilter.branch ? hasChildren : isItem);
                    }).Select(child => new BrowseElement { Name = child, ItemName = prefix + child }).ToArray();
                    errors = new OPCError[0];
                }
            }
            moreElements = false;
            return new ReplyBase { ServerState = server.State };
        }
    }

    /// <summary>
    /// An in-memory OPC XML-DA server, keyed by its URL: items with typed values, its state, and
    /// its polled subscriptions. Tests and the example reach it here; the client only through
    /// XmlServer.
    /// </summary>
    public class Simulation
    {
        public class Item
        {
            public object Value;
            public bool ReadOnly;
            public DateTime Timestamp;
        }

        internal class Subscription
        {
            public List<xmlda.SubscribeRequestItem> Items;
            public Dictionary<string, object> Sent = new Dictionary<string, object>();
            public float Deadband;
            public int PingRate;
            public DateTime LastPoll;
        }

        private static readonly Dictionary<string, Simulation> Servers = new Dictionary<string, Simulation>();

        internal readonly Dictionary<string, Item> Items = new Dictionary<string, Item>();
        internal readonly Dictionary<string, Subscription> Subscriptions = new Dictionary<string, Subscription>();

        public xmlda.serverState State { get; set; }

        /// <summary>
        /// When set, calls need these credentials.
        /// </summary>
        public NetworkCredential Credentials { get; set; }

        public int SubscriptionCount
        {
            get
            {
                lock (this)
                {
                    Expire(DateTime.UtcNow);
                    return Subscriptions.Count;
                }
            }
        }

        /// <summary>
        /// Drops the subscriptions left unpolled longer than their ping rate.
        /// </summary>
        internal void Expire(DateTime now)
        {
            foreach (var entry in Subscriptions.Where(e => e.Value.PingRate > 0 && (now - e.Value.LastPoll).TotalMilliseconds > e.Value.PingRate).ToList())
                Subscriptions.Remove(entry.Key);
        }

        static Simulation()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Simulation).Assembly.Location), "OpcXmlServers.txt");
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 4 || fields[0].StartsWith("#"))
                    continue;
                Get(fields[0]).Add(fields[1], Parse(fields[2], fields[3]), fields.Length > 4 && fields[4] == "readonly");
            }
        }

        private static object Parse(string type, string text)
        {
            Type scalar = type.StartsWith("int") ? typeof(int) : type.StartsWith("double") ? typeof(double) : type.StartsWith("bool") ? typeof(bool) : typeof(string);
            if (!type.EndsWith("[]"))
                return Convert.ChangeType(text, scalar, CultureInfo.InvariantCulture);
            string[] parts = text.Split(',');
            Array array = Array.CreateInstance(scalar, parts.Length);
            for (int i = 0; i < parts.Length; i++)
                array.SetValue(Convert.ChangeType(parts[i], scalar, CultureInfo.InvariantCulture), i);
            return array;
        }

        /// <summary>
        /// The server at url, created (empty and running) when there is none.
        /// </summary>
        public static Simulation Get(string url)
        {
            lock (Servers)
            {
                Simulation server;
                if (!Servers.TryGetValue(url, out server))
                    Servers[url] = server = new Simulation();
                return server;
            }
        }

        public static Simulation At(string url)
        {
            lock (Servers)
            {
                Simulation server;
                Servers.TryGetValue(url, out server);
                return server;
            }
        }

        /// <summary>
        /// Takes the server off its URL, so calls find no server there.
        /// </summary>
        public static void Remove(string url)
        {
            lock (Servers)
                Servers.Remove(url);
        }

        /// <summary>
        /// Puts a server back on a URL.
        /// </summary>
        public static void Restore(string url, Simulation server)
        {
            lock (Servers)
                Servers[url] = server;
        }

        public void Add(string name, object value, bool readOnly = false)
        {
            lock (this)
                Items[name] = new Item { Value = value, ReadOnly = readOnly, Timestamp = DateTime.UtcNow };
        }

        public Item Find(string name)
        {
            Item item;
            lock (this)
                Items.TryGetValue(name, out item);
            return item;
        }

        /// <summary>
        /// Stores a value converted to the item's type; false when it does not convert.
        /// </summary>
        public bool Set(string name, object value)
        {
            lock (this)
            {
                Item item = Find(name);
                Type type = item.Value.GetType();
                try
                {
                    if (type.IsArray)
                    {
                        Array source = (Array)value;
                        Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                        for (int i = 0; i < source.Length; i++)
                            array.SetValue(Convert.ChangeType(source.GetValue(i), type.GetElementType(), CultureInfo.InvariantCulture), i);
                        item.Value = array;
                    }
                    else
                    {
                        item.Value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture) ?? throw new InvalidCastException();
                    }
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is NullReferenceException)
                {
                    return false;
                }
                item.Timestamp = DateTime.UtcNow;
                return true;
            }
        }

        internal static bool Changed(object sent, object value, float deadbandPercent)
        {
            if (sent is Array || value is Array)
                return !(sent is Array && value is Array && ((Array)sent).Cast<object>().SequenceEqual(((Array)value).Cast<object>()));
            if (sent is IConvertible && value is IConvertible && !(value is string) && !(value is bool) && deadbandPercent > 0)
            {
                double before = Convert.ToDouble(sent), after = Convert.ToDouble(value);
                return Math.Abs(after - before) > Math.Abs(before) * deadbandPercent / 100.0;
            }
            return !Equals(sent, value);
        }
    }
}
