/*
 * Holds a native view pointer beside a managed view control, and declares a tag manager that adds
 * no members of its own.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

    unsafe internal class CWPFConfWrapperEventHandler
    {
        private CWPFConfWrapperView* m_pView;
        private WPFDocument.Base.ViewControl m_control;

        public void SetConfig(CWPFConfWrapperView* pView, WPFDocument.Base.ViewControl control)
        {
            // Both values are stored without checks, so a null pointer or control is kept as
            // given.
            m_pView = pView;
            m_control = control;
        }
    }

    internal class TagManager : WPFDocument.Base.ITagManager
    {
    }
