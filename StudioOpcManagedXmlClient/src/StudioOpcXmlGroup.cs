/*
 * Manages one numbered group of OPC XML-DA items: it holds the item slots, keeps a server
 * subscription in step with the slots' active flags and subscription settings, and runs queued
 * read and write requests in batches. SetItem, SetActive and SetSubscription set a changed flag,
 * and UpdateSubscription consumes that flag under a lock on the group to cancel and recreate the
 * subscription. Requests placed in ReadRequestPending or WriteRequestPending are run by
 * PerformReadRequest and PerformWriteRequest. These split the slots into batches, send each batch
 * through the XmlServer synchronously or asynchronously, and release the waiter through the
 * request's Completed event. Reply values are routed back to slots by their client item handle and
 * passed through OnDataChange, which maps quality, extracts array elements and reports to the
 * callbacks. A write first loads array values and learns unknown item types by reading, because
 * values are converted to each item's type before they are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using xmldanet;
using xmldanet.xmlda;
using System.Windows.Forms;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// Slots are indexed from zero inside the group, while trace and status messages show group and
    /// item numbers plus one.
    /// </summary>
    public class StudioOpcXmlGroup
    {
        /// <summary>
        /// Sized once in the constructor. A slot stays null until SetItem fills it, and its index
        /// is the item number passed to the callbacks.
        /// </summary>
        private StudioOpcXmlItem[] _items;
        private bool _enabled;
        private bool _subscriptionEnabled;
        private uint _publishRate;
        private float _percentDeadband;
        private string _startingNode;
        private int _number;
        /// <summary>
        /// Starts true, so the first UpdateSubscription call cancels and, if subscriptions are
        /// enabled, builds a subscription without any earlier change.
        /// </summary>
        private bool _subscriptionChanged = true;
        /// <summary>
        /// Kept as text and parsed with Int32.Parse in CreateSubscription, so it must hold an
        /// integer string when a subscription is created; otherwise the subscribe attempt throws
        /// and is only traced.
        /// </summary>
        private string _pingRate;
        /// <summary>
        /// Filled from Subscribe's out parameter and cleared by CancelSubscription. Null means no
        /// live subscription, which UpdateSubscription treats as a reason to subscribe again while
        /// subscriptions are enabled.
        /// </summary>
        private string _subscriptionHandle;

        /// <summary>
        /// Stored from the constructor argument; nothing in this class reads it.
        /// </summary>
        private bool _refreshOnStartup;

        /// <summary>
        /// Raised by OnDataChange for write replies carrying an error and by Write for items
        /// without a known type. PerformWriteRequest resets it at the start and after building the
        /// status.
        /// </summary>
        private int _failedWriteItemsCount = 0;
        private bool _hasWriteFailed = false;

        /// <summary>
        /// Raised by OnDataChange for read replies carrying an error, and reset by CompleteRead
        /// once it has built a status.
        /// </summary>
        private int _failedReadItemsCount = 0;
        private bool _hasReadFailed = false;
        public int Number { get { return _number; } set { _number = value; } }
        public bool SubscriptionChanged
        {
            get { return _subscriptionChanged; }
            set { _subscriptionChanged = value; }
        }

        public string SubscriptionHandle
        {
            get { return _subscriptionHandle; }
            set { _subscriptionHandle = value; }
        }



        /// <summary>
        /// Only sizes the slot array and stores settings. Items are added afterwards through
        /// SetItem, and subscription settings through SetSubscription.
        /// </summary>
        internal StudioOpcXmlGroup(int nGroup, int numItems, bool bRefreshNodesOnStartup, string pszStartingNode)
        {
            _number = nGroup;
            _items = new StudioOpcXmlItem[numItems];
            _refreshOnStartup = bRefreshNodesOnStartup;
            _startingNode = pszStartingNode;
        }

        /// <summary>
        /// Replaces the slot with a new item. An empty or null node id becomes -1; any other id
        /// goes through Convert.ToInt32, so "12" gives 12, while "x12" throws. The catch traces
        /// that, leaves the slot as it was and returns false.
        /// </summary>
        internal bool SetItem(int nItem, string pszItemPath, string pszNodeId, bool bActive)
        {
            if (nItem >= _items.Length || nItem < 0)
            {
                Trace(String.Format(Strings.SetItem, nItem+1, _number+1));
                return false;
            }

            try
            {
                int id = -1;
                if (!String.IsNullOrEmpty(pszNodeId))
                {
                    id = Convert.ToInt32(pszNodeId);
                }

                _items[nItem] = new StudioOpcXmlItem(pszItemPath, id, bActive, nItem, _startingNode);
                return true;
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.ConvertTypeException, _number+1, nItem+1, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Returns false only for an out-of-range index. Any other failure is traced and the method
        /// still returns true.
        /// </summary>
        internal bool SetActive(int nItem, bool bActive)
        {
            try
            {
                if (nItem >= _items.Length || nItem < 0)
                {
                    Trace(String.Format(Strings.SetActiveInvalidItem, _number+1, nItem+1));
                    return false;
                }

                // check if a new subscription needs to be created.

                bool bActive_old = _items[nItem].Active;

                // A slot that SetItem never filled is null, so this line throws and the catch
                // traces it.
                _items[nItem].Active = bActive;

                lock (this)
                {
                    // Only a real change of the active flag sets the changed flag. A flag that is
                    // already set is left alone here, because UpdateSubscription is the one that
                    // clears it.
                    if (!_subscriptionChanged)
                    {
                        _subscriptionChanged = (bActive_old != _items[nItem].Active) ? true : false;
                    }
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.SetActiveException, _number+1, nItem+1, e.Message));
            }
            return true;
        }

        /// <summary>
        /// With groupChanged false, the new enable, rate and deadband are stored. With groupChanged
        /// true, only the changed flag is set and the passed values are not stored. Always returns
        /// true.
        /// </summary>
        internal bool SetSubscription(bool enable, uint publishRate, bool groupChanged, float percentDeadband)
        {
            try
            {
                if (!groupChanged)
                {
                    // Any change of enable, rate or deadband marks the subscription for recreation
                    // on the next UpdateSubscription; a change already marked stays marked.
                    _subscriptionChanged |= ((enable != _subscriptionEnabled) ||
                                            (_publishRate != publishRate) ||
                                            (_percentDeadband != percentDeadband));

                    _subscriptionEnabled = enable;
                    _publishRate = publishRate;
                    _percentDeadband = percentDeadband;
                }
                else
                {
                    _subscriptionChanged = true;
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.SetSubscriptionException, _number+1, e.Message));
            }
            return true;
        }

        /// <summary>
        /// Time base for NeedSubscriptionPoll. ComputeNextPoll sets it to now; NeedSubscriptionPoll
        /// and PerformWriteRequest move it into the past.
        /// </summary>
        private DateTime _lastPoll;

        public bool Enable
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool SubscriptionEnabled { get { return _subscriptionEnabled; } }
        public bool Dead { get; set; }

        /// <summary>
        /// After this call NeedSubscriptionPoll stays false until the publish rate minus 250 ms has
        /// passed; with a rate of 1000 that is 750 ms.
        /// </summary>
        public void ComputeNextPoll()
        {
            _lastPoll = DateTime.Now;
        }

        /// <summary>
        /// True when the publish interval is within 250 ms of elapsing. Example: publish rate 1000
        /// ms fires once 750 ms have passed since the last poll. After firing, the last-poll time
        /// is set back by the publish rate minus 50 ms, so later calls keep returning true until
        /// ComputeNextPoll resets it.
        /// </summary>
        public bool NeedSubscriptionPoll
        {
            get
            {

                try
                {
                    if (!_subscriptionEnabled)
                    {
                        return false;
                    }

                    // Example: a rate of 500 with 300 ms elapsed gives 300 + 250 = 550, which is
                    // greater than 500, so the property returns true.
                    var diff = DateTime.Now - _lastPoll;
                    diff = diff.Add(new TimeSpan(0, 0, 0, 0, 250));

                    if (diff.TotalMilliseconds > _publishRate)
                    {
                        _lastPoll = DateTime.Now - new TimeSpan(0, 0, 0, 0, (int)_publishRate - 50);
                        return true;
                    }
                
                    return false;
                }
                catch (Exception e) 
                {
                    Trace(String.Format(Strings.SetSubscriptionException, _number + 1, e.Message));
                    return false;
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no handle. Otherwise it asks the server to drop the
        /// subscription; the handle is cleared whatever the outcome.
        /// </summary>
        public void CancelSubscription(XmlServer server)
        {
            try
            {
                if (_subscriptionHandle == null)
                {
                    return;
                }

                // Passed by reference to SubscriptionCancel; what comes back in it is not
                // examined.
                string errors = "1";

                Trace(String.Format(Strings.CancellingSubscription, Number + 1));
                // The lock object is static, so subscribe and cancel calls from every group are
                // sent to the server one at a time.
                lock (_subscriptionLock)
                {
                    server.SubscriptionCancel(_subscriptionHandle, ref errors);
                }
                Trace(String.Format(Strings.CancelledSubscription, Number + 1));
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.CancelSubscriptionException, _number + 1, e.Message));
            }
            finally
            {
                // Cleared in finally even when the cancel throws. The next UpdateSubscription with
                // subscriptions enabled then creates a fresh subscription instead of keeping a
                // handle of unknown state.
                _subscriptionHandle = null;
            }
        }

        /// <summary>
        /// Shared by all groups because it is static, not per instance.
        /// </summary>
        static object _subscriptionLock = new object();

        /// <summary>
        /// Subscribes every active slot, stores the handle the server returns, feeds the initial
        /// values through OnSubscriptionData, and queues a read when anything failed. Exceptions
        /// are traced through the callbacks.
        /// </summary>
        private void CreateSubscription(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                SubscribeRequestItemList itemsToSubscribe = new SubscribeRequestItemList();

                itemsToSubscribe.EnableBuffering = false;
                itemsToSubscribe.EnableBufferingSpecified = false;
                // The group's publish rate becomes the requested sampling rate for every item.
                itemsToSubscribe.RequestedSamplingRate = (int)_publishRate;
                itemsToSubscribe.RequestedSamplingRateSpecified = true;
                itemsToSubscribe.Deadband = _percentDeadband;
                // The deadband is marked as specified only when positive, so a zero or negative
                // value is not sent as a limit.
                if (_percentDeadband > 0)
                {
                    itemsToSubscribe.DeadbandSpecified = true;
                }

                List<SubscribeRequestItem> items = new List<SubscribeRequestItem>();

                // Rebuilt for every subscription. Position n lists the slots that receive an
                // update carrying client handle n.
                _subscriptionItems = new List<List<int>>();

                // the same item may be found more than once and need to send a
                // single item update to more than 1 array slot.
                Dictionary<string, int> dictionary = new Dictionary<string, int>();

                // Null and inactive slots are skipped. Example: slot 0 inactive and slots 1 and 2
                // active gives request handles "0" and "1", and _subscriptionItems of [[1], [2]].
                for (int ii = 0; ii < _items.Length; ii++)
                {
                    if (_items[ii] != null && _items[ii].Active)
                    {
                        if (dictionary.ContainsKey(_items[ii].ItemPath))
                        {
                            _subscriptionItems[dictionary[_items[ii].ItemPath]].Add(ii);
                            continue;
                        }

                        SubscribeRequestItem item = new SubscribeRequestItem();
                        _subscriptionItems.Add(new List<int>());

                        _subscriptionItems[items.Count].Add(ii);
                        // The handle is the item's position in the request list, not its slot
                        // number; OnSubscriptionData uses it to index _subscriptionItems.
                        item.ClientItemHandle = items.Count.ToString();
                        item.ItemName = _items[ii].ItemPath;

                        items.Add(item);
                    }
                }

                itemsToSubscribe.Items = items.ToArray();

                // create request options.
                RequestOptions options = new RequestOptions();

                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                options.ClientRequestHandle = _number.ToString();

                server.Timeout = 10000;

                callbacks.Trace(string.Format(Strings.CreatingSubscription, Number+1));

                SubscribeReplyItemList result = null;
                OPCError[] errors = null;

                lock (_subscriptionLock)
                {
                    // PingRate is parsed before the call is made, so non-numeric text throws here
                    // without contacting the server, and the outer catch traces it.
                    server.Subscribe(
                            options,
                            itemsToSubscribe,
                            true,
                            Int32.Parse(PingRate),
                            out result,
                            out errors,
                            out _subscriptionHandle);
                }
                callbacks.Trace(string.Format(Strings.CreatedSubscription, Number+1));

                // check for modified publishing rate.
                if (result != null)
                {
                    // A server may revise the sampling rate. The change is only traced, and
                    // _publishRate keeps the requested value, which NeedSubscriptionPoll still
                    // uses.
                    if (result.RevisedSamplingRateSpecified &&
                        result.RevisedSamplingRate != itemsToSubscribe.RequestedSamplingRate)
                    {
                        callbacks.Trace(string.Format(Strings.RevisedPublishRate, Number+1, itemsToSubscribe.RequestedSamplingRate, result.RevisedSamplingRate));
                    }
                }

                bool bErrorsFound = false;

                // Each returned error is traced, and any one of them marks the subscription as
                // needing a follow-up read.
                if (errors != null && errors.Length > 0)
                {
                    foreach(OPCError error in errors)
                    {
                        bErrorsFound = true;

                        callbacks.Trace(string.Format(Strings.SubscribeCreateError, _number+1, error.Text));
                    }
                }

                // apply initial values to cache.
                if (result != null && result.Items != null)
                {
                    int length = result.Items.Length;

                    for (int ii = 0; ii < length; ii++)
                    {
                        // An initial value without quality is counted as a failure but is still
                        // passed on; GetStatusCode reports a missing quality as good.
                        if (result.Items[ii].ItemValue.Quality == null)
                        {
                            bErrorsFound = true;
                        }

                        OnSubscriptionData(result.Items[ii].ItemValue, callbacks);
                    }
                }

                // Queues a synchronous read of the whole group in batches of 50 with a maximum age
                // of 1000, which the next PerformReadRequest runs. It replaces any read request
                // already pending.
                if (bErrorsFound)
                {
                    StudioXmlReadRequest rreq = new StudioXmlReadRequest();
                    rreq.Group = _number;
                    rreq.MaxItemsPerRead = 50;
                    rreq.MaxAging = 1000;
                    rreq.Async = false;
                    ReadRequestPending = rreq;
                }
            }
            catch (System.Exception e)
            {
                callbacks.Trace(String.Format(Strings.SubscribeError, _number + 1, e.Message));
            }
        }

        /// <summary>
        /// The client handle selects an entry of _subscriptionItems, and every slot listed there
        /// gets the value through OnDataChange with a null type, which is reported as a
        /// subscription update. A non-numeric handle throws and is traced.
        /// </summary>
        internal void OnSubscriptionData(ItemValue itemValue, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                if (itemValue != null)
                {
                    int index = Convert.ToInt32(itemValue.ClientItemHandle);

                    // Handles beyond the list built by the last CreateSubscription are traced and
                    // dropped.
                    if (_subscriptionItems.Count <= index)
                    {
                        callbacks.Trace(String.Format(Strings.InvalidResponse, _number+1, index+1));
                        return;
                    }

                    foreach (int jj in _subscriptionItems[index])
                    {
                        if (itemValue.Value != null)
                        {
                            OnDataChange(jj, itemValue, callbacks, null);
                        }
                        else
                        {
                            OnDataChange(jj, itemValue, callbacks, null);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                callbacks.Trace(String.Format(Strings.ConvertTypeGroupException, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Rebuilds the subscription when needed: it cancels any existing one and creates a new one
        /// only when subscriptions are enabled. Exceptions are swallowed without a trace.
        /// </summary>
        internal void UpdateSubscription(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                // clear changed flag.
                bool changed = false;

                lock (this)
                {
                    // Also counts as changed when subscriptions are enabled but no handle exists,
                    // for example after a failed subscribe, so each call retries.
                    changed = _subscriptionChanged || (_subscriptionEnabled && _subscriptionHandle == null);
                    // Cleared before the rebuild starts, so a change made by SetActive during the
                    // rebuild sets the flag again for the next call.
                    _subscriptionChanged = false;
                }

                // create new subscription.
                if (changed)
                {
                    // cancel the subscription if one already exists.
                    CancelSubscription(server);

                    // When subscriptions are disabled, the old subscription is only cancelled and
                    // no new one is made.
                    if (_subscriptionEnabled)
                    {
                        CreateSubscription(server, callbacks);
                        // update status - connected, once the server has given a handle.
                        if (_subscriptionHandle != null)
                            callbacks.OnUpdateStatus(_number, StatusType.eReadStatus, new StudioXmlStatus(1, String.Format(Strings.Subscriptionstatus)));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each pending request gets status -2 and its Completed event is set, so a thread waiting
        /// on it wakes up. The lock on this is reentrant, so the property setters taking the same
        /// lock inside do not block.
        /// </summary>
        internal void CancelRequests()
        {
            lock (this)
            {
                // cancel any requests.
                if (this.WriteRequestPending != null)
                {
                    this.WriteRequestPending.Status = new StudioXmlStatus(-2, Strings.WriteRequestCancelled);
                    this.WriteRequestPending.Completed.Set();
                    this.WriteRequestPending = null;
                }

                if (this.ReadRequestPending != null)
                {
                    this.ReadRequestPending.Status = new StudioXmlStatus(-2, Strings.ReadRequestCancelled);
                    this.ReadRequestPending.Completed.Set();
                    this.ReadRequestPending = null;
                }
            }                        
        }

        /// <summary>
        /// Guarded by the same monitor that protects the changed flag. Each get returns a snapshot,
        /// so two successive reads can see different requests if another thread sets one in
        /// between.
        /// </summary>
        internal StudioXmlReadRequest ReadRequestPending
        {
            get
            {
                StudioXmlReadRequest rreq;

                lock (this)
                {
                    rreq = _rreq;
                }

                return rreq;
            }

            set
            {
                lock (this)
                {
                    _rreq = value;
                }
            }
        }

        /// <summary>
        /// Completion for BeginRead from Read or RetrieveItemTypes. It uses the server and
        /// callbacks last stored in the fields, not values carried with the call.
        /// </summary>
        private void ReadResult(IAsyncResult ar)
        {
            try
            {
                ReplyItemList results = null;
                OPCError[] errors = null;

                ReplyBase reply = _asyncReadServer.EndRead(ar, out results, out errors);
                CompleteRead(reply, results, errors, _asyncReadCallBack);
            }
            catch (Exception e)
            {
                // An exception becomes a one-element error array, so CompleteRead reports read
                // status -1 with the message and still calls OnCompleteRead.
                CompleteRead(null, null, new OPCError[] { new OPCError { Text = e.Message } }, _asyncReadCallBack);
            }
        }

        /// <summary>
        /// Places reply values into slots using _itemToItemValue, which describes the request built
        /// most recently.
        /// </summary>
        private void CompleteRead(ReplyBase reply, ReplyItemList replyList, OPCError[] err, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                if (callbacks != null)
                {
                    if (reply != null)
                    {
                        // update server state - read.
                        callbacks.OnUpdateStatus(_number, StatusType.eConnectionStatus, new StudioXmlStatus(((int)reply.ServerState) + 1, reply.ServerState.ToString()));
                    }
                }

                // With no reply list, the read status becomes -1 carrying the first error text or
                // a generic message; the finally block still calls OnCompleteRead.
                if (replyList == null)
                {
                    if (callbacks != null)
                    {
                        if (err != null && err.Length > 0)
                        {
                            callbacks.OnUpdateStatus(_number, StatusType.eReadStatus, new StudioXmlStatus(-1, String.Format(Strings.Errormessage, _number+1, err[0].Text)));
                        }
                        else
                        {
                            callbacks.OnUpdateStatus(_number, StatusType.eReadStatus, new StudioXmlStatus(-1, String.Format(Strings.ReadError)));
                        }
                    }
                    return;
                }

                // extract list of item that was read.
                ItemValue[] readItems = replyList.Items;

                // The number of slots in the batch, taken from the map built by the last Read or
                // RetrieveItemTypes call.
                int count = _itemToItemValue.Length;

                // get the offet of the first item in the group.
                int index = Convert.ToInt32(readItems[0].ClientItemHandle);

                if (callbacks != null)
                {
                    for (int ii = 0; ii < count; ii++)
                    {
                        OnDataChange(ii + index, readItems[_itemToItemValue[ii]], callbacks, "Read");
                    }

                    IStudioOpcStatus status;

                    // Failures were counted by OnDataChange in the loop above and are compared
                    // with the group's total slot count, not this batch's. Fewer failures give
                    // status 2 with the count; as many or more give -1. The counters are then
                    // reset.
                    if (_hasReadFailed)
                    {
                        if (_items.Length > _failedReadItemsCount)
                        {
                            status = new StudioXmlStatus(2, String.Format(Strings.ReadStatusFailedToOneItem, _failedReadItemsCount));
                        }
                        else
                        {
                            status = new StudioXmlStatus(-1, String.Format(Strings.ReadStatusFailedToAllItems));
                        }
                        _hasReadFailed = false;
                        _failedReadItemsCount = 0;
                    }
                    else
                    {
                        status = new StudioXmlStatus(1, String.Format(Strings.ReadStatus));
                    }

                    callbacks.OnUpdateStatus(_number, StatusType.eReadStatus, status);
                    // A synchronous Read hands this status back to its caller.
                    if (ReadRequestPending != null)
                    {
                        ReadRequestPending.Status = status;
                    }
                }
                else
                {
                    // Without callbacks, as when RetrieveItemTypes runs for PerformWriteRequest,
                    // nothing is reported. Each slot whose reply has no error and a value gets its
                    // DataType from that value's runtime type.
                    for (int ii = 0; ii < count; ii++)
                    {                            
                        int index2 = ii + index;
                        StudioOpcXmlItem item = _items[index2];
                        ItemValue itemValue = readItems[_itemToItemValue[ii]];
                        if (readItems[_itemToItemValue[ii]].ResultID == null)
                        {
                            if (itemValue.Value != null)
                            {
                                item.DataType = itemValue.Value.GetType();
                                continue;
                            }   
                        }                        
                    
                    }
                }                
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.CompleteReadException, _number+1, e.Message));
            }
            finally
            {
                if (callbacks != null)
                {
                    // Runs on every path when callbacks are given, including error replies and
                    // exceptions.
                    callbacks.OnCompleteRead(_number);
                }
            }
        }

        /// <summary>
        /// Runs the pending read request in batches and then releases it. It returns quietly when
        /// no request is pending.
        /// </summary>
        internal void PerformReadRequest(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                // Stored before the pending check, so Trace and asynchronous completions use these
                // even when there is nothing to read.
                _asyncReadServer = server;
                _asyncReadCallBack = callbacks;

                if (ReadRequestPending == null)
                {
                    return;
                }

                // Ceiling of slots divided by batch size. Example: 120 slots with 50 per read
                // gives 2, plus 1 for the remaining 20, so the batches are 0–49, 50–99 and
                // 100–119.
                int nGroups = (ReadRequestPending.MaxItemsPerRead > 0)
                     ? _items.Length / ReadRequestPending.MaxItemsPerRead
                     : 1;

                if (_items.Length % ReadRequestPending.MaxItemsPerRead != 0)
                {
                    nGroups++; 
                }

                for (int jj = 0; jj < nGroups; jj++)
                {
                    int startIndex = jj * ReadRequestPending.MaxItemsPerRead;
                    int stopIndex = (startIndex + ReadRequestPending.MaxItemsPerRead);

                    if (stopIndex > _items.Length)
                    {
                        stopIndex = _items.Length;
                    }

                    int noOfItems = (stopIndex - startIndex);

                    // Each batch goes through Read, which reports values and status before
                    // returning when the request is synchronous.
                    Read(server, callbacks, (jj * ReadRequestPending.MaxItemsPerRead), noOfItems, ReadRequestPending.MaxAging, ReadRequestPending.Async);    
                }
                
                // Completed is signalled once every batch has been issued, after the request is
                // cleared. Replies to asynchronous batches are handled later in ReadResult.
                StudioXmlReadRequest done = ReadRequestPending;
                ReadRequestPending = null;
                done.Completed.Set();
            }
            catch (Exception e)
            {
                // client error.
                callbacks.OnUpdateStatus(_number, StatusType.eReadStatus, new StudioXmlStatus(-1, String.Format(Strings.ReadError)));
                // On an exception, the request is signalled before it is cleared, the reverse
                // order of the normal path.
                ReadRequestPending.Completed.Set();
                ReadRequestPending = null;

                callbacks.Trace(String.Format(Strings.ReadGroupException, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Sends one batch of count slots starting at startIndex. It returns true once the request
        /// is sent or completed, and false when building or sending it threw.
        /// </summary>
        public bool Read(XmlServer server, IStudioOpcClientCallBacks callbacks, int startIndex, int count, int nMaxAging, bool bAsync)
        {
            try
            {
                // Create a dictionary to map each item to an itemValue(s).
                Dictionary<string, int> dict = new Dictionary<string, int>();

                ReadRequestItemList itemsToRead = new ReadRequestItemList();
                List<ReadRequestItem> items = new List<ReadRequestItem>();

                // CompleteRead and CompleteWrite use this shared field to place reply values, so
                // it always describes whichever request was built last.
                _itemToItemValue = new int[count];

                for (int ii = 0; ii < count; ii++)
                {
                    StudioOpcXmlItem item = _items[ii + startIndex];

                    // Each path is requested only once. Example: slots with paths A, B, A give
                    // request items A and B and a map of [0, 1, 0], so both A slots receive the
                    // same reply item.
                    if (dict.ContainsKey(item.ItemPath))
                    {
                        _itemToItemValue[ii] = dict[item.ItemPath];                        
                        continue;
                    }

                    dict.Add(item.ItemPath, items.Count);
                    _itemToItemValue[ii] = items.Count; ;                    
                    
                    // Create a new request item.
                    ReadRequestItem newItem = new ReadRequestItem();
                    newItem.ItemName = item.ItemPath;
                    newItem.MaxAge = nMaxAging;
                    // MaxAge is only marked as specified when it is positive.
                    newItem.MaxAgeSpecified = nMaxAging > 0;
                    // The handle is the slot number of the first slot with this path; CompleteRead
                    // takes the first reply's handle as the batch offset.
                    newItem.ClientItemHandle = (ii + startIndex).ToString();
                    items.Add(newItem);
                }

                // assign the items to the server.
                itemsToRead.Items = items.ToArray();

                // specify default max age.
                itemsToRead.MaxAge = nMaxAging;

                // group not restricted to asynchronous mode.
                {
                    // create default options.
                    RequestOptions options = new RequestOptions();

                    options.ReturnErrorText = true;
                    options.ReturnItemTime = true;
                    options.ReturnDiagnosticInfo = true;
                    options.ReturnItemName = false;
                    options.ReturnItemPath = false;

                    // check the execution model.
                    if (bAsync)
                    {                        
                        // Passed to BeginRead as state; ReadResult does not examine it.
                        object handle = "read";

                        _asyncReadCallBack = callbacks;

                        server.BeginRead(options, itemsToRead, new AsyncCallback(ReadResult), handle);
                    }
                    else
                    {
                        ReplyItemList results = null;
                        OPCError[] errors = null;

                        // validate the items.
                        ReplyBase reply = server.Read(options, itemsToRead, out results, out errors);
                        CompleteRead(reply, results, errors, callbacks);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.ReadException, _number+1, e.Message));
                return false;
            }
        }
                
        /// <summary>
        /// Turns one reply value into an OpcValue for slot numItem. The type is "Read", "Write" or
        /// null, and null means a subscription update.
        /// </summary>
        private void OnDataChange(int numItem, ItemValue itemValue, IStudioOpcClientCallBacks callbacks, string type)
        {
            try
            {
                OpcValue value = new OpcValue();

                StudioOpcXmlItem item = _items[numItem];

                // A server error for the item still sends a value with status 0 and no value to
                // the callbacks, including for writes. Read and write errors also feed the failure
                // counters used to build the status.
                if (itemValue.ResultID != null)
                {
                    if (type == "Write")
                    {
                        callbacks.Trace(String.Format(Strings.WriteItem, _number + 1, numItem + 1, item.ItemPath, itemValue.ResultID.Name));
                        _failedWriteItemsCount++;
                        _hasWriteFailed = true;
                    }
                    else if (type == "Read")
                    {
                        callbacks.Trace(String.Format(Strings.ReadItem, _number + 1, numItem + 1, item.ItemPath, itemValue.ResultID.Name));
                        _failedReadItemsCount++;
                        _hasReadFailed = true;
                    }
                    else
                    {
                        callbacks.Trace(String.Format(Strings.SubScribeItem, _number + 1, numItem + 1, item.ItemPath, itemValue.ResultID.Name));
                    }
                    value = new OpcValue();
                    value.StatusCode = 0;
                    value.Value = null;

                    if (itemValue.TimestampSpecified)
                    {
                        value.TimeStamp = itemValue.Timestamp;
                    }
                    else
                    {
                        value.TimeStamp = DateTime.Now;
                    }

                    callbacks.OnDataChange(this._number, numItem, value);
                    return;
                }

                if (type == null)
                {
                    type = "Subscribe";
                }


                // Quality comes from GetStatusCode, so a missing or unmapped quality is reported
                // as good.
                value.StatusCode = GetStatusCode(itemValue.Quality);

                // The reply carries the whole array, and only the element at ArrayIndex is
                // reported. A non-array reply is passed on whole with a trace. An index past the
                // end is traced and leaves the value null, so nothing is forwarded.
                if (item.IsArray)
                {
                    Array array = itemValue.Value as Array;

                    if (array == null)
                    {
                        callbacks.Trace(String.Format(Strings.ReadArrayError, _number+1, numItem+1));
                        value.Value = itemValue.Value;
                    }
                    else
                    {
                        if (array.Length <= item.ArrayIndex)
                        {
                            callbacks.Trace(String.Format(Strings.ReadItemArray, _number+1, 
                                numItem+1, 
                                array.Length));
                        }
                        else
                        {
                            value.Value = array.GetValue(item.ArrayIndex);
                        }
                    }
                }
                else
                {
                    value.Value = itemValue.Value;
                }
               
                if (itemValue.TimestampSpecified)
                {
                    value.TimeStamp = itemValue.Timestamp;
                }
                else
                {
                    value.TimeStamp = DateTime.Now;
                }

                // A null value is neither reported nor used for the type. For a non-null value
                // DataType becomes its runtime type, which for array items is the element's type.
                // Successful write replies update the type but are not forwarded.
                if (value.Value != null)
                {
                    _items[numItem].DataType = value.Value.GetType();
                    
                    if (type != "Write")
                    {
                        callbacks.OnDataChange(this._number, numItem, value);
                    }
                }

            }
            catch (System.Exception e)
            {
                callbacks.Trace(String.Format(Strings.GroupItemException, _number + 1, numItem + 1, e.Message, type));
            }
        }

        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<qualityBits, Opc.Da.qualityBits> _qualityMap = new Dictionary<qualityBits, Opc.Da.qualityBits>();

        /// <summary>
        /// Null quality returns good. A quality not in the map makes the lookup throw, and the
        /// catch also returns good, so only mapped non-good qualities give other codes.
        /// </summary>
        public uint GetStatusCode(OPCQuality quality)
        {
            try
            {
                if (quality == null)
                {
                    return (uint)Opc.Da.qualityBits.good;
                }

                return (uint)_qualityMap[quality.QualityField];
            }
            catch (System.Exception)
            {
                return (uint)Opc.Da.qualityBits.good;
            }
        }

        /// <summary>
        /// Adds 16 entries, one for each quality name, pairing each xmldanet value with the Opc.Da
        /// value of the same name. It runs once before the type is first used; an exception shows a
        /// message box and leaves the map partly filled.
        /// </summary>
        static StudioOpcXmlGroup()
        {
            // map quality.
            try
            {
                _qualityMap.Add(qualityBits.bad, Opc.Da.qualityBits.bad);
                _qualityMap.Add(qualityBits.badCommFailure, Opc.Da.qualityBits.badCommFailure);
                _qualityMap.Add(qualityBits.badConfigurationError, Opc.Da.qualityBits.badConfigurationError);
                _qualityMap.Add(qualityBits.badDeviceFailure, Opc.Da.qualityBits.badDeviceFailure);
                _qualityMap.Add(qualityBits.badLastKnownValue, Opc.Da.qualityBits.badLastKnownValue);
                _qualityMap.Add(qualityBits.badNotConnected, Opc.Da.qualityBits.badNotConnected);
                _qualityMap.Add(qualityBits.badOutOfService, Opc.Da.qualityBits.badOutOfService);
                _qualityMap.Add(qualityBits.badSensorFailure, Opc.Da.qualityBits.badSensorFailure);
                _qualityMap.Add(qualityBits.badWaitingForInitialData, Opc.Da.qualityBits.badWaitingForInitialData);
                _qualityMap.Add(qualityBits.good, Opc.Da.qualityBits.good);
                _qualityMap.Add(qualityBits.goodLocalOverride, Opc.Da.qualityBits.goodLocalOverride);
                _qualityMap.Add(qualityBits.uncertain, Opc.Da.qualityBits.uncertain);
                _qualityMap.Add(qualityBits.uncertainEUExceeded, Opc.Da.qualityBits.uncertainEUExceeded);
                _qualityMap.Add(qualityBits.uncertainLastUsableValue, Opc.Da.qualityBits.uncertainLastUsableValue);
                _qualityMap.Add(qualityBits.uncertainSensorNotAccurate, Opc.Da.qualityBits.uncertainSensorNotAccurate);
                _qualityMap.Add(qualityBits.uncertainSubNormal, Opc.Da.qualityBits.uncertainSubNormal);
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Guarded by the same lock as ReadRequestPending, and returns a snapshot in the same way.
        /// </summary>
        internal StudioXmlWriteRequest WriteRequestPending
        {
            get
            {
                StudioXmlWriteRequest rreq;

                lock (this)
                {
                    rreq = _wreq;
                }

                return rreq;
            }

            set
            {
                lock (this)
                {
                    _wreq = value;
                }
            }
        }

        /// <summary>
        /// Stored unchecked; its text is only parsed when a subscription is created.
        /// </summary>
        public string PingRate
        {
            get
            {
                return _pingRate;
            }
            set
            {
                _pingRate = value;
            }
        }

        /// <summary>
        /// The order matters: ReadArrays loads current array values so one element can be changed
        /// and the whole array sent, and RetrieveItemTypes fills missing DataType values. Only then
        /// does Write convert and send, and it skips items still lacking a type.
        /// </summary>
        internal void PerformWriteRequest(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            _asyncReadServer = server;
            _asyncReadCallBack = callbacks;

            if (WriteRequestPending == null)
            {
                return;
            }
          
            // Sets the last-poll time back so the next NeedSubscriptionPoll check returns true
            // after the write. This TimeSpan constructor takes days, hours, minutes and seconds,
            // so a publish rate of 1000 moves the time back 1000 seconds.
            _lastPoll = DateTime.Now - new TimeSpan(0, 0, 0, (int)_publishRate);            

            // Each request's status counts only its own failed items.
            _hasWriteFailed = false;
            _failedWriteItemsCount = 0;

            try
            {
                // With null callbacks, the read values go to CompleteWrite's caching branch and
                // are stored as ArrayValue, not reported.
                ReadArrays(server, null);

                // Type discovery covers every slot in batches, using the same ceiling calculation
                // as reads.
                int nGroups = (WriteRequestPending.MaxItemsPerWrite > 0)
                     ? _items.Length / WriteRequestPending.MaxItemsPerWrite
                     : 1;

                if (_items.Length % WriteRequestPending.MaxItemsPerWrite != 0)
                {
                    nGroups++;
                }

                for (int jj = 0; jj < nGroups; jj++)
                {
                    int startIndex = jj * WriteRequestPending.MaxItemsPerWrite;
                    int stopIndex = (startIndex + WriteRequestPending.MaxItemsPerWrite);

                    if (stopIndex > _items.Length)
                    {
                        stopIndex = _items.Length;
                    }

                    int noOfItems = (stopIndex - startIndex);

                    // Synchronous with null callbacks, so CompleteRead only records DataType for
                    // each slot and reports nothing.
                    RetrieveItemTypes(server, null, (jj * WriteRequestPending.MaxItemsPerWrite), noOfItems, 0, false);
                    
                }

                // Write batches are counted over the values array. Example: 120 values with 50 per
                // write give 3 batches of 50, 50 and 20. A request naming a single item always
                // uses one batch.
                int nWriteGroups = (WriteRequestPending.MaxItemsPerWrite > 0)
                    ? WriteRequestPending.values.Length / WriteRequestPending.MaxItemsPerWrite
                    : 1;

                if (WriteRequestPending.values.Length % WriteRequestPending.MaxItemsPerWrite != 0)
                {
                    nWriteGroups++;
                }

                if (WriteRequestPending.items.Length == 1)
                    nWriteGroups = 1;

                for (int jj = 0; jj < nWriteGroups; jj++)
                {
                    int startIndex = jj * WriteRequestPending.MaxItemsPerWrite;
                    int stopIndex = (startIndex + WriteRequestPending.MaxItemsPerWrite);

                    if (stopIndex > WriteRequestPending.values.Length)
                    {
                        stopIndex = WriteRequestPending.values.Length;
                    }

                    int noOfItems = (stopIndex - startIndex);

                    // The values and items arrays are indexed in parallel: items[k] is the slot
                    // that receives values[k].
                    Write(server, callbacks, (jj * WriteRequestPending.MaxItemsPerWrite), noOfItems, WriteRequestPending.values, WriteRequestPending.items, WriteRequestPending.Async);
                }
                                
                // Status 2 means some writes failed and -1 means all failed.
                if (_hasWriteFailed)
                {
                    // Failures are compared with the number of items in the request, which
                    // includes items Write skipped for lacking a type.
                    if (WriteRequestPending.items.Length > _failedWriteItemsCount)
                    {
                        WriteRequestPending.Status = new StudioXmlStatus(2, String.Format(Strings.WriteStatusFailedToOneItem, _failedWriteItemsCount));
                    }
                    else
                    {
                        WriteRequestPending.Status = new StudioXmlStatus(-1, String.Format(Strings.WriteStatusFailedToAllItems));
                    }
                    _hasWriteFailed = false;
                    _failedWriteItemsCount = 0;
                }
                else
                {
                    WriteRequestPending.Status = new StudioXmlStatus(1, String.Format(Strings.WriteStatus));
                }
                
                callbacks.OnUpdateStatus(_number, StatusType.eWriteStatus, WriteRequestPending.Status);

                // The request is cleared before it is signalled, so the waiter's next call is taken.
                StudioXmlWriteRequest done = WriteRequestPending;
                WriteRequestPending = null;
                done.Completed.Set();
                callbacks.OnCompleteWrite(_number);
            }
            catch (System.Exception e)
            {
              
                // On an exception the waiter is released and OnCompleteWrite is called, while the
                // error itself goes only to the trace.
                WriteRequestPending.Completed.Set();
                WriteRequestPending = null;
                callbacks.OnCompleteWrite(_number);
                callbacks.Trace(String.Format(Strings.WriteException, _number+1, e.Message));
            }
        }

        /// <summary>
        /// A bool is returned as it is. Anything else goes through Convert.ToInt32 and gives true
        /// when nonzero, so 2.7 rounds to 3 and gives true while 0.4 gives false. Values that
        /// cannot be converted give false.
        /// </summary>
        private bool GetBooleanValue(object value)
        {
            try
            {
                if (value is Boolean)
                {
                    return (Boolean)value;
                }

                int result = Convert.ToInt32(value);

                return (result != 0);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the new value into toSetValue, converted to the item's type. For array items it
        /// changes one element of the current array.
        /// </summary>
        public void SetWriteItemValue(StudioOpcXmlItem item, OpcValue value, ItemValue toSetValue)
        {
            Type type = item.DataType;

            // check if changing the value of an array element.
            if (item.IsArray)
            {
                // get the current array value.
                if (toSetValue.Value == null)
                {
                    // The first element written for this path in a batch starts from the cached
                    // ArrayValue. A later element for the same path finds Value already set,
                    // because Write shares one ItemValue per path, so all element changes land in
                    // one array.
                    toSetValue.Value = item.ArrayValue;
                }

                // copy as a bool array.
                if (type != null && type == typeof(bool[]))
                {
                    // Elements of a bool array are converted with GetBooleanValue, so numbers
                    // written to them become true or false.
                    value.Value = GetBooleanValue(value.Value);
                }

                // modify an existing array
                Array array = toSetValue.Value as Array;

                // The value is converted to the type of element 0 and stored at ArrayIndex. An
                // empty array or a missing cached array throws here, and Write's inner catch
                // swallows it.
                array.SetValue(Convert.ChangeType(value.Value, array.GetValue(0).GetType()), item.ArrayIndex);
                return;
            }

            // handle fundamental types.
            if (type != null)
            {
                // convert to a boolean.
                if (type == typeof(bool))
                {
                    // Bool items go through GetBooleanValue, so a written 1 or 0 becomes true or
                    // false rather than a conversion error.
                    toSetValue.Value = GetBooleanValue(value.Value);
                    return;
                }
            }

            // convert to the native type.
            toSetValue.Value = Convert.ChangeType(value.Value, item.DataType);
        }

        /// <summary>
        /// Sends one batch of count values starting at startIndex. It returns false when there was
        /// nothing sendable or an exception was traced, and true otherwise.
        /// </summary>
        public bool Write(XmlServer server, IStudioOpcClientCallBacks callbacks, int startIndex, int count, OpcValue[] values, int[] items, bool bAsync)
        {
            try
            {
                // Create a dictionary to map each item to itemValue(s).
                Dictionary<string, int> dict = new Dictionary<string, int>();

                WriteRequestItemList itemsToWrite = new WriteRequestItemList();

                List<ItemValue> writenItems = new List<ItemValue>();

                _itemToItemValue = new int[count];

                    for (int ii = 0; ii < count; ii++)
                {
                    // items gives the slot for each request position, and values[ii + startIndex]
                    // is the value written to it.
                    StudioOpcXmlItem item = _items[items[ii + startIndex]];

                    // Items without a known type are skipped and counted as write failures; their
                    // map entry keeps its default of 0.
                    if (item.DataType == null)
                    {
                        _hasWriteFailed = true;
                        _failedWriteItemsCount++;
                        continue;
                    }

                    if (dict.ContainsKey(item.ItemPath))
                    {
                        _itemToItemValue[ii] = dict[item.ItemPath];                        
                    }
                    else
                    {                        
                        ItemValue toSetValue = new ItemValue();
                        dict.Add(item.ItemPath, writenItems.Count);
                        _itemToItemValue[ii] = writenItems.Count; ;                        
                        toSetValue.ItemName = item.ItemPath;
                        // The handle is the slot number, so CompleteWrite passes it straight to
                        // OnDataChange.
                        toSetValue.ClientItemHandle = items[ii + startIndex].ToString();
                        writenItems.Add(toSetValue);
                    }

                    try
                    {
                        // A conversion error is ignored for that item only; its ItemValue is still
                        // sent, possibly without a value.
                        SetWriteItemValue(item, (OpcValue)values[ii + startIndex], writenItems[_itemToItemValue[ii]]);
                    }
                    catch (System.Exception)
                    {
                        // continue on error.
                    }
                }

                // When every item was skipped, no request is sent and the method returns false.
                if (writenItems.Count > 0)
                {
                    itemsToWrite.Items = writenItems.ToArray();
                }
                else
                {
                    return false;
                }

                RequestOptions options = new RequestOptions();

                options.ReturnErrorText = true;
                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                options.ReturnItemName = false;
                options.ReturnItemPath = false;

                // check the execution model.
                if (bAsync)
                {
                    object handle = "write";
                    // The asynchronous reply is completed by WriteResult, which uses the callbacks
                    // and server stored in the fields.
                    _asyncReadCallBack = callbacks;

                    server.BeginWrite(options, itemsToWrite, true, new AsyncCallback(WriteResult), handle);
                }
                else
                {
                    ReplyItemList results = null;
                    OPCError[] errors = null;

                    ReplyBase reply = server.Write(options, itemsToWrite, true, out results, out errors);
                    CompleteWrite(reply, results, errors, callbacks);
                }                
            }
            catch (System.Exception e1)
            {
                callbacks.Trace(String.Format(Strings.WriteException, _number+1, e1.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Completion for BeginWrite. It finishes through CompleteWrite with the stored callbacks;
        /// an exception is only traced.
        /// </summary>
        private void WriteResult(IAsyncResult ar)
        {
            try
            {
                ReplyItemList results = null;
                OPCError[] errors = null;

                ReplyBase reply = _asyncReadServer.EndWrite(ar, out results, out errors);
                CompleteWrite(reply, results, errors, _asyncReadCallBack);
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.WriteException, _number+1, e.Message));
            }
        }
                                
        /// <summary>
        /// Also receives the read replies from ReadArrays. With callbacks it reports write results;
        /// without callbacks it caches array values.
        /// </summary>
        private void CompleteWrite(ReplyBase reply, ReplyItemList replyList, OPCError[] err, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                if (callbacks != null)
                {
                    if (reply != null)
                    {
                        // update server state.
                        callbacks.OnUpdateStatus(_number, StatusType.eConnectionStatus, new StudioXmlStatus(((int)reply.ServerState) + 1, reply.ServerState.ToString()));
                       
                    }
                }

                if (replyList == null)
                {
                    if (callbacks != null)
                    {
                        if (err != null && err.Length > 0)
                        {
                            // Unlike CompleteRead, the error text is passed through without adding
                            // the group number.
                            callbacks.OnUpdateStatus(_number, StatusType.eWriteStatus, new StudioXmlStatus(-1, err[0].Text));
                        }
                        else
                        {
                            callbacks.OnUpdateStatus(_number, StatusType.eWriteStatus, new StudioXmlStatus(-1, String.Format(Strings.WriteError)));
                        }
                    }
                   
                    return;
                }

                ItemValue[] results = replyList.Items;

                int count = _itemToItemValue.Length;

                if (callbacks != null && results != null)
                {
                    for (int ii = 0; ii < results.Length; ii++)
                    {
                        if (results[ii].ResultID != null)
                        {
                            // An invalid-handle result marks the subscription as changed, so the
                            // next UpdateSubscription cancels and recreates it.
                            if (results[ii].ResultID.Name == "E_INVALIDHANDLE")
                            {
                                _subscriptionChanged = true;
                            }
                        }

                        // The handle is the slot number set by Write, and the "Write" type makes
                        // OnDataChange count failures without forwarding successful values.
                        OnDataChange(Convert.ToInt32(results[ii].ClientItemHandle), results[ii], callbacks, "Write");
                    }
                }
                else
                {
                    // The ReadArrays path: each result is matched by its returned item name to
                    // every slot with that path. The value is stored as ArrayValue only when there
                    // is no error and a value is present; otherwise the earlier cache stays.
                    for (int ii = 0; ii < results.Length; ii++)
                    {
                        ItemValue itemValue = results[ii];

                        var arItems = _items.Where(g => g.ItemPath == itemValue.ItemName).ToArray();

                        for (int jj = 0; jj < arItems.Count(); jj++)
                        {
                            if (results[ii].ResultID == null)
                            {
                                if (itemValue.Value != null)
                                {
                                    arItems[jj].ArrayValue = itemValue.Value;
                                    continue;
                                }
                                else
                                {
                                    continue;
                                }
                            }                            
                        }                     
                    }                    
                }                
            }
            catch (Exception e1)
            {
                Trace(String.Format(Strings.WriteException, _number + 1, e1.Message));
            }
        }

        /// <summary>
        /// Reads the current value of every array item in one synchronous request so that writes
        /// can change single elements. It returns false only when there are no array items, and
        /// true otherwise, even after a traced exception.
        /// </summary>
        public bool ReadArrays(XmlServer server, IStudioOpcClientCallBacks callbacks)
        {
            try
            {
                // Create a dictionary to map each item to an itemValue(s).
                Dictionary<string, int> dict = new Dictionary<string, int>();
                ReadRequestItemList itemsToRead = new ReadRequestItemList();

                List<ReadRequestItem> items = new List<ReadRequestItem>();

                StudioOpcXmlItem[] arrays = _items.Where(arcnt => arcnt.IsArray == true).ToArray();

                if (arrays.Count() == 0)
                {
                    return false;
                }

                _itemToItemValue = new int[arrays.Length];

                for (int ii = 0; ii < arrays.Length; ii++)
                {
                    // The slot is found through the item's ItemIndex, and the same index becomes
                    // the client handle.
                    StudioOpcXmlItem item = _items[arrays[ii].ItemIndex];

                    if (item.IsArray)
                    { 
                        
                        if (dict.ContainsKey(item.ItemPath))
                        {
                            _itemToItemValue[ii] = dict[item.ItemPath];                        
                            continue;
                        }

                        dict.Add(item.ItemPath, items.Count);
                        _itemToItemValue[ii] = items.Count;

                        // Create a new request item.
                        ReadRequestItem newItem = new ReadRequestItem();
                        newItem.ItemName = item.ItemPath;
                        newItem.ClientItemHandle = arrays[ii].ItemIndex.ToString();
                        items.Add(newItem);
                    }

                    // Assigned on every pass, so after the loop it holds the complete request
                    // list.
                    itemsToRead.Items = items.ToArray();                    
                }

                RequestOptions options = new RequestOptions();

                options.ReturnErrorText = true;
                options.ReturnItemTime = true;
                options.ReturnDiagnosticInfo = true;
                // Names are returned because CompleteWrite's caching branch matches results to
                // slots by item name.
                options.ReturnItemName = true;
                options.ReturnItemPath = true;

                ReplyItemList results = null;
                OPCError[] errors = null;

                // validate the items.
                ReplyBase reply = server.Read(options, itemsToRead, out results, out errors);
                // The read reply goes through CompleteWrite, whose branch for null callbacks
                // stores the values as ArrayValue.
                CompleteWrite(reply, results, errors, callbacks);
            }
            catch (Exception e1)
            {
                Trace(String.Format(Strings.Errormessage, _number+1, e1.Message));
            }
            return true;
        }

        /// <summary>
        /// Issues a read only when some slot lacks a DataType. The read then covers the whole
        /// batch, including slots that are already typed. If the check throws, it is traced and the
        /// read still goes ahead.
        /// </summary>
        internal void RetrieveItemTypes(XmlServer server, IStudioOpcClientCallBacks callbacks, int startIndex, int count, int nMaxAging, bool bAsync)
        {
            try
            {
                StudioOpcXmlItem[] arrays = _items.Where(item => item.DataType == null).ToArray();

                if (arrays.Count() == 0)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.Errormessage, _number+1, e.Message));
            }

            try
            {
                // Create a dictionary to map each item to an itemValue(s).
                Dictionary<string, int> dict = new Dictionary<string, int>();

                ReadRequestItemList itemsToRead = new ReadRequestItemList();
                List<ReadRequestItem> items = new List<ReadRequestItem>();

                // Overwrites the shared map that CompleteRead uses to place this batch's reply
                // values.
                _itemToItemValue = new int[count];

                for (int ii = 0; ii < count; ii++)
                {
                    StudioOpcXmlItem item = _items[ii + startIndex];

                    if (dict.ContainsKey(item.ItemPath))
                    {
                        _itemToItemValue[ii] = dict[item.ItemPath];                        
                        continue;
                    }

                    dict.Add(item.ItemPath, items.Count);
                    _itemToItemValue[ii] = items.Count; ;

                    // Create a new request item.
                    ReadRequestItem newItem = new ReadRequestItem();
                    newItem.ItemName = item.ItemPath;
                    newItem.MaxAge = nMaxAging;
                    newItem.MaxAgeSpecified = nMaxAging > 0;
                    newItem.ClientItemHandle = (ii + startIndex).ToString();
                    items.Add(newItem);
                }

                // assign the items to the server.
                itemsToRead.Items = items.ToArray();

                // specify default max age.
                itemsToRead.MaxAge = nMaxAging;

                // group not restricted to asynchronous mode.
                {
                    // create default options.
                    RequestOptions options = new RequestOptions();

                    options.ReturnErrorText = true;
                    options.ReturnItemTime = true;
                    options.ReturnDiagnosticInfo = true;
                    options.ReturnItemName = false;
                    options.ReturnItemPath = false;

                    // check the execution model.
                    if (bAsync)
                    {
                        object handle = "read";

                        _asyncReadCallBack = callbacks;

                        server.BeginRead(options, itemsToRead, new AsyncCallback(ReadResult), handle);
                    }
                    else
                    { 
                        ReplyItemList results = null;
                        OPCError[] errors = null;

                        // validate the items.
                        ReplyBase reply = server.Read(options, itemsToRead, out results, out errors);
                        CompleteRead(reply, results, errors, callbacks);
                    }
                }
            }
            catch (Exception e)
            {
                Trace(String.Format(Strings.Errormessage, _number+1, e.Message));
            }
        }

        /// <summary>
        /// Messages are dropped until a callback set has been stored by PerformReadRequest,
        /// PerformWriteRequest or an asynchronous call, so traces from SetItem or SetActive before
        /// then go nowhere.
        /// </summary>
        private void Trace(string s)
        {
            if (_asyncReadCallBack != null)
            {
                _asyncReadCallBack.Trace(s);
            }
        }

        private StudioXmlWriteRequest _wreq;
        private StudioXmlReadRequest _rreq;
        /// <summary>
        /// Index n holds the slots fed by subscription handle n; rebuilt by CreateSubscription.
        /// </summary>
        private List<List<int>> _subscriptionItems;
        /// <summary>
        /// Last server given to PerformReadRequest or PerformWriteRequest; used to end asynchronous
        /// reads and writes.
        /// </summary>
        private XmlServer _asyncReadServer;
        /// <summary>
        /// Last callback set stored; used by Trace and by the asynchronous completions.
        /// </summary>
        private IStudioOpcClientCallBacks _asyncReadCallBack;
        /// <summary>
        /// Maps each batch position to its entry in the request list or reply. It is shared by
        /// Read, Write, ReadArrays and RetrieveItemTypes.
        /// </summary>
        private int[] _itemToItemValue;
    }
}
