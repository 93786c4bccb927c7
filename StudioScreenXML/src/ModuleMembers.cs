/// <summary>
/// The Module1 members the serializers call and that were not among them: each writes the native
/// value when storing and reads it when loading.
/// </summary>
internal partial class Module1 {
    // The provider's CString (MFC): assignment from text, and its text.
    [System.Runtime.InteropServices.DllImport("mfc90u.dll", EntryPoint = "??4?$CStringT@_WV?$StrTraitMFC_DLL@_WV?$ChTraitsCRT@_W@ATL@@@@@ATL@@QAEAAV01@PB_W@Z", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    private static extern unsafe ATL.StringHandle* AssignString(ATL.StringHandle* text, string value);

    /// <summary>
    /// Returns a pointer to the CString's own character buffer. SerializeString copies it into a
    /// new managed string, reading up to the terminating null character.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("mfc90u.dll", EntryPoint = "?GetString@?$CSimpleStringT@_W$00@ATL@@QBEPB_WXZ", CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    private static extern unsafe char* GetString(ATL.StringHandle* text);

    /// <summary>
    /// The LOGFONTW of a font at 96 dots per inch (height, weight, italic, underline, strike-out,
    /// character set, face name). Font.ToLogFont does not work on Mono.
    /// </summary>
    internal static byte[] ToLogFont(System.Drawing.Font font) {
        // 92 bytes is the size of LOGFONTW: 28 bytes of fields, then a 32-character UTF-16 face
        // name. Fields left unset stay zero, so width, escapement, orientation, precision, quality
        // and pitch take their zero values.
        byte[] logFont = new byte[92];
        // A negative lfHeight gives the character height in pixels. For example, a 12-point font
        // gives 12 × 96 / 72 = 16, which is stored as -16.
        System.BitConverter.GetBytes(-(int)System.Math.Round(font.SizeInPoints * 96f / 72f)).CopyTo(logFont, 0);
        System.BitConverter.GetBytes(font.Bold ? 700 : 400).CopyTo(logFont, 16);
        logFont[20] = (byte)(font.Italic ? 1 : 0);
        logFont[21] = (byte)(font.Underline ? 1 : 0);
        logFont[22] = (byte)(font.Strikeout ? 1 : 0);
        logFont[23] = font.GdiCharSet;
        byte[] face = System.Text.Encoding.Unicode.GetBytes(font.Name);
        // Copies at most 62 bytes, which is 31 characters, so the last character of the face name
        // stays zero and ends the string. Longer names are cut short.
        System.Array.Copy(face, 0, logFont, 28, System.Math.Min(face.Length, 62));
        return logFont;
    }

    internal static unsafe void LoadFont(SerializationHelper* helper, ref System.Drawing.Font store, tagLOGFONTW** data) {
        byte* logFont = (byte*)*data;
        // A weight of 700 or more loads as Bold, and every lower weight loads as Regular. Each
        // non-zero flag byte at offsets 20 to 22 adds Italic, Underline or Strikeout.
        System.Drawing.FontStyle style = (*(int*)(logFont + 16) >= 700 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular)
            | (logFont[20] != 0 ? System.Drawing.FontStyle.Italic : 0) | (logFont[21] != 0 ? System.Drawing.FontStyle.Underline : 0) | (logFont[22] != 0 ? System.Drawing.FontStyle.Strikeout : 0);
        // Reverses the height conversion whatever its sign: -16 gives 16 × 72 / 96 = 12 points. A
        // height of zero gives 0, which the next line replaces with 8 points.
        float size = System.Math.Abs(*(int*)logFont) * 72f / 96f;
        store = new System.Drawing.Font(new string((char*)(logFont + 28)), size > 0 ? size : 8f, style, System.Drawing.GraphicsUnit.Point, logFont[23]);
    }

    internal static unsafe void SerializeString(SerializationHelper* helper, ref string store, ATL.StringHandle* text) {
        if (IsStoring(helper)) {
            // A null store is written as an empty string, so loading it back gives "" rather than
            // null.
            AssignString(text, store ?? "");
        } else {
            store = new string(GetString(text));
        }
    }

    internal static unsafe void SerializeVirtualKeyboard(SerializationHelper* helper, ref ScreenDataContracts.VirtualKeyboardType store, ATL.StringHandle* text) {
        string name = store.ToString();
        SerializeString(helper, ref name, text);
        if (!IsStoring(helper)) {
            // The keyboard is stored by its enum name, and empty loaded text means UseDefault. Any
            // other name must exactly match a VirtualKeyboardType member, or Enum.Parse throws.
            store = name.Length == 0 ? ScreenDataContracts.VirtualKeyboardType.UseDefault : (ScreenDataContracts.VirtualKeyboardType)System.Enum.Parse(typeof(ScreenDataContracts.VirtualKeyboardType), name);
        }
    }

    internal static unsafe void SerializeGradientStyle(SerializationHelper* helper, ref ScreenDataContracts.ColorGradientStyle store, uint* data) {
        if (IsStoring(helper)) {
            *data = (uint)store;
        } else {
            store = (ScreenDataContracts.ColorGradientStyle)(*data);
        }
    }

    /// <summary>
    /// The native value is the enum value minus one. In an unchecked context, None (0) is stored as
    /// 0xFFFFFFFF, and adding one when loading wraps it back to 0.
    /// </summary>
    internal static unsafe void SerializePenStyle(SerializationHelper* helper, ref ScreenDataContracts.PenTypeStyle store, uint* data) {
        if (IsStoring(helper)) {
            *data = (uint)store - 1u;
        } else {
            store = (ScreenDataContracts.PenTypeStyle)(*data + 1u);
        }
    }

    /// <summary>
    /// Stored as the enum's number in 16 bits. With the members numbered 0 to 3, No is 0 and Right
    /// is 3.
    /// </summary>
    internal static unsafe void SerializeSpecialKey(SerializationHelper* helper, ref ScreenDataContracts.SpecialKeyType store, ushort* data) {
        if (IsStoring(helper)) {
            *data = (ushort)store;
        } else {
            store = (ScreenDataContracts.SpecialKeyType)(*data);
        }
    }

    internal static unsafe void SerializeOutputFormat(SerializationHelper* helper, ref ScreenDataContracts.OutputFormatType store, ushort* data) {
        if (IsStoring(helper)) {
            *data = (ushort)store;
        } else {
            store = (ScreenDataContracts.OutputFormatType)(*data);
        }
    }
}
