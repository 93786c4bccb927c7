/*
 * Holds one registered expression: its id, its cleaned text, its status flags, opaque caller data,
 * and two native buffers for compiled data and a tag array. Assigning Expression cuts every
 * leading "#...:" segment before the text is stored, so the getter can return less than was
 * assigned. The constructor nulls both native pointers, so FreeBuffers skips any buffer that was
 * never set. Dispose(true) frees both buffers with StudioMemFree and nulls them, so a second
 * Dispose frees nothing more.
 */
using System;
using System.Collections.Generic;


namespace StudioToolkitWrapper
{
    public class ExprInfo : IDisposable
    {
        private uint m_id;
        private string m_value;
        private bool m_isBad;
        private bool m_isSubcribed;
        private int m_status;
        private object m_exprData;
        public ExprType Type;

        #region auxilary properties
        public uint Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;

            }
        }

        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        public bool IsBad
        {
            get
            {
                return m_isBad;
            }
            set
            {
                m_isBad = value;
            }
        }

        public bool IsSubscribed
        {
            get
            {
                return m_isSubcribed;
            }
            set
            {
                m_isSubcribed = value;
            }
        }

        public int Status
        {
            get
            {
                return m_status;
            }
            set
            {
                m_status = value;
            }
        }

        public object ExprData
        {
            get
            {
                return m_exprData;
            }
            set
            {
                m_exprData = value;
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Each pointer is freed only when it is non-null. Both are then reset to null, so a
        /// repeated call does nothing.
        /// </summary>
        private unsafe void FreeBuffers()
        {
            if (m_pchCompiled != null)
            {
                Module1.StudioMemFree(m_pchCompiled);
            }
            if (m_pTags != null)
            {
                Module1.StudioMemFree(m_pTags);
            }
            m_pchCompiled = null;
            m_pTags = null;
        }

        /// <summary>
        /// Expression is set through its setter, which runs ParseExpression. A null expression
        /// therefore leaves m_expression null.
        /// </summary>
        public unsafe ExprInfo(string expression, ExprType exprType)
        {
            m_pchCompiled = null;
            m_pTags = null;
            m_countTags = 0;
            IsBad = false;
            IsSubscribed = false;
            Expression = expression;
            Type = exprType;
            Status = 0;
        }

        /// <summary>
        /// The setter replaces the pointer without freeing the earlier one. FreeBuffers releases
        /// whatever pointer is held at dispose time.
        /// </summary>
        public unsafe CVar* Tags
        {
            get
            {
                return m_pTags;
            }
            set
            {
                m_pTags = value;
            }
        }

        public int CountTags
        {
            get
            {
                return m_countTags;
            }
            set
            {
                m_countTags = value;
            }
        }

        public unsafe sbyte* CompiledData
        {
            get
            {
                return m_pchCompiled;
            }
            set
            {
                m_pchCompiled = value;
            }
        }

        /// <summary>
        /// The getter returns the cleaned text. For example, assigning " #x:a " gives back "a".
        /// </summary>
        public string Expression
        {
            get
            {
                return m_expression;
            }
            set
            {
                ParseExpression(value);
            }
        }
        #endregion

        #region events
        private string m_expression;

        private unsafe sbyte* m_pchCompiled;

        private unsafe CVar* m_pTags;

        private int m_countTags;

        /// <summary>
        /// Trims whitespace at both ends, because an empty trim array means whitespace. It then
        /// repeatedly removes the span from the first '#' through the first ':' inclusive. For
        /// example, " #a:b #c:d " becomes "#a:b #c:d", then "b #c:d", then "b d".
        /// </summary>
        private void ParseExpression(string pszValue)
        {
            if (pszValue == null)
            {
                return;
            }

            int iTagsHeadIndex, iTagsEndIndex;
            char[] charsToTrim = new char[0];
            pszValue = pszValue.TrimStart(charsToTrim);
            charsToTrim = new char[0];
            pszValue = pszValue.TrimEnd(charsToTrim);
            do
            {
                iTagsHeadIndex = pszValue.IndexOf("#");
                iTagsEndIndex = pszValue.IndexOf(":");
                // Stops when the first ':' lies before the first '#', or when '#' exists but ':'
                // does not. So "a:#b:" is left as it is, even though a later pair exists.
                if (iTagsEndIndex < iTagsHeadIndex)
                    break;

                if (iTagsHeadIndex > -1 && iTagsEndIndex > -1)
                {
                    pszValue = pszValue.Remove(iTagsHeadIndex, (iTagsEndIndex - iTagsHeadIndex) + 1);
                }
            } while (iTagsHeadIndex > -1 && iTagsEndIndex > -1);

            if ((m_expression == null) || (string.Compare(m_expression, pszValue) != 0))
            {
                m_expression = pszValue;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// This function releases any resources that were allocated
        /// when this ExprInfo was created and activated.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing false, the native buffers are left untouched.
            if (disposing)
            {
                this.FreeBuffers();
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
