/*
 * Keeps ExprWrapper's expressions current on its own runtime task: numeric expressions are
 * compiled, string expressions have their tags found, and one event per used tag is registered.
 * Each event carries the expression's Id, which m_intToExprs maps back to its ExprInfo.
 * GetChangedExprs evaluates the fired and newly added ones. Until StartTask gets a task number of
 * 0 or more, every method here returns without touching the runtime.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace StudioToolkitWrapper
{
    /// <summary>
    /// The native task half of ExprWrapper: expressions are compiled by the runtime, and the
    /// events of the tags they use carry the expression's Id.
    /// </summary>
    public partial class ExprWrapper
    {
        /// <summary>
        /// This is the number of chars in each value buffer: the stack buffer for MTGetString and
        /// each entry that ReserveTexts allocates for string results.
        /// </summary>
        private const int MaxValueLength = 1024;

        public unsafe ExprWrapper()
        {
            m_intToExprs = new Dictionary<uint, ExprInfo>();
            m_exprsToInt = new Dictionary<ExprInfo, uint>();
            m_expressionAddedForNextExecution = new List<ExprInfo>();
            m_stringExpressionAddedForNextExecution = new List<ExprInfo>();
            m_pendingSubscriptionAdd = new List<ExprInfo>();
            m_pendingSubscriptionRemove = new List<ExprInfo>();
            m_idExprInfoToRemove = new List<uint>();
            m_readBuffer = Module1.NewBuffer<std.NativeReadBuffer>();
            // A value of -1 means there is no task; every runtime call below is skipped while it
            // is negative.
            m_nTask = -1;
        }

        public unsafe void StartTask()
        {
            lock (this)
            {
                fixed (char* name = "ExprWrapper")
                    m_nTask = Module1.UNTaskInit(name, null, 0);
            }
        }

        /// <summary>
        /// The expressions' texts as native UTF-16 strings, freed by FreeTexts.
        /// </summary>
        private static IntPtr[] AllocateTexts(List<ExprInfo> list)
        {
            // Each text is copied to unmanaged memory as a NUL-terminated UTF-16 string. Callers
            // free them with FreeTexts right after the native call, so the runtime sees them only
            // during that call.
            return list.ConvertAll(ei => Marshal.StringToHGlobalUni(ei.Expression)).ToArray();
        }

        private static void FreeTexts(IntPtr[] texts)
        {
            foreach (IntPtr text in texts)
                Marshal.FreeHGlobal(text);
        }

        private unsafe void RegisterEvents(ExprInfo ei, bool enable)
        {
            // An entry with no tags is skipped, so it never gets events and runs only when newly
            // added.
            if (ei.Tags == null || ei.CountTags == 0)
                return;
            CUniMessage[] messages = new CUniMessage[ei.CountTags];
            fixed (CUniMessage* m = messages)
            {
                for (int i = 0; i < messages.Length; i++)
                    Module1.UNMakeMessage(m + i, m_nTask, 0, 0, ei.Id, 0, null);
                Module1.UNPrepareEventBlock(m_nTask, ei.Tags, m, messages.Length, enable ? 1 : 0);
            }
        }

        /// <summary>
        /// Off: unregisters and releases each entry. On: compiles them (a failed compilation gives
        /// Status and IsBad) and registers the events of their tags.
        /// </summary>
        protected unsafe void UpdateExpressionsSubscriptions(List<ExprInfo> list, bool enable)
        {
            if (m_nTask < 0)
                return;
            if (!enable)
            {
                foreach (ExprInfo ei in list)
                {
                    // Unregistering comes before Dispose, while Tags and CountTags still describe
                    // the entry.
                    RegisterEvents(ei, false);
                    ei.Dispose();
                }
                return;
            }
            IntPtr[] texts = AllocateTexts(list);
            IntPtr[] compiled = new IntPtr[list.Count];
            IntPtr[] tags = new IntPtr[list.Count];
            int[] status = new int[list.Count];
            int[] counts = new int[list.Count];
            // The five arrays are parallel to list: slot i of each receives the compiled code, tag
            // array, status and tag count of list[i].
            fixed (IntPtr* t = texts, c = compiled, v = tags)
            fixed (int* s = status, n = counts)
                Module1.MTCompileBlock((char**)t, list.Count, (sbyte**)c, s, (CVar**)v, n);
            FreeTexts(texts);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].CompiledData = (sbyte*)compiled[i];
                list[i].Tags = (CVar*)tags[i];
                list[i].CountTags = counts[i];
                list[i].Status = status[i];
                // A failed expression is kept and its tags are still registered; GetChangedExprs
                // reports it bad whatever its evaluation returns.
                list[i].IsBad = status[i] != 0;
                RegisterEvents(list[i], true);
            }
        }

        /// <summary>
        /// The same for string expressions, whose tags the runtime finds in the text.
        /// </summary>
        protected unsafe void UpdateStringExpressionsSubscriptions(List<ExprInfo> list, bool enable)
        {
            if (m_nTask < 0)
                return;
            if (!enable)
            {
                UpdateExpressionsSubscriptions(list, false);
                return;
            }
            IntPtr[] texts = AllocateTexts(list);
            IntPtr[] tags = new IntPtr[list.Count];
            int[] counts = new int[list.Count];
            fixed (IntPtr* t = texts, v = tags)
            fixed (int* n = counts)
                Module1.UNGetVarsInStringBlock((char**)t, list.Count, (CVar**)v, n);
            FreeTexts(texts);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Tags = (CVar*)tags[i];
                list[i].CountTags = counts[i];
                RegisterEvents(list[i], true);
            }
        }

        /// <summary>
        /// Evaluates the expressions whose tags changed and those newly registered, and returns
        /// the new ones and those whose value or state changed (null when none). Then the
        /// expressions run once by ExecuteExpression are unsubscribed.
        /// </summary>
        public unsafe ExprInfo[] GetChangedExprs()
        {
            lock (this)
            {
                if (m_nTask < 0)
                    return null;
                List<ExprInfo> added = new List<ExprInfo>();
                // An entry still in m_pendingSubscriptionAdd has no native events yet. It is
                // neither run nor reported, and it stays in the added lists for a later call.
                Predicate<ExprInfo> registered = ei => !m_pendingSubscriptionAdd.Contains(ei);
                added.AddRange(m_expressionAddedForNextExecution.FindAll(registered));
                added.AddRange(m_stringExpressionAddedForNextExecution.FindAll(registered));
                m_expressionAddedForNextExecution.RemoveAll(registered);
                m_stringExpressionAddedForNextExecution.RemoveAll(registered);
                // Newly added entries are always run, and SetValue reports them even when their
                // value matches the stored one.
                List<ExprInfo> toRun = new List<ExprInfo>(added);
                if (!Module1.ReadMessages(m_nTask, key =>
                {
                    ExprInfo ei;
                    if (m_intToExprs.TryGetValue(key, out ei) && registered(ei) && !toRun.Contains(ei))
                        toRun.Add(ei);
                }))
                {
                    // A failed message read calls EndTask, and the call reports no changes.
                    this.EndTask();
                    return null;
                }

                List<ExprInfo> changed = new List<ExprInfo>();
                List<ExprInfo> numeric = toRun.FindAll(ei => ei.Type == ExprType.Expression);
                List<ExprInfo> text = toRun.FindAll(ei => ei.Type == ExprType.StringExpression);
                if (numeric.Count > 0)
                {
                    IntPtr[] compiled = numeric.ConvertAll(ei => (IntPtr)ei.CompiledData).ToArray();
                    CMathValue[] results = new CMathValue[numeric.Count];
                    // One buffer serves every result; new string copies each one before the next
                    // MTGetString call reuses the buffer.
                    char* buffer = stackalloc char[MaxValueLength];
                    fixed (IntPtr* c = compiled)
                    fixed (CMathValue* r = results)
                    {
                        Module1.MTExecuteBlock2((sbyte**)c, numeric.Count, r);
                        // An expression is bad if either its evaluation status or its compile
                        // status is nonzero.
                        for (int i = 0; i < numeric.Count; i++)
                            SetValue(numeric[i], new string(Module1.MTGetString(buffer, r + i)), r[i].status != 0 || numeric[i].Status != 0, added, changed);
                    }
                }
                if (text.Count > 0)
                {
                    // This yields text.Count output buffers of MaxValueLength chars each, kept in
                    // m_readBuffer and reused across calls; string expressions are never marked
                    // bad.
                    char** values = Module1.ReserveTexts(m_readBuffer, (uint)text.Count, MaxValueLength);
                    IntPtr[] texts = AllocateTexts(text);
                    fixed (IntPtr* t = texts)
                        Module1.UNExecuteStringBlock((char**)t, text.Count, values, MaxValueLength);
                    FreeTexts(texts);
                    for (int i = 0; i < text.Count; i++)
                        SetValue(text[i], new string(values[i]), false, added, changed);
                }

                // FindAll copies the ids, so removing them inside the loop is allowed. Ids whose
                // expression is gone or registered are unsubscribed now, and ids still pending
                // stay for a later call.
                foreach (uint id in m_idExprInfoToRemove.FindAll(id => !m_intToExprs.ContainsKey(id) || registered(m_intToExprs[id])))
                {
                    this.Subscribe(id.ToString(), null, ExprType.Expression, false);
                    m_idExprInfoToRemove.Remove(id);
                }
                return changed.Count > 0 ? changed.ToArray() : null;
            }
        }

        private static void SetValue(ExprInfo ei, string value, bool isBad, List<ExprInfo> added, List<ExprInfo> changed)
        {
            // For example, with stored Value "5", new value "5", unchanged badness and the entry
            // not newly added, nothing is reported, but Value and IsBad are still written.
            if (added.Contains(ei) || ei.Value != value || ei.IsBad != isBad)
                changed.Add(ei);
            ei.Value = value;
            ei.IsBad = isBad;
        }
    }
}
