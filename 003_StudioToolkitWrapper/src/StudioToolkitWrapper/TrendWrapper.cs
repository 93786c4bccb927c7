using System;
using System.Collections.Generic;
using System.Threading;

namespace StudioToolkitWrapper
{
    /// <summary>
    /// Queue of trend requests keyed by caller context; every member that touches shared state
    /// locks on this instance.
    /// </summary>
    public class TrendWrapper
    {
        /*
        * m_pendingRequests - all requests that are not currently being executed
        */
        private Dictionary<object, TrendRequest> m_pendingRequests;

        private System.Collections.Generic.Dictionary<object, TrendRequest> m_completedRequests;

        private TrendRequest m_currentRequest;
        /*
        * m_currentRequest currently cancelled
        */
        private bool m_currentIsCancelled;

        /// <summary>
        /// The FILETIME is read as one 64-bit count of 100-ns ticks since 1601 UTC, converted to
        /// local time.
        /// </summary>
        unsafe private DateTime ToDate(System.Runtime.InteropServices.ComTypes.FILETIME* ft)
        {
            return System.DateTime.FromFileTime(*((long*) ft));
        }

        private void CompleteRequest(TrendRequest req, TrendRequestResult result)
        {
            Monitor.Enter(this);
            // A cancelled current request is dropped rather than reported; either way the current
            // slot is freed.
            if (!m_currentIsCancelled)  // maybe client is no longer interested in the result
            {
                req.Result = result;
                m_completedRequests.Add(req.Context, req);
            }

            // Reset here so a cancel flag never carries over to the next request.
            m_currentIsCancelled = false;
            m_currentRequest = null;
            Monitor.Exit(this);
        }

        public TrendWrapper()
        {
            m_pendingRequests = new Dictionary<object, TrendRequest>();
            m_completedRequests = new Dictionary<object, TrendRequest>();
            m_currentRequest = null;
            m_currentIsCancelled = false;
        }


        public void AddRequest(TrendRequest req)
        {
            Monitor.Enter(this);

            // cancel this request if it is already in
            CancelRequest(req.Context);
            m_pendingRequests.Add(req.Context, req);

            Monitor.Exit(this);
        }

        public void CancelRequest(object context)
        {
            Monitor.Enter(this);

            if (m_pendingRequests.ContainsKey(context))
            {
                m_pendingRequests.Remove(context);
            }

            // A running request cannot be removed, so it is only flagged for CompleteRequest to
            // discard.
            if (m_currentRequest != null && m_currentRequest.Context == context)
            {
                m_currentIsCancelled = true;
            }

            Monitor.Exit(this);
        }

        public Dictionary<object, TrendRequest> GetCompletedRequests()
        {
            Dictionary<object, TrendRequest> r = null;

            Monitor.Enter(this);
            r = m_completedRequests;
            // Swapping in a fresh dictionary returns each completed request once.
            m_completedRequests = new Dictionary<object, TrendRequest>();
            Monitor.Exit(this);

            return r;
        }

    }
}
