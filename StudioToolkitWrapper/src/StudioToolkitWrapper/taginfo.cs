/*
 * Pairs a tag name with caller data, a last value and a bad flag, and can own one native variable.
 * Attach allocates that variable on first use and resolves the name into it. Dispose deletes it.
 * Equality compares the name and the data reference, while the hash uses only the name, so equal
 * objects hash alike when used as dictionary keys.
 */
using System;

namespace StudioToolkitWrapper
{
    public class TagInfo : IDisposable
    {
        #region private fields
        private unsafe CVar* m_var;
        #endregion

        #region general properties
        
        public string TagName
        {
            get { return m_tagName; }
            set { m_tagName = value; }
        }

        public object TagData
        {
            get { return m_tagData; }
            set { m_tagData = value;
               
            }
        }

        public object TagValue
        {
            get { return m_tagValue; }
            set { m_tagValue = value; }
        }

        public bool IsBad
        {
            get { return m_bad; }
            set { m_bad = value; }
        }

        #endregion

        #region events

        private string m_tagName;
        private object m_tagData;
        private object m_tagValue;
        private bool m_bad;

        // used internal to avoid values searching by ID
        internal uint Key;
        /// <summary>
        /// Internal subscription state, set by the wrapper code rather than by callers.
        /// </summary>
        internal bool IsSubscribed;

        #endregion

        public TagInfo()
        {
        }

        /// <summary>
        /// Deletes the variable and nulls the pointer, so a repeated call does nothing.
        /// </summary>
        private unsafe void ReleaseUnManagedResources()
        {
            if (m_var != null)
            {
                Module1.delete(m_var);
                m_var = null;
            }
        }

        /// <summary>
        /// Resolves the tag into a native variable of its own; an unknown name leaves it zero.
        /// </summary>
        internal unsafe void Attach()
        {
            // Allocates 8 bytes only on the first call. Later calls resolve the name again into
            // the same buffer.
            if (m_var == null)
                m_var = (CVar*)Module1.@new(8);
            fixed (char* name = m_tagName)
                Module1.DBGetVar(m_var, name);
        }

        public override bool Equals(object obj)
        {
            TagInfo ti = obj as TagInfo;
            if (ti == null)
                return false;

            // The name uses string equality, which is ordinal and case-sensitive. TagData is
            // compared by reference because both operands are object.
            if (ti.TagName != this.TagName)
                return false;
            else if (ti.TagData != this.TagData)
                return false;
            else
                return true;

        }

        public override int GetHashCode()
        {
            // A null TagName throws here.
            return TagName.GetHashCode();
        }

        /// <summary>
        /// Returns IntPtr.Zero until Attach has allocated the variable.
        /// </summary>
        internal unsafe IntPtr GetVar()
        {
            return new IntPtr(m_var);
        }

        #region IDisposable Members

        /// <summary>
        /// This function releases any resources that were allocated
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseUnManagedResources();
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

    }
}
