// Declarations of the lost native half and of the WPF document assembly that this folder uses.
internal struct CWPFConfWrapperView { }

namespace WPFDocument.Base
{
    public class ViewControl { }

    public interface ITagManager { }
}
