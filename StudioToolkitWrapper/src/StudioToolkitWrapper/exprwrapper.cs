/*
 * Registers expressions under numeric ids in two mirrored dictionaries and queues them for the
 * native task. Subscribe with enable true creates an ExprInfo and queues it as a pending addition
 * and on a per-type next-execution list. With enable false, the data string is parsed as an id,
 * and that entry is dropped from both maps and queued for removal. UpdateSubscriptions drains the
 * removal queue before the addition queue, splitting each by ExprType. Most members lock the
 * instance through Monitor, which is re-entrant, so nested calls under Reset or Dispose do not
 * block.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace StudioToolkitWrapper
{
    public partial class ExprWrapper : IDisposable
    {
        #region private fields
        /// <summary>
        /// Task number. A value of -1 means no task: EndTask sets it, and IsStarted tests for
        /// greater than -1.
        /// </summary>
        private int                     m_nTask;
        /// <summary>
        /// Next id to issue. It starts at 0 and wraps to 1 after UInt32.MaxValue, so id 0 is issued
        /// only before the first wrap.
        /// </summary>
        private uint                    m_exprCount = 0;
        /// <summary>
        /// Kept in step with m_exprsToInt by Subscribe, so each id maps to one ExprInfo and back.
        /// </summary>
        private Dictionary<uint, ExprInfo>  m_intToExprs;
        private Dictionary<ExprInfo, uint>  m_exprsToInt;
        private List<ExprInfo>              m_expressionAddedForNextExecution;
        private List<ExprInfo> m_stringExpressionAddedForNextExecution;
        private List<ExprInfo>              m_pendingSubscriptionAdd;
        private List<ExprInfo>              m_pendingSubscriptionRemove;
        /// <summary>
        /// Holds ids of one-shot expressions added by ExecuteExpression.
        /// </summary>
        private List<uint>                  m_idExprInfoToRemove = null;

        private unsafe std.NativeReadBuffer* m_readBuffer;
        #endregion

        /// <summary>
        /// Iterates a copy from GetExprList, because Subscribe(false) removes entries from
        /// m_exprsToInt and enumerating it directly would throw. It takes no lock itself; Dispose
        /// and Reset call it while holding one. It only queues removals; nothing is sent to the
        /// native side here.
        /// </summary>
        protected void RemoveAll()
        {
            ExprInfo ti = null;

            List<ExprInfo> list = null;
            try
            {
                list = this.GetExprList();
                foreach (ExprInfo ti_loopVariable in list)
                {
                    ti = ti_loopVariable;
                    this.Subscribe(ti.Id.ToString(), ti.ExprData, ti.Type, false);
                }
            }
            finally { }
        }

        /// <summary>
        /// Returns a fresh list, so callers can change the maps while they iterate it.
        /// </summary>
        protected List<ExprInfo> GetExprList()
        {
            List<ExprInfo> list = null;
            try
            {
                list = new List<ExprInfo>();
                list.AddRange(m_exprsToInt.Keys);
                return list;
            }
            finally { }
        }

        /// <summary>
        /// Ends the task only when the number is non-negative and then sets -1, so a second call
        /// does nothing.
        /// </summary>
        protected void EndTask()
        {
            try
            {
                System.Threading.Monitor.Enter(this);
                if (m_nTask >= 0)
                {
                    Module1.UNTaskEnd(m_nTask);
                    m_nTask = -1;
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
        }

        /// <summary>
        /// Updates the Tags switching off, and than switching on.
        /// </summary>
        public void UpdateSubscriptions()
        {
            // Removals go first, then additions, each through the typed overload below.
            this.UpdateSubscriptions(m_pendingSubscriptionRemove, false);
            this.UpdateSubscriptions(m_pendingSubscriptionAdd, true);
        }

        /// <summary>
        /// Updates the Expressions switching off, and than switching on.
        /// </summary>
        protected void UpdateSubscriptions(List<ExprInfo> taglist,bool enable)
        {
            ExprInfo ei = null;

            List<ExprInfo> exprList = null;
            List<ExprInfo> stringExprList = null;

            try
            {
                System.Threading.Monitor.Enter(this);

                if (taglist.Count > 0)
                {
                    exprList = new List<ExprInfo>();
                    stringExprList = new List<ExprInfo>();

                    foreach (ExprInfo ei_loopVariable in taglist)
                    {
                        ei = ei_loopVariable;
                        if (ei.Type == ExprType.Expression)
                            exprList.Add(ei);
                        else if (ei.Type == ExprType.StringExpression)
                            stringExprList.Add(ei);
                    }

                    if ((exprList != null) && (exprList.Count > 0))
                    {
                        this.UpdateExpressionsSubscriptions(exprList, enable);
                    }

                    if ((stringExprList != null) && (stringExprList.Count > 0))
                    {
                        this.UpdateStringExpressionsSubscriptions(stringExprList, enable);
                    }

                    // Cleared only after both updates return. If either throws, the queue is kept
                    // and its entries are retried on the next call.
                    taglist.Clear();
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
        }

        #region IDisposable Members

        /// <summary>
        /// This function releases any resources that were allocated
        /// when this ExprWrapper was created and activated.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Queues removal of every expression, ends the task, then releases each read-buffer
            // item's first pointer before clearing and deleting the buffer. The field is nulled
            // afterwards, so a later call skips the buffer block.
            if (disposing)
            {
                System.Threading.Monitor.Enter(this);
                try
                {
                    this.RemoveAll();
                    this.EndTask();

                    if (m_readBuffer != null)
                    {
                        for (uint idx = 0; idx < Module1.GetReadBufferCount(m_readBuffer); ++idx)
                        {
                            Module1.ReleaseBuffer(*(void**)Module1.GetReadBufferItem(m_readBuffer, idx));
                        }
                        Module1.ClearReadBuffer(m_readBuffer);
                        std.NativeReadBuffer* p = m_readBuffer;
                        if (p != null)
                            Module1.DeleteReadBuffer(p, 1u);
                        m_readBuffer = null;
                    }
                }
                finally { System.Threading.Monitor.Exit(this); }
            }
        }

        /// <summary>
        /// This function implements the IDisposable interface
        /// and just calls the protected Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        #region expressions methods

        /// <summary>
        /// Registers a expression.Due to the  initial design in Expression subscription
        /// we need to subscribe tags with different routines (Expressions or StringExpressions).
        /// As result, TAGs update int order which they were added for subscription is wrong
        /// because it is updated by pieces (grouped by type).
        /// </summary>
        public uint Subscribe(string data, object objData, ExprType exprType, bool enable)
        {
            ExprInfo exprInfo = null;
            ExprInfo removeInfo = null;
            uint retValue;
            try
            {
                System.Threading.Monitor.Enter(this);
                if (enable)
                {
                    exprInfo = new ExprInfo(data, exprType);
                    exprInfo.Id = m_exprCount;
                    exprInfo.ExprData = objData;
                    // For example, when m_exprCount is UInt32.MaxValue, that value is issued as
                    // the id and the next id becomes 1.
                    m_exprCount = (m_exprCount >= System.UInt32.MaxValue) ? 1 : m_exprCount + 1;
                    exprInfo.IsSubscribed = true;
                    // Dictionary.Add throws on a duplicate key, for example if a wrapped id is
                    // still registered. The finally block still releases the lock.
                    m_intToExprs.Add(exprInfo.Id, exprInfo);
                    m_exprsToInt.Add(exprInfo, exprInfo.Id);
                    if (exprInfo.Type == ExprType.Expression)
                        m_expressionAddedForNextExecution.Add(exprInfo);

                    if (exprInfo.Type == ExprType.StringExpression)
                        m_stringExpressionAddedForNextExecution.Add(exprInfo);
                    
                    m_pendingSubscriptionAdd.Add(exprInfo);

                    retValue = exprInfo.Id;
                }
                else
                {
                    uint uiTemp;
                    // A non-numeric string or an unknown id returns 0 and changes nothing.
                    if (!UInt32.TryParse(data, out uiTemp))
                    {
                        retValue = 0;
                    }
                    else if (!m_intToExprs.ContainsKey(uiTemp))
                    {
                        retValue = 0;
                    }
                    else
                    {
                        removeInfo = m_intToExprs[uiTemp];
                        removeInfo.IsSubscribed = false;
                        m_exprsToInt.Remove(removeInfo);
                        m_intToExprs.Remove(uiTemp);
                        // The native side learns of the removal only on the next
                        // UpdateSubscriptions.
                        m_pendingSubscriptionRemove.Add(removeInfo);
                        retValue = removeInfo.Id;
                    }
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
            return retValue;
        }

        // tags, will be updated with the next FRW call
        public void RemoveSubscriptionByData(Object data)
        {
            // Matches by reference because the operands are typed object, so a different boxed
            // copy of an equal value does not match. Matches are collected first, because
            // Subscribe(false) changes m_exprsToInt.
            ExprInfo el = null;
            ExprInfo removeInfo = null;
            List<ExprInfo> deleteList = null;
            try
            {
                System.Threading.Monitor.Enter(this);
                deleteList = new List<ExprInfo>();
                foreach (ExprInfo item in m_exprsToInt.Keys)
                {
                    removeInfo = item;
                    if (removeInfo.ExprData == data)
                        deleteList.Add(removeInfo);
                }
                foreach (ExprInfo ti_loopVariable in deleteList)
                {
                    el = ti_loopVariable;
                    this.Subscribe(el.Id.ToString(), el.ExprData, el.Type, false);
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
        }
        #endregion

        /// <summary>
        /// The snapshot is taken before RemoveAll so every entry can be re-subscribed on the new
        /// task with its stored text and data. Each entry gets a new id, so ids held by callers go
        /// stale.
        /// </summary>
        public void Reset()
        {
            ExprInfo ti = null;

            List<ExprInfo> list = null;
            try
            {
                System.Threading.Monitor.Enter(this);
                list = this.GetExprList();
                this.RemoveAll();
                this.EndTask();
                this.StartTask();

                // Discards the removals that RemoveAll just queued, so the new task is not sent
                // removals for the old entries.
                m_expressionAddedForNextExecution.Clear();
                m_stringExpressionAddedForNextExecution.Clear();
                m_pendingSubscriptionAdd.Clear();
                m_pendingSubscriptionRemove.Clear();

                foreach (ExprInfo ti_loopVariable in list)
                {
                    ti = ti_loopVariable;
                    this.Subscribe(ti.Expression, ti.ExprData, ti.Type, true);
                }
            }
            finally { System.Threading.Monitor.Exit(this); }
        }

        /// <summary>
        /// Takes no lock. Matching ignores case by lowering both sides. A null expression throws at
        /// ToLower. The argument is not cleaned, so "#x:a" does not match a stored "a".
        /// </summary>
        public List<ExprInfo> GetSubscribesByExpression(string expression)
        {
            ExprInfo removeInfo = null;
            List<ExprInfo> retList;
            
            List<ExprInfo> allList = null;
            try
            {
                
                allList = this.GetExprList();
                retList = new List<ExprInfo>();
                expression = expression.ToLower();
                
                foreach (ExprInfo ti_loopVariable in allList)
                {
                    removeInfo = ti_loopVariable;
                    if (string.Compare(expression, removeInfo.Expression.ToLower()) == 0)
                        retList.Add(removeInfo);
                }
                
            }
            finally { }
            return retList;
        }

        public int GetTaskNumber()
        {
            return m_nTask;
        }


        /// <summary>
        /// Subscribes the text as an Expression and records the new id in m_idExprInfoToRemove.
        /// </summary>
        public void ExecuteExpression(string expression)
        {
            uint id = this.Subscribe(expression,null, ExprType.Expression, true);
            m_idExprInfoToRemove.Add(id);
        }


        public bool IsStarted
        {
            get
            {
                return (this.m_nTask > -1);
            }
        }
    }
}
