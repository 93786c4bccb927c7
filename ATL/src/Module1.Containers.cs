internal unsafe static partial class Module1
{
    /// <summary>
    /// Tears down the vector whose begin, end and capacity-end pointers sit at offsets 12, 16 and
    /// 20. Each 28-byte record in [begin, end) is destroyed in order, and then the block at begin
    /// is freed. All three pointers are zeroed whether or not begin was null, so a second call sees
    /// a null begin and frees nothing.
    /// </summary>
    internal static void FreeAndResetVector(std.ItemVector* i)
    {
        std.ItemRecord* first = *(std.ItemRecord**)((byte*)i + 12);
        if (first != null)
        {
            std.ItemRecord* last = *(std.ItemRecord**)((byte*)i + 16);
            std.ItemRecord* item = first;
            while (item != last)
            {
                DestroyItemRecord(item);
                // Records are 28 bytes apart, so three records span 84 bytes. The loop stops only
                // when item lands exactly on last, so last must be a whole number of 28-byte steps
                // from first.
                item = (std.ItemRecord*)((byte*)item + 28);
            }
            // The records are destroyed before their storage is freed, so anything they own is
            // released first.
            delete((void*)first);
        }
        *(int*)((byte*)i + 12) = 0;
        *(int*)((byte*)i + 16) = 0;
        *(int*)((byte*)i + 20) = 0;
    }

    /// <summary>
    /// Destroys each 28-byte record from _First up to but not including _Last, without freeing the
    /// storage. The vector argument is not read. Equal pointers destroy nothing.
    /// </summary>
    internal static void DestroyRange(std.ItemVector* i, std.ItemRecord* _First, std.ItemRecord* _Last)
    {
        std.ItemRecord* item = _First;
        while (item != _Last)
        {
            DestroyItemRecord(item);
            item = (std.ItemRecord*)((byte*)item + 28);
        }
    }

    /// <summary>
    /// Frees the block at _Ptr. The count and the first argument are not used, so _Ptr must be the
    /// address the block was allocated at.
    /// </summary>
    internal static void DeallocateBuffer(std.EmptyStruct* i, std.ItemRecord* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Returns the address of element nIndex in a buffer of 4-byte ints, with the data pointer at
    /// offset 4 and the count at offset 8. An index below zero or at or past the count raises the
    /// invalid-argument exception.
    /// </summary>
    internal static int* GetIntElementAt(IntArray* i, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)i + 8))
        {
            // Example: index 3 maps to the data pointer plus 12 bytes.
            return (int*)(*(byte**)((byte*)i + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Bit 0 of the archive mode word at offset 24 is clear when storing and set when loading.
    /// Storing writes the count and then the elements. Loading reads the count, resizes the array
    /// to it, and then fills the resized buffer.
    /// </summary>
    internal static void SerializeIntArray(IntArray* i, CArchive* ar)
    {
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)*(int*)((byte*)i + 8));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            // The resize must come before the block read, so that the buffer passed below is large
            // enough for the incoming elements.
            SetIntArraySize(i, (int)count, -1);
        }
        // The data pointer and count are read again after the resize, because resizing can move
        // the buffer.
        SerializeIntBlock(ar, *(int**)((byte*)i + 4), *(int*)((byte*)i + 8));
    }

    /// <summary>
    /// Copy-constructs each 28-byte record from [_First, _Last) into raw storage at _Dest, front to
    /// back, and returns the end of the written range. Example: three records are 84 bytes apart,
    /// 84 / 28 = 3, so the result is _Dest + 84.
    /// </summary>
    internal static std.ItemRecord* UninitializedCopyForward(std.ItemRecord* _First, std.ItemRecord* _Last, std.ItemRecord* _Dest)
    {
        std.ItemRecord* result = (std.ItemRecord*)((byte*)_Dest + ((byte*)_Last - (byte*)_First) / 28 * 28);
        std.ItemRecord* source = _First;
        std.ItemRecord* target = _Dest;
        while (source != _Last)
        {
            // The target slots hold no records yet, so construction is used here rather than
            // assignment.
            CopyConstructItemRecord(target, source);
            source = (std.ItemRecord*)((byte*)source + 28);
            target = (std.ItemRecord*)((byte*)target + 28);
        }
        return result;
    }

    /// <summary>
    /// Assigns the records of [_First, _Last) into the range that ends at _Dest, from the last
    /// record down. It returns the start of that range, which is _Dest minus count times 28.
    /// Working backward lets the destination overlap the source when it lies to the right, as when
    /// records are shifted up to open a gap.
    /// </summary>
    internal static std.ItemRecord* CopyRangeBackward(std.ItemRecord* _First, std.ItemRecord* _Last, std.ItemRecord* _Dest)
    {
        std.ItemRecord* result = (std.ItemRecord*)((byte*)_Dest - ((byte*)_Last - (byte*)_First) / 28 * 28);
        std.ItemRecord* source = _Last;
        std.ItemRecord* target = _Dest;
        while (source != _First)
        {
            // Both cursors step back before each copy, because _Last and _Dest are
            // one-past-the-end positions.
            source = (std.ItemRecord*)((byte*)source - 28);
            target = (std.ItemRecord*)((byte*)target - 28);
            // Assignment is used because the target slots already hold constructed records.
            AssignItemRecord(target, source);
        }
        return result;
    }

    /// <summary>
    /// Moves nCount 4-byte tree item handles between the buffer and the archive. The raw handle
    /// values are copied, not the items they refer to. A null buffer with a nonzero count raises
    /// the invalid-argument exception, and a count of zero transfers nothing.
    /// </summary>
    internal static void SerializeTreeItemPointers(CArchive* ar, _TREEITEM** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            _TREEITEM** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    // Chunks are capped at 536870911 elements, so chunk * 4 is at most 2147483644
                    // and the byte count fits in a uint. Any count below the cap goes in a single
                    // call.
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (_TREEITEM**)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            _TREEITEM** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    // A short read means the archive ran out of data. The archive exception with
                    // code 3 is raised and the loop stops, so later slots are not filled.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (_TREEITEM**)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Uses the same chunked transfer as the other 4-byte serializers, here for browse element type
    /// values taken as 4 bytes each. The direction again follows bit 0 of the mode word at offset
    /// 24.
    /// </summary>
    internal static void SerializeElemTypes(CArchive* ar, COpcUaBrowseDlg.ElemType* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            COpcUaBrowseDlg.ElemType* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (COpcUaBrowseDlg.ElemType*)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            COpcUaBrowseDlg.ElemType* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    // Any read that returns fewer bytes than were asked for ends the transfer
                    // through the archive exception.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (COpcUaBrowseDlg.ElemType*)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Transfers node id pointer values in chunks, 4 bytes per element. The pointer values
    /// themselves are copied, not the node ids they point to.
    /// </summary>
    internal static void SerializeNodeIdPointers(CArchive* ar, UaNodeId** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            UaNodeId** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (UaNodeId**)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            UaNodeId** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    // The requested byte count is compared with the count actually read, for every
                    // chunk.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (UaNodeId**)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Chunked block transfer for plain ints. SerializeIntArray calls it after it has handled the
    /// count.
    /// </summary>
    internal static void SerializeIntBlock(CArchive* ar, int* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            int* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    // Example: 1000 ints are below the cap, so they go out in a single 4000-byte
                    // write.
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (int*)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            int* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    // A read of 4000 bytes that returns only 3996 raises the archive exception.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (int*)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Constructs a record at _Ptr from _Val. A null _Ptr skips construction but still sets the
    /// success flag. If ConstructItemRecord throws, constructed stays false and the finally block
    /// calls the two-pointer delete, whose body is empty, before the exception propagates.
    /// </summary>
    internal static void ConstructInPlace(std.EmptyStruct* i, std.ItemRecord* _Ptr, std.ItemRecord* _Val)
    {
        void* place = (void*)_Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructItemRecord(_Ptr, _Val);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)_Ptr, place);
            }
        }
    }

    /// <summary>
    /// Keeps the low 16 bits of the template id and passes them as a resource-name pointer, the
    /// Win32 integer-resource convention, to the string overload.
    /// </summary>
    internal static int CreateDialogFromTemplate(CDialog* i, uint nIDTemplate, CWnd* pParentWnd)
    {
        return CreateDialogFromTemplate(i, (char*)(ushort)nIDTemplate, pParentWnd);
    }

    /// <summary>
    /// Delete that pairs with construction in place: the storage belongs to the caller, so nothing
    /// is freed.
    /// </summary>
    internal static void delete(void* ptr, void* place)
    {
    }

    /// <summary>
    /// Masks the top two bits of the status code and returns 1 only when both are clear, the OPC UA
    /// "good" severity. Example: 0x80000000 and 0x40000000 give 0, while 0x00000000 gives 1.
    /// </summary>
    internal static byte IsStatusGood(UaStatusCode* i)
    {
        return (byte)((*(int*)i & -1073741824) == 0 ? 1 : 0);
    }

    /// <summary>
    /// Clears the node id stored at offset 36 of the browse context.
    /// </summary>
    internal static void ResetBrowseNodeId(UaClientSdk.BrowseContext* i)
    {
        ClearNodeId((UaNodeId*)((byte*)i + 36));
    }

    /// <summary>
    /// Mask 34 combines bits 2 and 32, the tree-view flags for the image and the selected image.
    /// The text pointer is passed as null and the state values as zero.
    /// </summary>
    internal static int SetTreeItemImages(CTreeCtrl* i, _TREEITEM* hItem, int nImage, int nSelectedImage)
    {
        return SetTreeItem(i, hItem, 34u, null, nImage, nSelectedImage, 0u, 0u, 0);
    }

    /// <summary>
    /// Returns a module handle cached at offset 4, filling the cache on first use from the module
    /// name buffer at offset 12. A module that is already loaded is found by GetModuleHandleW, and
    /// the flag at offset 8 is left unchanged. Otherwise LoadLibraryW loads it, and the flag
    /// records whether that load succeeded. If both calls fail the cache stays null, so the next
    /// call tries again.
    /// </summary>
    internal static HINSTANCE__* GetOrLoadModuleHandle(CDllIsolationWrapperBase* i)
    {
        if (*(int*)((byte*)i + 4) == 0)
        {
            ATL.StringBuffer* moduleName = (ATL.StringBuffer*)((byte*)i + 12);
            // The lookup result is stored at once, so a module that is found never reaches the
            // load branch.
            HINSTANCE__* handle = GetModuleHandleW(GetStringBuffer(moduleName));
            *(HINSTANCE__**)((byte*)i + 4) = handle;
            if (handle == null)
            {
                handle = LoadLibraryW(GetStringBuffer(moduleName));
                *(HINSTANCE__**)((byte*)i + 4) = handle;
                *(sbyte*)((byte*)i + 8) = (sbyte)(handle == null ? 0 : 1);
            }
        }
        return *(HINSTANCE__**)((byte*)i + 4);
    }

    /// <summary>
    /// Empty data exchange: no controls are exchanged or validated.
    /// </summary>
    internal static void DoDataExchange(CWnd* i, CDataExchange* pDX)
    {
    }

    /// <summary>
    /// Uses the window handle at offset 32. Passing 0 to EnableWindow turns off mouse and keyboard
    /// input to the window.
    /// </summary>
    internal static void DisableWindow(CWnd* i)
    {
        EnableWindow(*(HWND__**)((byte*)i + 32), 0);
    }

    /// <summary>
    /// Uses the same handle with 1, which turns input back on.
    /// </summary>
    internal static void EnableWindowControl(CWnd* i)
    {
        EnableWindow(*(HWND__**)((byte*)i + 32), 1);
    }

    /// <summary>
    /// Returns the base object runtime class, so this type reports no runtime class of its own.
    /// </summary>
    internal static CRuntimeClass* GetWindowRuntimeClass()
    {
        return GetObjectRuntimeClass();
    }

    /// <summary>
    /// Exchanges the string fields at offsets 124 to 152 with controls 1002, 1024, 1025, 1029,
    /// 1031, 1033, 1030 and 1032, in that order. It then exchanges the date field at offset 156
    /// with control 1042.
    /// </summary>
    internal static void ExchangeCertificateFields(COpcUaCertificateGenerator* i, CDataExchange* pDX)
    {
        DDX_Text(pDX, 1002, (ATL.StringHandle*)((byte*)i + 124));
        DDX_Text(pDX, 1024, (ATL.StringHandle*)((byte*)i + 128));
        DDX_Text(pDX, 1025, (ATL.StringHandle*)((byte*)i + 132));
        DDX_Text(pDX, 1029, (ATL.StringHandle*)((byte*)i + 136));
        DDX_Text(pDX, 1031, (ATL.StringHandle*)((byte*)i + 140));
        ATL.StringHandle* limitedText = (ATL.StringHandle*)((byte*)i + 144);
        DDX_Text(pDX, 1033, limitedText);
        // The 20-character limit comes right after the exchange for the same field, so a failure
        // is tied to control 1033.
        DDV_MaxChars(pDX, limitedText, 20);
        DDX_Text(pDX, 1030, (ATL.StringHandle*)((byte*)i + 148));
        DDX_Text(pDX, 1032, (ATL.StringHandle*)((byte*)i + 152));
        DDX_Text(pDX, 1042, (ATL.COleDateTime*)((byte*)i + 156));
    }

    /// <summary>
    /// Frees the object whose pointer is held at offset 0. The stored pointer itself is not
    /// cleared.
    /// </summary>
    internal static void ReleaseHandle(std.HandleHolder* i)
    {
        delete(*(void**)i);
    }

    /// <summary>
    /// Subtracts date from this date and writes the result as a span. OLE dates keep the time
    /// fraction positive even when the day part is negative, so negative values are first mapped to
    /// a linear scale. Example: -1.25 is day -1 plus a quarter day; ceil gives -1, -1.25 minus -1
    /// is -0.25, and -1 - (-0.25) gives -0.75.
    /// </summary>
    internal static ATL.COleDateTimeSpan* ConvertToTimeSpan(ATL.COleDateTime* i, ATL.COleDateTimeSpan* result, ATL.COleDateTime* date)
    {
        double left = *(double*)i;
        double leftValue;
        if (left >= 0d)
        {
            leftValue = left;
        }
        else
        {
            double whole = ceil(left);
            leftValue = whole - (left - whole);
        }
        double right = *(double*)date;
        double rightValue;
        if (right >= 0d)
        {
            rightValue = right;
        }
        else
        {
            double whole = ceil(right);
            rightValue = whole - (right - whole);
        }
        // The status at offset 8 starts at 0 and becomes 1 when the difference lies outside plus
        // or minus 3615897.0. The value is stored in either case.
        double span = leftValue - rightValue;
        *(double*)result = span;
        *(int*)((byte*)result + 8) = 0;
        if (span < -3615897.0 || span > 3615897.0)
        {
            *(int*)((byte*)result + 8) = 1;
        }
        return result;
    }

    /// <summary>
    /// Treats the value as a VARIANT and clears it with VariantClear.
    /// </summary>
    internal static void ClearValue(StudioOpc.CStudioOpcValue* i)
    {
        VariantClear((tagVARIANT*)i);
    }

    /// <summary>
    /// Returns 1 for built-in types from Null to DiagnosticInfo that are not in the excluded list,
    /// and 0 otherwise. Structured and identifier types such as NodeId, Variant and ExtensionObject
    /// return 0, as does any value past DiagnosticInfo.
    /// </summary>
    internal static int IsSimpleBuiltInType(_OpcUa_BuiltInType dataType)
    {
        int result = 0;
        switch (dataType)
        {
            case _OpcUa_BuiltInType.OpcUaType_Null:
            case _OpcUa_BuiltInType.OpcUaType_ExtensionObject:
            case _OpcUa_BuiltInType.OpcUaType_DataValue:
            case _OpcUa_BuiltInType.OpcUaType_Variant:
            case _OpcUa_BuiltInType.OpcUaType_DiagnosticInfo:
            case _OpcUa_BuiltInType.OpcUaType_Guid:
            case _OpcUa_BuiltInType.OpcUaType_NodeId:
            case _OpcUa_BuiltInType.OpcUaType_ExpandedNodeId:
            case _OpcUa_BuiltInType.OpcUaType_XmlElement:
                return 0;
        }
        // Null is the lower bound of this range, but the switch above has already returned 0 for
        // it.
        if (dataType >= _OpcUa_BuiltInType.OpcUaType_Null && dataType <= _OpcUa_BuiltInType.OpcUaType_DiagnosticInfo)
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Checks the session held at offset 208. The result is 1 only for the Connected status and 0
    /// for every other state.
    /// </summary>
    internal static int IsSessionConnected(COpcUaClientConnection* i)
    {
        int result;
        if (GetServerStatus((UaClientSdk.UaSession*)((byte*)i + 208)) == UaClientSdk.UaClient.ServerStatus.Connected)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// The result is marshalled as a one-byte bool. It is true when CompareStringValue returns
    /// zero.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool StringsEqual(ATL.StringHandle* str1, char* psz2)
    {
        return CompareStringValue(str1, psz2) == 0;
    }

    /// <summary>
    /// Appends psz and returns the same buffer so calls can be chained. Text lives in the
    /// 64-character inline array at offset 4 until a heap pointer is set at offset 132, whose
    /// capacity is kept at offset 136.
    /// </summary>
    internal static StringBuffer* AppendString(StringBuffer* i, char* psz)
    {
        char* buffer;
        if (*(char**)((byte*)i + 132) != null)
        {
            buffer = *(char**)((byte*)i + 132);
        }
        else
        {
            buffer = (char*)((byte*)i + 4);
        }

        // Both lengths come from scanning for the terminating zero character. Their sum plus one
        // is then requested from EnsureBufferCapacity.
        char* end = buffer;
        while (*end != '\0')
        {
            end++;
        }
        int currentLength = (int)(end - buffer);

        char* appendEnd = psz;
        while (*appendEnd != '\0')
        {
            appendEnd++;
        }
        int appendLength = (int)(appendEnd - psz);

        // Example: 40 characters plus 30 requests 71, and the capacity routine adds one more, so
        // it needs 72 slots.
        EnsureBufferCapacity(i, currentLength + appendLength + 1);

        // The buffer pointer is read again, because the capacity call may have moved the text to a
        // new heap block.
        char* target;
        int size;
        if (*(char**)((byte*)i + 132) != null)
        {
            target = *(char**)((byte*)i + 132);
            size = *(int*)((byte*)i + 136);
        }
        else
        {
            target = (char*)((byte*)i + 4);
            size = 64;
        }
        // wcscat_s receives the size of the active buffer: 64 for the inline array, or the stored
        // capacity for the heap block.
        wcscat_s(target, (uint)size, psz);

        return i;
    }

    /// <summary>
    /// Returns the length in characters up to the terminating zero. It reads from the heap buffer
    /// when one is set, and from the inline array at offset 4 otherwise.
    /// </summary>
    internal static int GetStringLength(StringBuffer* i)
    {
        char* buffer;
        if (*(char**)((byte*)i + 132) != null)
        {
            buffer = *(char**)((byte*)i + 132);
        }
        else
        {
            buffer = (char*)((byte*)i + 4);
        }

        char* end = buffer;
        while (*end != '\0')
        {
            end++;
        }
        return (int)(end - buffer);
    }

    /// <summary>
    /// Makes room for nNewSize plus one characters and returns 1 on success or 0 if the allocation
    /// fails. A need below 64 fits the inline array and returns 1 at once.
    /// </summary>
    internal static int EnsureBufferCapacity(StringBuffer* i, int nNewSize)
    {
        ++nNewSize;
        if (nNewSize >= 64)
        {
            char* localBuffer = (char*)((byte*)i + 4);
            char* heapBuffer = *(char**)((byte*)i + 132);
            char* oldBuffer;
            // An existing heap buffer that is already large enough is kept. The comparison is
            // strict, so a need equal to the capacity still causes growth.
            if (heapBuffer != null && nNewSize < *(int*)((byte*)i + 136))
            {
                return 1;
            }

            if (heapBuffer != null)
            {
                oldBuffer = heapBuffer;
            }
            else
            {
                oldBuffer = localBuffer;
            }

            // The new capacity is the larger of the need and twice the stored capacity. Example:
            // if offset 136 holds 64 and the need is 72, capacity becomes 128 and 256 bytes are
            // allocated, two per character.
            var value = *(int*)((byte*)i + 136) * 2;
            int capacity;
            if (nNewSize > value)
            {
                capacity = nNewSize;
            }
            else
            {
                capacity = value;
            }
            // GlobalAlloc with flags 0 returns fixed memory, so the handle it returns is used
            // directly as a pointer.
            void* newBuffer = GlobalAlloc(0u, (uint)capacity << 1);
            *(void**)((byte*)i + 132) = newBuffer;
            // On failure, a previous heap buffer is put back so its text is kept. When the text
            // was inline, the pointer stays null and the inline array remains in use.
            if (newBuffer == null)
            {
                if (oldBuffer != localBuffer)
                {
                    *(char**)((byte*)i + 132) = oldBuffer;
                }

                return 0;
            }

            // The existing text, terminator included, is copied before the old heap block is
            // released. The inline array is never freed.
            wcscpy_s((char*)newBuffer, (uint)capacity, oldBuffer);
            *(int*)((byte*)i + 136) = capacity;
            if (oldBuffer != localBuffer)
            {
                GlobalFree((void*)oldBuffer);
            }

            return 1;
        }

        return 1;
    }

    /// <summary>
    /// Returns a pointer to item nIndex in an array of 32-byte items, with data at offset 4 and
    /// count at offset 8. An index outside 0 to count - 1 raises the invalid-argument exception.
    /// </summary>
    internal static COpcUaItem* GetItemAt(ItemArray* i, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)i + 8))
        {
            return (COpcUaItem*)(*(byte**)((byte*)i + 4) + nIndex * 32);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Removes key from a chained hash map and returns 1 if it was found. It returns 0 when the key
    /// is absent or no table has been allocated. The bucket is (key &gt;&gt; 4) modulo the table
    /// size at offset 8; for example, key 100 hashes to 6 and, with 17 buckets, lands in bucket 6.
    /// </summary>
    internal static int RemoveKey(AssocMap* i, int key)
    {
        byte* table = *(byte**)((byte*)i + 4);
        if (table == null)
        {
            return 0;
        }
        uint hash = (uint)key >> 4;
        AssocMap.CAssoc** previous = (AssocMap.CAssoc**)(table + hash % (uint)*(int*)((byte*)i + 8) * 4u);
        AssocMap.CAssoc* assoc = *previous;
        while (assoc != null)
        {
            // An entry matches only when both its stored hash at offset 12 and its key at offset 0
            // equal the searched values.
            if (*(int*)((byte*)assoc + 12) == (int)hash && *(int*)assoc == key)
            {
                // previous always points to the link that referenced assoc, so a single store
                // unlinks it whether it was first in the bucket or further down the chain.
                AssocMap.CAssoc** next = (AssocMap.CAssoc**)((byte*)assoc + 8);
                *previous = *next;
                *next = *(AssocMap.CAssoc**)((byte*)i + 16);
                *(AssocMap.CAssoc**)((byte*)i + 16) = assoc;
                *(int*)((byte*)i + 12) -= 1;
                // The entry has been pushed onto the free list at offset 16 and the count at
                // offset 12 lowered. When no entries remain, the whole map is cleared through
                // RemoveAllAssocs.
                if (*(int*)((byte*)i + 12) == 0)
                {
                    RemoveAllAssocs(i);
                }
                return 1;
            }
            // Moves on to the next entry, keeping the address of the link so the unlink above
            // works.
            previous = (AssocMap.CAssoc**)((byte*)assoc + 8);
            assoc = *previous;
        }
        return 0;
    }

    /// <summary>
    /// Chunked transfer of client group pointer values, 4 bytes each. Each next address is computed
    /// by adding the chunk's byte count to the pointer taken as a 32-bit integer.
    /// </summary>
    internal static void SerializeClientGroupPointers(CArchive* ar, COpcUaClientGroup** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            COpcUaClientGroup** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (COpcUaClientGroup**)(chunk * 4u + (uint)(int)ptr);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            COpcUaClientGroup** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    // A short read raises the archive exception with code 3 and stops the loop.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (COpcUaClientGroup**)(chunk * 4u + (uint)(int)ptr);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Returns bit 31 of the status code. It is 1 for codes from 0x80000000 upward and 0 for codes
    /// below.
    /// </summary>
    internal static byte GetSeverityBit(UaStatusCode* i)
    {
        return (byte)((uint)*(int*)i >> 31 & 1u);
    }

    /// <summary>
    /// Unlike the checked accessors, this one returns null for an index outside 0 to count - 1
    /// (count at offset 8) instead of raising an exception. Items are 32 bytes apart, starting from
    /// the base at offset 4.
    /// </summary>
    internal static COpcUaItem* TryGetGroupItem(COpcUaClientGroup* i, int nItem)
    {
        COpcUaItem* result;
        if (nItem >= 0 && nItem < *(int*)((byte*)i + 8))
        {
            result = (COpcUaItem*)(nItem * 32 + *(int*)((byte*)i + 4));
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Returns the int stored at offset 128 of the group.
    /// </summary>
    internal static int GetGroupItemCount(COpcUaClientGroup* i)
    {
        return *(int*)((byte*)i + 128);
    }

    /// <summary>
    /// Same bounds-checked lookup into 32-byte items as GetItemAt: index 2 maps to base + 64, and
    /// an out-of-range index raises the invalid-argument exception.
    /// </summary>
    internal static COpcUaItem* GetItemAtChecked(ItemArray* i, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)i + 8))
        {
            return (COpcUaItem*)(*(byte**)((byte*)i + 4) + nIndex * 32);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Serializes the 32-byte item array, count first and then data. On load the array is resized
    /// to the stored count before the item bytes are read into it.
    /// </summary>
    internal static void SerializeItems(ItemArray* i, CArchive* ar)
    {
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)*(int*)((byte*)i + 8));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetItemArraySize(i, (int)count, -1);
        }
        SerializeItemBlock(ar, *(COpcUaItem**)((byte*)i + 4), *(int*)((byte*)i + 8));
    }

    /// <summary>
    /// Returns -1 cast to a position when the count at offset 12 is nonzero, the MFC marker for
    /// "before the first entry". An empty map gets null, so iteration ends at once.
    /// </summary>
    internal static __POSITION* GetStartPosition(MapPosition* i)
    {
        int position = 0;
        if (*(int*)((byte*)i + 12) != 0)
        {
            position = ~position;
        }
        return (__POSITION*)position;
    }

    /// <summary>
    /// Same removal as RemoveKey, but for 16-bit keys; here the next link sits at offset 4 and the
    /// stored hash at offset 8. Example: key 0x0123 hashes to 0x12, which is 18, and with 17
    /// buckets it lands in bucket 1.
    /// </summary>
    internal static int RemoveShortKey(ShortKeyMap* i, ushort key)
    {
        byte* table = *(byte**)((byte*)i + 4);
        if (table == null)
        {
            return 0;
        }
        uint hash = (uint)key >> 4;
        ShortKeyMap.CAssoc** previous = (ShortKeyMap.CAssoc**)(table + hash % (uint)*(int*)((byte*)i + 8) * 4u);
        ShortKeyMap.CAssoc* assoc = *previous;
        while (assoc != null)
        {
            if (*(int*)((byte*)assoc + 8) == (int)hash && *(ushort*)assoc == key)
            {
                ShortKeyMap.CAssoc** next = (ShortKeyMap.CAssoc**)((byte*)assoc + 4);
                *previous = *next;
                *next = *(ShortKeyMap.CAssoc**)((byte*)i + 16);
                *(ShortKeyMap.CAssoc**)((byte*)i + 16) = assoc;
                *(int*)((byte*)i + 12) -= 1;
                if (*(int*)((byte*)i + 12) == 0)
                {
                    RemoveAllShortAssocs(i);
                }
                return 1;
            }
            previous = (ShortKeyMap.CAssoc**)((byte*)assoc + 4);
            assoc = *previous;
        }
        return 0;
    }

    /// <summary>
    /// The count is stored at offset 8.
    /// </summary>
    internal static int GetCount(UintArray* i)
    {
        return *(int*)((byte*)i + 8);
    }

    /// <summary>
    /// Returns the data pointer stored at offset 4, without checking whether the array is empty.
    /// </summary>
    internal static uint* GetData(UintArray* i)
    {
        return *(uint**)((byte*)i + 4);
    }

    /// <summary>
    /// Bounds-checked access to 4-byte uint elements; an index outside 0 to count - 1 raises the
    /// invalid-argument exception.
    /// </summary>
    internal static uint* GetUintElementAt(UintArray* i, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)i + 8))
        {
            return (uint*)(*(byte**)((byte*)i + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Count-then-data serialization for the uint array. On load it resizes before reading, and
    /// hands the elements to SerializeUintBlock.
    /// </summary>
    internal static void SerializeUintArray(UintArray* i, CArchive* ar)
    {
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)*(int*)((byte*)i + 8));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetUintArraySize(i, (int)count, -1);
        }
        SerializeUintBlock(ar, *(uint**)((byte*)i + 4), *(int*)((byte*)i + 8));
    }

    /// <summary>
    /// Uses the count at offset 8 and the string pointer array at offset 4. The pointer values are
    /// transferred, not the characters they point to.
    /// </summary>
    internal static void SerializeStorageBlock(StorageBlock* i, CArchive* ar)
    {
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)*(int*)((byte*)i + 8));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetStorageBlockSize(i, (int)count, -1);
        }
        SerializeStringPointers(ar, *(char***)((byte*)i + 4), *(int*)((byte*)i + 8));
    }

    /// <summary>
    /// Follows the same count-then-data order and resize-before-read on load. The element transfer
    /// is passed to SerializeCharPtrArray.
    /// </summary>
    internal static void SerializeObjectArray(ObjectArray* i, CArchive* ar)
    {
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)*(int*)((byte*)i + 8));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetObjectArraySize(i, (int)count, -1);
        }
        SerializeCharPtrArray(ar, *(char***)((byte*)i + 4), *(int*)((byte*)i + 8));
    }

    /// <summary>
    /// Returns the address of the pointer slot at index nIndex, 4 bytes per slot. An index out of
    /// range raises the invalid-argument exception.
    /// </summary>
    internal static COpcUaItem** GetItemPointerAt(ItemPointerArray* i, int nIndex)
    {
        if (nIndex >= 0 && nIndex < *(int*)((byte*)i + 8))
        {
            return (COpcUaItem**)(*(byte**)((byte*)i + 4) + nIndex * 4);
        }
        AfxThrowInvalidArgException();
        return null;
    }

    /// <summary>
    /// Count-then-data serialization for the item pointer array. The stored pointer values are
    /// passed to SerializeItemPointerArray.
    /// </summary>
    internal static void SerializeItemPointers(ItemPointerArray* i, CArchive* ar)
    {
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            WriteArchiveCount(ar, (uint)*(int*)((byte*)i + 8));
        }
        else
        {
            uint count = ReadArchiveCount(ar);
            SetItemPointerArraySize(i, (int)count, -1);
        }
        SerializeItemPointerArray(ar, *(COpcUaItem***)((byte*)i + 4), *(int*)((byte*)i + 8));
    }

    /// <summary>
    /// Items are 32 bytes, so a chunk is capped at 67108863 items, which gives at most 2147483616
    /// bytes per call.
    /// </summary>
    internal static void SerializeItemBlock(CArchive* ar, COpcUaItem* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            COpcUaItem* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 67108863u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 67108863u;
                    }
                    uint chunkBytes = chunk * 32u;
                    WriteToArchive(ar, (void*)ptr, chunkBytes);
                    remaining -= chunk;
                    ptr = (COpcUaItem*)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            COpcUaItem* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 67108863u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 67108863u;
                    }
                    uint chunkBytes = chunk * 32u;
                    // Each chunk must come back whole, or the archive exception with code 3 is
                    // raised.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (COpcUaItem*)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Chunked transfer of item pointer values, 4 bytes each. A null buffer with a nonzero count
    /// raises the invalid-argument exception.
    /// </summary>
    internal static void SerializeItemPointerArray(CArchive* ar, COpcUaItem** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            COpcUaItem** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (COpcUaItem**)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            COpcUaItem** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (COpcUaItem**)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Elements are 2 bytes, so the cap of 1073741823 keeps chunk * 2 at or below 2147483646.
    /// </summary>
    internal static void SerializeWordBlock(CArchive* ar, ushort* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            ushort* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 1073741823u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 1073741823u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 2u);
                    remaining -= chunk;
                    ptr = (ushort*)((byte*)ptr + chunk * 2u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            ushort* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 1073741823u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 1073741823u;
                    }
                    uint chunkBytes = chunk * 2u;
                    // Example: 10 words are read as 20 bytes, and any shorter read raises the
                    // archive exception.
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (ushort*)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Chunked transfer of uint elements; SerializeUintArray calls it after handling the count. A
    /// zero count transfers nothing.
    /// </summary>
    internal static void SerializeUintBlock(CArchive* ar, uint* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            uint* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (uint*)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            uint* ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (uint*)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Chunked transfer of string pointer values, 4 bytes each; SerializeStorageBlock calls it.
    /// Only the pointer values move through the archive.
    /// </summary>
    internal static void SerializeStringPointers(CArchive* ar, char** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((byte*)ar + 24) & 1) == 0)
        {
            var remaining = (uint)nCount;
            char** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    WriteToArchive(ar, (void*)ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (char**)((byte*)ptr + chunk * 4u);
                } while (remaining > 0u);
            }
        }
        else
        {
            var remaining = (uint)nCount;
            char** ptr = pElements;
            if (nCount != 0)
            {
                do
                {
                    uint chunk;
                    if (remaining < 536870911u)
                    {
                        chunk = remaining;
                    }
                    else
                    {
                        chunk = 536870911u;
                    }
                    uint chunkBytes = chunk * 4u;
                    if (chunkBytes != ReadFromArchive(ar, (void*)ptr, chunkBytes))
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (char**)((byte*)ptr + chunkBytes);
                } while (remaining > 0u);
            }
        }
    }
}
