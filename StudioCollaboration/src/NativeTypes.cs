// Declarations of the lost native half and of the source-control assembly that this folder uses.
internal struct ICollaborationProviderCallBacksStudio { }

namespace SourceControl
{
	public interface ICollaborationProviderCallBacks { }
}
