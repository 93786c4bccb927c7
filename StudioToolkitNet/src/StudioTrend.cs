using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using StudioToolkitWrapper;

namespace StudioToolkitNet
{
    /// <summary>
    /// Class used to fetch trend samples for one or more tags.\n
    /// </summary>
    public class StudioTrend : IDisposable
    {
        StudioDispatcherThread _dispatcher;
        TrendRequest _lastRequest;
        StudioTrendEventHandler _RequestCompleted;
    
        /// <summary>
        /// Raises RequestCompleted only for the request this instance issued most recently. The
        /// object casts force a reference comparison, so a completion from a request replaced by a
        /// later PerformRequest call is dropped.
        /// </summary>
        internal void CompleteRequest(TrendRequest req)
        {
            if ((object)req == (object)_lastRequest)
            {
                _RequestCompleted?.Invoke(this, new StudioTrendEventArgs(req));
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="server">Trend server to connect</param> 
        /// <param name="port">Trend server port</param> 
        /// <param name="user">Trend Admin User</param> 
        /// <param name="password">Trend Admin Password</param> 
        public StudioTrend(string server, int port, string user, string password)
        {
            // Only a null server and port 0 are rejected; user and password are passed on
            // unchecked.
            if (server == null || port == 0)
            {
                throw new ArgumentException("Invalid argument, server cannot be null and port must be different from 0");
            }
            // Registers this instance with a shared dispatcher; Dispose undoes the registration.
            _dispatcher = StudioDispatcherThread.AddTrendWatcher(server, port, user, password, this);
            
        }

        /// <summary>
        /// Perform a trend request
        /// </summary>
        /// <param name="tags">List of tags to fetch</param> 
        /// <param name="start">Start time of the request</param> 
        /// <param name="end">End time of the request</param> 
        /// <param name="numSamples">Number of expected samples for each tag. \n
        ///                         In raw mode is the maximum number of returned samples, in other modes is the number of samples representing the whole request interval</param> 
        /// <param name="shortTimeOut">Connection timeout (in seconds). Refence value, 1 second for each 1000 samples should be enough.\n
        ///                            If the specified timeout is expired the request will be canceled</param> 
        /// <param name="longTimeOut">Overall timeout (connection + samples processing). The value is calculated adding an amount of seconds\n
        ///                           for each 100000 total samples, a couple of seconds should be enough. \n
        ///                           If the specified timeout is expired the request will be canceled</param> 
        public bool PerformRequest(string[] tags, DateTime start, DateTime end, int numSamples, int shortTimeOut, int longTimeOut)
        {
            // Each call replaces the previous request, so CheckResult, GetRequestData and
            // CheckHasMoreData always describe the latest one.
            _lastRequest = new TrendRequest();
            _lastRequest.Tags = new List<string>();
            _lastRequest.HasMoreData = new Dictionary<string, bool>();
            // Tags are copied, so later changes to the caller's array don't affect the request; a
            // null array throws ArgumentNullException here.
            _lastRequest.Tags.AddRange(tags);
            _lastRequest.Start = start;
            _lastRequest.End = end;
            _lastRequest.NumSamples = numSamples;
            _lastRequest.ShortTimeOut = shortTimeOut;
            _lastRequest.LongTimeOut = longTimeOut;
            _lastRequest.Context = this;

            _dispatcher.PerformRequest(_lastRequest);
            // True only means the request was handed to the dispatcher; read the outcome through
            // CheckResult or the RequestCompleted event.
            return true;
        }

        /// <summary>
        /// Check the result of the last trend request
        /// </summary>
        public TrendRequestResult CheckResult()
        {
            if (_lastRequest == null)
                return TrendRequestResult.NoRequest;

            return _lastRequest.Result;
        }
        
        /// <summary>
        /// Get the result of the last trend request
        /// </summary>
        public Dictionary<string, List<TrendSample>> GetRequestData()
        {
            // Null both before any request and while the request has no samples set.
            if (_lastRequest == null || _lastRequest.Samples == null)
                return null;

            return _lastRequest.Samples;
        }

        /// <summary>
        /// Check if the server has more samples for the last request (may occurr if NumSamples value was low).\n
        /// To get more samples simply perform another request changing the start time\n
        /// </summary>
        /// <param name="tagName">Tag name to check</param>
        public bool CheckHasMoreData(string tagName)
        {
            if (_lastRequest == null)
                return false;

            bool retVal=false;
            // A tag that is not in the result reports false.
            if(!_lastRequest.HasMoreData.TryGetValue(tagName, out retVal))
                return false;
            
            return retVal;
        }

        /// <summary>
        /// Add or remove an hander to the RequestCompleted event
        /// </summary>
        public event StudioTrendEventHandler RequestCompleted
        {
            // Synchronized locks on this instance, so concurrent add and remove calls don't lose
            // handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _RequestCompleted += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _RequestCompleted -= value;
            }
        }
        

        /// <summary>
        /// Destroy this object disconnecting from the server
        /// </summary>
        public void Dispose()
        {
            // A second call does nothing; after this PerformRequest must not be called, since
            // _dispatcher is null.
            if (_dispatcher != null)
            {
                _dispatcher.RemoveTrendWatcher(this);
                _dispatcher = null;
            }
        }
    }
   
}
