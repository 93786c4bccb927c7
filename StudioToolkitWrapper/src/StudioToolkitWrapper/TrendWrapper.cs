/*
 * Queues trend-history requests and runs them one at a time against the native trend API, keyed by
 * a caller-supplied context object. AddRequest and CancelRequest edit the pending set,
 * CheckRequests takes one pending request and calls TRGetSamplesBuffer outside the lock, and
 * ReadSamples parses the returned buffer. CompleteRequest then files the request as completed,
 * unless it was cancelled while running. GetCompletedRequests hands the finished batch to the
 * caller. All shared state is guarded by locking on this instance, so a caller must keep calling
 * CheckRequests and collecting results for requests to progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace StudioToolkitWrapper
{
    public class TrendWrapper
    {
        /*
        * m_pendingRequests - all requests that are not currently being executed
        */
        private Dictionary<object, TrendRequest> m_pendingRequests;

        /// <summary>
        /// Finished requests keyed by context. A second completion for the same context overwrites
        /// one not yet collected.
        /// </summary>
        private System.Collections.Generic.Dictionary<object, TrendRequest> m_completedRequests;

        /// <summary>
        /// The single request whose native call is in flight. It is non-null from CheckRequests
        /// taking a request until CompleteRequest clears it, and while set no other request starts.
        /// </summary>
        private TrendRequest m_currentRequest;
        /*
        * m_currentRequest currently cancelled
        */
        private bool m_currentIsCancelled;

        unsafe private DateTime ToDate(System.Runtime.InteropServices.ComTypes.FILETIME* ft)
        {
            // Reads the two 32-bit FILETIME halves as one 64-bit tick count, which relies on
            // little-endian layout.
            return System.DateTime.FromFileTime(*((long*) ft));
        }

        private void CompleteRequest(TrendRequest req, TrendRequestResult result)
        {
            Monitor.Enter(this);
            if (!m_currentIsCancelled)  // maybe client is no longer interested in the result
            {
                req.Result = result;
                m_completedRequests[req.Context] = req;
            }

            // Reset under the lock so the next CheckRequests call can start another request, and
            // so a cancel flag never carries over to it.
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


        /// <summary>
        /// Reusing a context replaces the earlier request: a pending one is removed so Add does not
        /// throw on a duplicate key, and a running one has its result dropped. The nested
        /// CancelRequest re-enters the lock, which Monitor allows.
        /// </summary>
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

            // A running request cannot be withdrawn mid-call, so it is only flagged and its result
            // is discarded in CompleteRequest.
            if (m_currentRequest != null && m_currentRequest.Context.Equals(context))
            {
                m_currentIsCancelled = true;
            }

            Monitor.Exit(this);
        }

        /// <summary>
        /// Runs one pending request, if none is running: the runtime's samples are parsed into
        /// the request's Samples and HasMoreData, and the request is completed.
        /// </summary>
        public unsafe void CheckRequests()
        {
            TrendRequest req;
            Monitor.Enter(this);
            try
            {
                // Returning inside the try still releases the lock through the finally block.
                if (m_currentRequest != null || m_pendingRequests.Count == 0)
                    return;
                // Takes whichever entry the enumerator yields first; Dictionary does not promise
                // insertion order.
                Dictionary<object, TrendRequest>.Enumerator e = m_pendingRequests.GetEnumerator();
                e.MoveNext();
                req = e.Current.Value;
                m_pendingRequests.Remove(e.Current.Key);
                m_currentRequest = req;
            }
            finally
            {
                Monitor.Exit(this);
            }

            // Times become FILETIME tick counts whose addresses are passed as the native _FILETIME
            // pointers.
            long start = req.Start.ToFileTime();
            long end = req.End.ToFileTime();
            int size = 0;
            byte* buffer = null;
            int result;
            // Tags are sent as one ';'-separated string, e.g. ["A","B"] becomes "A;B".
            fixed (char* tags = string.Join(";", req.Tags))
                result = Module1.TRGetSamplesBuffer(tags, (_FILETIME*)&start, (_FILETIME*)&end, req.NumSamples, req.ShortTimeOut, req.LongTimeOut, &size, &buffer);
            if (result != (int)TrendRequestResult.Ok || buffer == null)
            {
                // A nonzero native code is cast directly to TrendRequestResult; success with no
                // buffer counts as ServerCallFailed.
                CompleteRequest(req, result != (int)TrendRequestResult.Ok ? (TrendRequestResult)result : TrendRequestResult.ServerCallFailed);
                return;
            }
            byte[] data = new byte[size];
            Marshal.Copy((IntPtr)buffer, data, 0, size);
            // The native buffer is copied into managed memory and freed before parsing.
            Module1.StudioMemFree(buffer);
            CompleteRequest(req, ReadSamples(req, data));
        }

        /// <summary>
        /// The buffer holds one group: the tag count, then per tag its name, whether it was found,
        /// whether more samples remain, and its samples (FILETIME, value).
        /// </summary>
        private static TrendRequestResult ReadSamples(TrendRequest req, byte[] data)
        {
            // Worked example: two requested tags with one reported found give OkTagsNotFound, with
            // none found NoData, and with both found Ok.
            req.Samples = new Dictionary<string, List<TrendSample>>();
            int found = 0;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.Unicode))
            {
                try
                {
                    // Only a single group is accepted.
                    if (reader.ReadInt32() != 1)
                        return TrendRequestResult.InvalidNumberOfGroups;
                    int count = reader.ReadInt32();
                    if (count != req.Tags.Count)
                        return TrendRequestResult.InvalidNumberOfTags;
                    for (int i = 0; i < count; i++)
                    {
                        // The length prefix counts UTF-16 characters, two bytes each under
                        // Encoding.Unicode.
                        string name = new string(reader.ReadChars(reader.ReadInt32()));
                        if (!req.Tags.Contains(name))
                            return TrendRequestResult.InvalidTagResponse;
                        found += reader.ReadInt32() != 0 ? 1 : 0;
                        req.HasMoreData[name] = reader.ReadInt32() != 0;
                        List<TrendSample> samples = new List<TrendSample>();
                        for (int n = reader.ReadInt32(); n > 0; n--)
                        {
                            TrendSample sample = new TrendSample();
                            sample.TimeStamp = DateTime.FromFileTime(reader.ReadInt64());
                            sample.Value = reader.ReadDouble();
                            samples.Add(sample);
                        }
                        req.Samples[name] = samples;
                    }
                }
                catch (EndOfStreamException)
                {
                    // A truncated buffer ends here; any samples already stored stay in
                    // req.Samples.
                    return TrendRequestResult.InvalidDataResponse;
                }
            }
            if (found == 0)
                return TrendRequestResult.NoData;
            return found == req.Tags.Count ? TrendRequestResult.Ok : TrendRequestResult.OkTagsNotFound;
        }

        /// <summary>
        /// Swaps in a fresh dictionary under the lock, so the caller owns the returned one and each
        /// completed request is handed out once.
        /// </summary>
        public Dictionary<object, TrendRequest> GetCompletedRequests()
        {
            Dictionary<object, TrendRequest> r = null;

            Monitor.Enter(this);
            r = m_completedRequests;
            m_completedRequests = new Dictionary<object, TrendRequest>();
            Monitor.Exit(this);

            return r;
        }

    }
}
