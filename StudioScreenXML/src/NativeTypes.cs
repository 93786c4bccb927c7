using System.Runtime.InteropServices;

// Declarations of the lost native half of the screen-XML provider: opaque MFC and provider
// structs and the Win32 GDI structs the serializers fill (x86 layouts).

/// <summary>
/// Byte 0 is non-zero while storing (contracts to native), zero while loading.
/// </summary>
internal struct SerializationHelper { }
internal struct CScreenXMLProviderStudio { }
internal struct CStudioScreenXMLApp { }
internal struct CWinApp { }
[StructLayout(LayoutKind.Sequential, Size = 92)] internal struct tagLOGFONTW { }
internal struct tagLOGBRUSH { }
internal struct tagLOGPEN { }
internal struct CPoint { }
internal struct CRect { }

namespace ATL
{
    internal struct StringBuffer { }

    /// <summary>
    /// A CString: arrays of them step by its 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct StringHandle { }
}
