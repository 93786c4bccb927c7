internal partial class Module1 {
    /// <summary>
    /// Binds the native string's length member with the thiscall convention, so the pointer passed
    /// in is the string object itself. SerializeKey uses a zero result to skip loading an empty
    /// key.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("mfc90u.dll", EntryPoint = "?GetLength@?$CSimpleStringT@_W$00@ATL@@QBEHXZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetStringLength(ATL.StringBuffer* text);

    /// <summary>
    /// Calls the base CWinApp initialization on the given application object, which is also passed
    /// as the thiscall instance. InitInstance below is its only caller here.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("mfc90u.dll", EntryPoint = "?InitInstance@CWinApp@@UAEHXZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WinAppInitInstance(CWinApp* app);

    /// <summary>
    /// Direction flag shared by every Serialize, Ensure and GetOrCreate method. The first byte of
    /// the helper is read: nonzero means storing, which writes managed values into native memory,
    /// and zero means loading, which copies native memory into managed objects. Each method below
    /// branches on it, so one method serves both directions.
    /// </summary>
    private static unsafe bool IsStoring(SerializationHelper* helper) {
        return *(byte*)helper != 0;
    }

    /// <summary>
    /// data points to a pointer to the native LOGFONT. A null inner pointer makes the call do
    /// nothing in either direction.
    /// </summary>
    internal static unsafe void SerializeFont(SerializationHelper* helper, ref System.Drawing.Font store, tagLOGFONTW** data) {
        if (*data == null) {
            return;
        }
        // When storing, a null font leaves the native structure as it was. Otherwise the byte
        // array from ToLogFont is copied over it byte for byte, so its length must not exceed the
        // native structure's size.
        if (IsStoring(helper)) {
            if (store != null) {
                byte[] logFont = ToLogFont(store);
                System.IntPtr target = new System.IntPtr(*data);
                System.Runtime.InteropServices.Marshal.Copy(logFont, 0, target, logFont.Length);
            }
        } else {
            // Loading is handed entirely to LoadFont with the same arguments.
            LoadFont(helper, ref store, data);
        }
    }

    /// <summary>
    /// Maps a ColorType to one packed native color value. A null data pointer is ignored in both
    /// directions.
    /// </summary>
    internal static unsafe void SerializeColor(SerializationHelper* helper, ref ScreenDataContracts.ColorType store, uint* data) {
        if (data == null) {
            return;
        }
        if (IsStoring(helper)) {
            // Red goes into the low byte, green into the next and blue into the third, with the
            // top byte left zero. Each channel is cut to 8 bits first, so Red 0x12, Green 0x34,
            // Blue 0x56 give 0x00563412, and a channel of 300 is stored as 44.
            if (store != null) {
                *data = (uint)(byte)store.Red | ((uint)(byte)store.Green << 8) | ((uint)(byte)store.Blue << 16);
            }
        } else {
            // Loading creates the color when it is missing and unpacks the same byte positions,
            // ignoring the top byte. For example, 0x00563412 yields Red 0x12, Green 0x34 and Blue
            // 0x56.
            if (store == null) {
                store = new ScreenDataContracts.ColorType();
            }
            store.Red = *data & 0xFF;
            store.Green = (*data >> 8) & 0xFF;
            store.Blue = (*data >> 16) & 0xFF;
        }
    }

    /// <summary>
    /// data is not checked for null here. A null store is created on loading but skipped on
    /// storing.
    /// </summary>
    internal static unsafe void SerializePoint(SerializationHelper* helper, ref ScreenDataContracts.PointType store, CPoint* data) {
        bool storing = IsStoring(helper);
        if (!storing && store == null) {
            store = new ScreenDataContracts.PointType();
        }
        if (store == null) {
            return;
        }
        // The native point is read as two ints, x at index 0 and y at index 1.
        int* point = (int*)data;
        if (storing) {
            point[0] = store.X;
            point[1] = store.Y;
        } else {
            store.X = point[0];
            store.Y = point[1];
        }
    }

    /// <summary>
    /// Serializes a fill. bBrush says whether there is a fill at all, brush holds the plain color,
    /// and the four optional gradient pointers carry the gradient style and the start and end
    /// colors. Without bBrush or brush nothing happens, and a null colorEx is created only on
    /// loading.
    /// </summary>
    internal static unsafe void SerializeColorEx(SerializationHelper* helper, ref ScreenDataContracts.ColorExType colorEx, int* bBrush, tagLOGBRUSH* brush, uint* startColor, uint* endColor, int* bIsFillEffects, uint* dwFillEffectsStyle) {
        if (bBrush == null || brush == null) {
            return;
        }
        bool storing = IsStoring(helper);
        if (!storing && colorEx == null) {
            colorEx = new ScreenDataContracts.ColorExType();
        }
        if (colorEx == null) {
            return;
        }
        bool hasBrush;
        // Storing derives bBrush from the style: any style other than None writes 1.
        if (storing) {
            hasBrush = colorEx.Style != ScreenDataContracts.ColorGradientStyle.None;
            *bBrush = hasBrush ? 1 : 0;
        } else {
            hasBrush = *bBrush != 0;
        }
        // With no fill, loading sets the style to None and storing writes nothing further, so the
        // native colors keep their previous values.
        if (!hasBrush) {
            if (!storing) {
                colorEx.Style = ScreenDataContracts.ColorGradientStyle.None;
            }
            return;
        }
        // Skips the first 32-bit field of the LOGBRUSH, its style, to reach its color field.
        uint* brushColor = (uint*)brush + 1;
        // Gradient data is used only when all four gradient pointers are given; otherwise the fill
        // is handled as solid.
        if (startColor != null && endColor != null && bIsFillEffects != null && dwFillEffectsStyle != null) {
            bool isFillEffects;
            if (storing) {
                // Storing marks a gradient for every style other than Solid and None. Such a style
                // sets bIsFillEffects to 1 and writes its colors to the start and end slots rather
                // than to the brush.
                isFillEffects = colorEx.Style != ScreenDataContracts.ColorGradientStyle.Solid && colorEx.Style != ScreenDataContracts.ColorGradientStyle.None;
                *bIsFillEffects = isFillEffects ? 1 : 0;
            } else {
                isFillEffects = *bIsFillEffects != 0;
            }
            // Gradient fills take their style from dwFillEffectsStyle and their colors from
            // startColor and endColor. Solid fills take one color from the brush.
            if (isFillEffects) {
                SerializeGradientStyle(helper, ref colorEx.Style, dwFillEffectsStyle);
                SerializeColor(helper, ref colorEx.Color, startColor);
                SerializeColor(helper, ref colorEx.End, endColor);
            } else {
                SerializeColor(helper, ref colorEx.Color, brushColor);
                // When storing, this branch is reached only with the style already Solid. On
                // loading it sets Solid explicitly.
                colorEx.Style = ScreenDataContracts.ColorGradientStyle.Solid;
            }
        } else {
            // Without the gradient pointers, storing writes only the brush color and sets
            // colorEx.Style to Solid even if it held a gradient style. Loading reads the brush
            // color as a solid fill.
            SerializeColor(helper, ref colorEx.Color, brushColor);
            colorEx.Style = ScreenDataContracts.ColorGradientStyle.Solid;
        }
    }

    /// <summary>
    /// Maps a border onto the native pen flag, the LOGPEN and an optional extra border kind. A
    /// missing objAttr is created as a Solid border of width 2 in both directions, so storing a
    /// null border writes those defaults.
    /// </summary>
    internal static unsafe void SerializeBorder(SerializationHelper* helper, ref ScreenDataContracts.BorderType objAttr, int* bPen, tagLOGPEN* Pen, int* nBorder) {
        if (Pen == null || bPen == null) {
            return;
        }
        if (objAttr == null) {
            objAttr = new ScreenDataContracts.BorderType();
            objAttr.Style = ScreenDataContracts.BorderTypeStyle.Solid;
            objAttr.Width = 2;
        }
        bool storing = IsStoring(helper);
        int* penFields = (int*)Pen;
        if (storing) {
            // Enum values above 1 are carried in nBorder as the style minus 1, with the pen flag
            // cleared; style 3 gives nBorder 2 and bPen 0. Values 0 and 1 go into the pen's style
            // field with bPen 1 and nBorder 0. A negative value clears bPen and writes pen style
            // 0.
            int style = (int)objAttr.Style;
            if (style > 1) {
                if (nBorder != null) {
                    *nBorder = style - 1;
                }
                *bPen = 0;
            } else {
                *bPen = style < 0 ? 0 : 1;
                if (nBorder != null) {
                    *nBorder = 0;
                }
                penFields[0] = style < 0 ? 0 : style;
            }
        } else if (nBorder != null && *nBorder != 0) {
            // Loading reverses this. A nonzero nBorder gives the style nBorder plus 1 (2 gives 3)
            // and takes precedence over the pen flag. Otherwise a cleared flag gives None, and a
            // set flag takes the pen's style field.
            objAttr.Style = (ScreenDataContracts.BorderTypeStyle)(*nBorder + 1);
        } else if (*bPen == 0) {
            objAttr.Style = ScreenDataContracts.BorderTypeStyle.None;
        } else {
            objAttr.Style = (ScreenDataContracts.BorderTypeStyle)penFields[0];
        }
        if (storing) {
            // Int index 1 of the LOGPEN is the x part of lopnWidth, which holds the width; the y
            // part is never touched.
            penFields[1] = objAttr.Width;
        } else {
            objAttr.Width = penFields[1];
        }
        // The color sits in the LOGPEN's fourth 32-bit field and is exchanged only when the pen
        // flag is set. On storing, bPen has just been written above, so a border style above 1
        // leaves the native color unchanged.
        if (*bPen != 0) {
            SerializeColor(helper, ref objAttr.Color, (uint*)Pen + 3);
        }
    }

    /// <summary>
    /// Works like SerializeBorder but without the extra border kind. A null objAttr is created with
    /// default values in both directions.
    /// </summary>
    internal static unsafe void SerializePen(SerializationHelper* helper, ref ScreenDataContracts.PenType objAttr, int* bPen, tagLOGPEN* Pen) {
        if (Pen == null || bPen == null) {
            return;
        }
        if (objAttr == null) {
            objAttr = new ScreenDataContracts.PenType();
        }
        // Storing sets bPen before it is tested: 0 for style None and 1 otherwise.
        bool storing = IsStoring(helper);
        if (storing) {
            *bPen = objAttr.Style == ScreenDataContracts.PenTypeStyle.None ? 0 : 1;
        }
        // When the flag is set, the color is exchanged through the LOGPEN color field and the
        // style through SerializePenStyle on the style field. A cleared flag sets None on loading
        // and writes no color or style on storing.
        if (*bPen != 0) {
            SerializeColor(helper, ref objAttr.Color, (uint*)Pen + 3);
            SerializePenStyle(helper, ref objAttr.Style, (uint*)Pen);
        } else if (!storing) {
            objAttr.Style = ScreenDataContracts.PenTypeStyle.None;
        }
        // The width is exchanged in both directions through the x part of lopnWidth. The cast
        // between uint and int keeps the bits unchanged.
        int* penFields = (int*)Pen;
        if (storing) {
            penFields[1] = (int)objAttr.Width;
        } else {
            objAttr.Width = (uint)penFields[1];
        }
    }

    /// <summary>
    /// Copies a rectangle as four ints in left, top, right, bottom order. A null rect is ignored,
    /// and a null objPos is skipped on storing but created on loading.
    /// </summary>
    internal static unsafe void SerializePosition(SerializationHelper* helper, ref ScreenDataContracts.PositionType objPos, CRect* rect) {
        bool storing = IsStoring(helper);
        if (storing && objPos == null) {
            return;
        }
        if (rect == null) {
            return;
        }
        int* bounds = (int*)rect;
        if (storing) {
            bounds[0] = objPos.left;
            bounds[1] = objPos.top;
            bounds[2] = objPos.right;
            bounds[3] = objPos.bottom;
        } else {
            if (objPos == null) {
                objPos = new ScreenDataContracts.PositionType();
            }
            objPos.left = bounds[0];
            objPos.top = bounds[1];
            objPos.right = bounds[2];
            objPos.bottom = bounds[3];
        }
    }

    /// <summary>
    /// tags and exprs are parallel native arrays of maxLogics string handles, and list entry i
    /// pairs with slot i of each.
    /// </summary>
    internal static unsafe void SerializeBuiltInCommands(SerializationHelper* helper, ref System.Collections.Generic.List<ScreenDataContracts.BuiltInCommandLineType> store, ATL.StringHandle* tags, ATL.StringHandle* exprs, int maxLogics) {
        bool storing = IsStoring(helper);
        if (!storing && store == null) {
            store = new System.Collections.Generic.List<ScreenDataContracts.BuiltInCommandLineType>();
        }
        if (store == null) {
            return;
        }
        // Storing stops at the list's end and leaves later native slots untouched, while loading
        // pads the list with new entries up to maxLogics. With maxLogics 4 and a two-entry list,
        // storing writes slots 0 and 1, and loading adds two entries and fills all four. Entries
        // beyond maxLogics are never visited.
        for (int index = 0; index < maxLogics; index++) {
            if (index >= store.Count) {
                if (storing) {
                    break;
                }
                store.Add(new ScreenDataContracts.BuiltInCommandLineType());
            }
            SerializeString(helper, ref store[index].Tag, tags + index);
            SerializeString(helper, ref store[index].Expression, exprs + index);
        }
    }

    /// <summary>
    /// Loading an empty native key string returns before any key is created, so a null key stays
    /// null. Storing a null key writes nothing.
    /// </summary>
    internal static unsafe void SerializeKey(SerializationHelper* helper, ref ScreenDataContracts.KeyType key, ATL.StringHandle* sKey, ushort* Shift, ushort* Alt, ushort* Ctrl, ATL.StringHandle* Disable) {
        if (!IsStoring(helper)) {
            if (GetStringLength((ATL.StringBuffer*)sKey) == 0) {
                return;
            }
            if (key == null) {
                key = new ScreenDataContracts.KeyType();
            }
        }
        if (key == null) {
            return;
        }
        // The key text is exchanged first, then the three modifier flags, each through its own
        // native field.
        SerializeString(helper, ref key.Key, sKey);
        SerializeSpecialKey(helper, ref key.Shift, Shift);
        SerializeSpecialKey(helper, ref key.Alt, Alt);
        SerializeSpecialKey(helper, ref key.Ctrl, Ctrl);
    }

    /// <summary>
    /// Returns the MD5 of the input's ASCII bytes as 32 uppercase hex digits, two per byte.
    /// Encoding.ASCII turns characters outside ASCII into '?' before hashing.
    /// </summary>
    internal static unsafe string ComputeMd5Hash(CScreenXMLProviderStudio* provider, string input) {
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        for (int index = 0; index < hash.Length; index++) {
            result.Append(hash[index].ToString("X2"));
        }
        return result.ToString();
    }

    /// <summary>
    /// Encrypts the UTF-8 bytes of plainText with Rijndael in CBC mode and returns the result as
    /// Base64. The 16-byte key comes from Rfc2898DeriveBytes over passPhrase with the fixed salt
    /// text and one iteration, and the fixed ASCII IV is used. Decryption therefore needs the same
    /// pass phrase, salt, iteration count and IV.
    /// </summary>
    internal static unsafe string EncryptString(CScreenXMLProviderStudio* provider, string plainText, string passPhrase) {
        string saltText = "SALT_PLACEHOLDER_000000000000000";
        string ivText = "IV_PLACEHOLDER16";
        byte[] ivBytes = System.Text.Encoding.ASCII.GetBytes(ivText);
        byte[] saltBytes = System.Text.Encoding.ASCII.GetBytes(saltText);
        byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        byte[] keyBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, saltBytes, 1).GetBytes(16);
        System.Security.Cryptography.RijndaelManaged cipher = new System.Security.Cryptography.RijndaelManaged();
        cipher.Mode = System.Security.Cryptography.CipherMode.CBC;
        System.Security.Cryptography.ICryptoTransform encryptor = cipher.CreateEncryptor(keyBytes, ivBytes);
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
        // FlushFinalBlock pads and writes the last block; without it the final bytes would be
        // missing from memoryStream.
        cryptoStream.FlushFinalBlock();
        // The bytes are taken from the memory stream before both streams are closed.
        byte[] cipherBytes = memoryStream.ToArray();
        memoryStream.Close();
        cryptoStream.Close();
        return System.Convert.ToBase64String(cipherBytes);
    }

    /// <summary>
    /// Writes the id as a 32-bit int at byte offset 56 of the native provider object, so that
    /// offset must match the object's native layout.
    /// </summary>
    internal static unsafe void SetObjectId(CScreenXMLProviderStudio* provider, int objectID) {
        *(int*)((byte*)provider + 56) = objectID;
    }

    /// <summary>
    /// Same as SerializeBool, but a null data pointer leaves both sides unchanged.
    /// </summary>
    internal static unsafe void SerializeOptionalBool(SerializationHelper* helper, ref bool store, int* data) {
        if (data == null) {
            return;
        }
        if (IsStoring(helper)) {
            *data = store ? 1 : 0;
        } else {
            store = *data != 0;
        }
    }

    /// <summary>
    /// Reinterprets the bits, so values above int.MaxValue round-trip: 4294967295 is stored as -1
    /// and loads back as 4294967295.
    /// </summary>
    internal static unsafe void SerializeUIntAsInt(SerializationHelper* helper, ref uint store, int* data) {
        if (IsStoring(helper)) {
            *data = (int)store;
        } else {
            store = (uint)*data;
        }
    }

    /// <summary>
    /// The Ensure methods create an empty object only when loading, so storing never adds objects
    /// that were absent.
    /// </summary>
    internal static unsafe void EnsureScreenAttributes(SerializationHelper* helper, ref ScreenDataContracts.ScreenAttributesType v) {
        if (!IsStoring(helper) && v == null) {
            v = new ScreenDataContracts.ScreenAttributesType();
        }
    }

    /// <summary>
    /// Any nonzero native value loads as true, and storing writes exactly 1 or 0. There is no null
    /// check here, so data must point to valid memory.
    /// </summary>
    internal static unsafe void SerializeBool(SerializationHelper* helper, ref bool store, int* data) {
        if (IsStoring(helper)) {
            *data = store ? 1 : 0;
        } else {
            store = *data != 0;
        }
    }

    internal static unsafe void SerializeInt(SerializationHelper* helper, ref int store, int* data) {
        if (IsStoring(helper)) {
            *data = store;
        } else {
            store = *data;
        }
    }

    /// <summary>
    /// Storing keeps only the low 16 bits, so 70000 is written as 4464. Loading zero-extends the
    /// value.
    /// </summary>
    internal static unsafe void SerializeUIntAsWord(SerializationHelper* helper, ref uint store, ushort* data) {
        if (IsStoring(helper)) {
            *data = (ushort)store;
        } else {
            store = *data;
        }
    }

    /// <summary>
    /// Reinterprets the unsigned native field as signed, so 0xFFFFFFFF loads as -1 and is stored
    /// back unchanged.
    /// </summary>
    internal static unsafe void SerializeIntAsDword(SerializationHelper* helper, ref int store, uint* data) {
        if (IsStoring(helper)) {
            *(int*)data = store;
        } else {
            store = *(int*)data;
        }
    }

    internal static unsafe void EnsureMultiTouchSettings(SerializationHelper* helper, ref ScreenDataContracts.MultiTouchSettingsType v) {
        if (!IsStoring(helper) && v == null) {
            v = new ScreenDataContracts.MultiTouchSettingsType();
        }
    }

    internal static unsafe void EnsureScreenLogic(SerializationHelper* helper, ref ScreenDataContracts.ScreenLogicType v) {
        if (!IsStoring(helper) && v == null) {
            v = new ScreenDataContracts.ScreenLogicType();
        }
    }

    /// <summary>
    /// Optional variant of SerializeIntAsDword: a null pointer leaves both sides unchanged.
    /// </summary>
    internal static unsafe void SerializeOptionalIntAsDword(SerializationHelper* helper, ref int store, uint* data) {
        if (data == null) {
            return;
        }
        if (IsStoring(helper)) {
            *(int*)data = store;
        } else {
            store = *(int*)data;
        }
    }

    /// <summary>
    /// Copies the 32-bit value unchanged and skips a null pointer.
    /// </summary>
    internal static unsafe void SerializeOptionalUInt(SerializationHelper* helper, ref uint store, uint* data) {
        if (data == null) {
            return;
        }
        if (IsStoring(helper)) {
            *data = store;
        } else {
            store = *data;
        }
    }

    internal static unsafe void EnsureCustomExpressions(SerializationHelper* helper, ref System.Collections.Generic.List<ScreenDataContracts.CustomExpressionType> v) {
        if (!IsStoring(helper) && v == null) {
            v = new System.Collections.Generic.List<ScreenDataContracts.CustomExpressionType>();
        }
    }

    internal static unsafe void EnsureCustomCommands(SerializationHelper* helper, ref System.Collections.Generic.List<ScreenDataContracts.CustomCommandType> v) {
        if (!IsStoring(helper) && v == null) {
            v = new System.Collections.Generic.List<ScreenDataContracts.CustomCommandType>();
        }
    }

    /// <summary>
    /// This is a direct cast, so an object of another type throws InvalidCastException rather than
    /// returning null.
    /// </summary>
    internal static ScreenDataContracts.ButtonType AsButton(ScreenDataContracts.ObjectBase obj) {
        return (ScreenDataContracts.ButtonType)obj;
    }

    /// <summary>
    /// Uses the same bit-for-bit conversion as SerializeUIntAsInt.
    /// </summary>
    internal static unsafe void SerializeUnsigned(SerializationHelper* helper, ref uint store, int* data) {
        if (IsStoring(helper)) {
            *data = (int)store;
        } else {
            store = (uint)*data;
        }
    }

    internal static ScreenDataContracts.CheckRadioBase AsCheckRadio(ScreenDataContracts.ObjectBase obj) {
        return (ScreenDataContracts.CheckRadioBase)obj;
    }

    /// <summary>
    /// Handles a native 16-bit flag: any nonzero value loads as true, and storing writes 1 or 0.
    /// </summary>
    internal static unsafe void SerializeBoolAsWord(SerializationHelper* helper, ref bool store, ushort* data) {
        if (IsStoring(helper)) {
            *data = (ushort)(store ? 1 : 0);
        } else {
            store = *data != 0;
        }
    }

    /// <summary>
    /// store is dereferenced directly, so it must be non-null; unlike the GetOrCreate methods, it
    /// is not created here. Each field maps to its own native pointer, so the order of the calls
    /// does not matter.
    /// </summary>
    internal static unsafe void SerializeCheckRadioCommand(SerializationHelper* helper, ref ScreenDataContracts.CheckRadioBase store, ushort* EnableFocus, ushort* Force, ushort* RequireConfirmation, ushort* ESign, ATL.StringHandle* Disable, ushort* Security) {
        SerializeString(helper, ref store.Disable, Disable);
        SerializeBoolAsWord(helper, ref store.EnableFocus, EnableFocus);
        SerializeBoolAsWord(helper, ref store.Force, Force);
        SerializeBoolAsWord(helper, ref store.ESign, ESign);
        SerializeBoolAsWord(helper, ref store.RequireConfirmation, RequireConfirmation);
        SerializeUIntAsWord(helper, ref store.Security, Security);
    }

    /// <summary>
    /// Finds the object's command animation. Storing returns it, or null, without changing the
    /// object. Loading creates AnimationsList if needed and appends a new command if none exists,
    /// so the result is never null on loading.
    /// </summary>
    internal static unsafe ScreenDataContracts.CommandType GetOrCreateCommand(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.CommandType command = FindCommand(obj);
        if (IsStoring(helper)) {
            return command;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (command == null) {
            command = new ScreenDataContracts.CommandType();
            obj.AnimationsList.Add(command);
        }
        return command;
    }

    internal static unsafe void SerializeCommand(SerializationHelper* helper, ref ScreenDataContracts.CommandType store, ushort* EnableFocus, ushort* Force, ushort* RequireConfirmation, ushort* ESign, ATL.StringHandle* Disable, ushort* Security) {
        SerializeString(helper, ref store.Disable, Disable);
        SerializeBoolAsWord(helper, ref store.EnableFocus, EnableFocus);
        SerializeBoolAsWord(helper, ref store.Force, Force);
        SerializeBoolAsWord(helper, ref store.ESign, ESign);
        SerializeBoolAsWord(helper, ref store.RequireConfirmation, RequireConfirmation);
        // Security is passed through the AnimationBase cast, so the field declared on that base is
        // the one exchanged.
        SerializeUIntAsWord(helper, ref ((ScreenDataContracts.AnimationBase)store).Security, Security);
    }

    /// <summary>
    /// Matches only the exact runtime type, so subclasses of CommandType are not found. It returns
    /// the first match in list order, or null when the list is missing.
    /// </summary>
    internal static ScreenDataContracts.CommandType FindCommand(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.CommandType)) {
                return (ScreenDataContracts.CommandType)animation;
            }
        }
        return null;
    }

    internal static unsafe void EnsureCommandEvent(SerializationHelper* helper, ref ScreenDataContracts.CommandEventType v) {
        if (!IsStoring(helper) && v == null) {
            v = new ScreenDataContracts.CommandEventType();
        }
    }

    /// <summary>
    /// Follows the same pattern as GetOrCreateCommand for the bargraph animation. Each GetOrCreate
    /// method pairs with the Find method of its type.
    /// </summary>
    internal static unsafe ScreenDataContracts.BargraphType GetOrCreateBargraph(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.BargraphType bargraph = FindBargraph(obj);
        if (IsStoring(helper)) {
            return bargraph;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (bargraph == null) {
            bargraph = new ScreenDataContracts.BargraphType();
            obj.AnimationsList.Add(bargraph);
        }
        return bargraph;
    }

    internal static unsafe ScreenDataContracts.RotationType GetOrCreateRotation(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.RotationType rotation = FindRotation(obj);
        if (IsStoring(helper)) {
            return rotation;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (rotation == null) {
            rotation = new ScreenDataContracts.RotationType();
            obj.AnimationsList.Add(rotation);
        }
        return rotation;
    }

    /// <summary>
    /// Copies the float unchanged, with no null check.
    /// </summary>
    internal static unsafe void SerializeFloat(SerializationHelper* helper, ref float store, float* data) {
        if (IsStoring(helper)) {
            *data = store;
        } else {
            store = *data;
        }
    }

    internal static unsafe ScreenDataContracts.HyperLinkType GetOrCreateHyperLink(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.HyperLinkType hyperLink = FindHyperLink(obj);
        if (IsStoring(helper)) {
            return hyperLink;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (hyperLink == null) {
            hyperLink = new ScreenDataContracts.HyperLinkType();
            obj.AnimationsList.Add(hyperLink);
        }
        return hyperLink;
    }

    internal static unsafe ScreenDataContracts.AnimationColorType GetOrCreateColorAnimation(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.AnimationColorType colorAnimation = FindColorAnimation(obj);
        if (IsStoring(helper)) {
            return colorAnimation;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (colorAnimation == null) {
            colorAnimation = new ScreenDataContracts.AnimationColorType();
            obj.AnimationsList.Add(colorAnimation);
        }
        return colorAnimation;
    }

    internal static unsafe void EnsureColorLimits(SerializationHelper* helper, ref System.Collections.Generic.List<ScreenDataContracts.ColorLimitType> v) {
        if (!IsStoring(helper) && v == null) {
            v = new System.Collections.Generic.List<ScreenDataContracts.ColorLimitType>();
        }
    }

    internal static unsafe ScreenDataContracts.ResizeType GetOrCreateResize(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.ResizeType resize = FindResize(obj);
        if (IsStoring(helper)) {
            return resize;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (resize == null) {
            resize = new ScreenDataContracts.ResizeType();
            obj.AnimationsList.Add(resize);
        }
        return resize;
    }

    internal static unsafe ScreenDataContracts.AnimationPositionType GetOrCreatePositionAnimation(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.AnimationPositionType positionAnimation = FindPositionAnimation(obj);
        if (IsStoring(helper)) {
            return positionAnimation;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (positionAnimation == null) {
            positionAnimation = new ScreenDataContracts.AnimationPositionType();
            obj.AnimationsList.Add(positionAnimation);
        }
        return positionAnimation;
    }

    internal static ScreenDataContracts.TextBoxType AsTextBox(ScreenDataContracts.ObjectBase obj) {
        return (ScreenDataContracts.TextBoxType)obj;
    }

    /// <summary>
    /// Exchanges the text box settings field by field, so store must be non-null and every pointer
    /// valid.
    /// </summary>
    internal static unsafe void SerializeTextBox(SerializationHelper* helper, ref ScreenDataContracts.TextBoxType store, ushort* Format, int* InputEnabled, ATL.StringHandle* Min, ATL.StringHandle* Max, ATL.StringHandle* Disable, int* Password, ushort* ESign, ushort* RequireConfirmation, int* RTL, ATL.StringHandle* VirtualKeyboard, ushort* Security) {
        SerializeOutputFormat(helper, ref store.Format, Format);
        SerializeBool(helper, ref store.InputEnabled, InputEnabled);
        SerializeString(helper, ref store.Min, Min);
        SerializeString(helper, ref store.Max, Max);
        SerializeString(helper, ref store.Disable, Disable);
        SerializeBool(helper, ref store.Password, Password);
        SerializeBoolAsWord(helper, ref store.ESign, ESign);
        SerializeBoolAsWord(helper, ref store.RequireConfirmation, RequireConfirmation);
        SerializeBool(helper, ref store.RTL, RTL);
        SerializeVirtualKeyboard(helper, ref store.VirtualKeyboard, VirtualKeyboard);
        // Security is handled inline: storing keeps its low 16 bits, so 70000 becomes 4464, the
        // same as SerializeUIntAsWord.
        if (IsStoring(helper)) {
            *Security = (ushort)store.Security;
        } else {
            store.Security = *Security;
        }
    }

    internal static unsafe ScreenDataContracts.TextDataLinkType GetOrCreateTextDataLink(SerializationHelper* helper, ScreenDataContracts.ObjectBase obj) {
        ScreenDataContracts.TextDataLinkType textDataLink = FindTextDataLink(obj);
        if (IsStoring(helper)) {
            return textDataLink;
        }
        if (obj.AnimationsList == null) {
            obj.AnimationsList = new System.Collections.Generic.List<ScreenDataContracts.AnimationBase>();
        }
        if (textDataLink == null) {
            textDataLink = new ScreenDataContracts.TextDataLinkType();
            obj.AnimationsList.Add(textDataLink);
        }
        return textDataLink;
    }

    /// <summary>
    /// Uses the same field list and order as SerializeTextBox, but for the text data link
    /// animation, whose Security is exchanged through the AnimationBase field.
    /// </summary>
    internal static unsafe void SerializeTextDataLink(SerializationHelper* helper, ref ScreenDataContracts.TextDataLinkType store, ushort* Format, int* InputEnabled, ATL.StringHandle* Min, ATL.StringHandle* Max, ATL.StringHandle* Disable, int* Password, ushort* ESign, ushort* RequireConfirmation, int* RTL, ATL.StringHandle* VirtualKeyboard, ushort* Security) {
        SerializeOutputFormat(helper, ref store.Format, Format);
        SerializeBool(helper, ref store.InputEnabled, InputEnabled);
        SerializeString(helper, ref store.Min, Min);
        SerializeString(helper, ref store.Max, Max);
        SerializeString(helper, ref store.Disable, Disable);
        SerializeBool(helper, ref store.Password, Password);
        SerializeBoolAsWord(helper, ref store.ESign, ESign);
        SerializeBoolAsWord(helper, ref store.RequireConfirmation, RequireConfirmation);
        SerializeBool(helper, ref store.RTL, RTL);
        SerializeVirtualKeyboard(helper, ref store.VirtualKeyboard, VirtualKeyboard);
        SerializeUIntAsWord(helper, ref ((ScreenDataContracts.AnimationBase)store).Security, Security);
    }

    internal static ScreenDataContracts.ComboBoxType AsComboBox(ScreenDataContracts.ObjectBase obj) {
        return (ScreenDataContracts.ComboBoxType)obj;
    }

    /// <summary>
    /// Works like FindCommand: exact type match, first match in list order, and null when the list
    /// is missing.
    /// </summary>
    internal static ScreenDataContracts.BargraphType FindBargraph(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.BargraphType)) {
                return (ScreenDataContracts.BargraphType)animation;
            }
        }
        return null;
    }

    internal static ScreenDataContracts.RotationType FindRotation(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.RotationType)) {
                return (ScreenDataContracts.RotationType)animation;
            }
        }
        return null;
    }

    internal static ScreenDataContracts.HyperLinkType FindHyperLink(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.HyperLinkType)) {
                return (ScreenDataContracts.HyperLinkType)animation;
            }
        }
        return null;
    }

    internal static ScreenDataContracts.AnimationColorType FindColorAnimation(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.AnimationColorType)) {
                return (ScreenDataContracts.AnimationColorType)animation;
            }
        }
        return null;
    }

    internal static ScreenDataContracts.ResizeType FindResize(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.ResizeType)) {
                return (ScreenDataContracts.ResizeType)animation;
            }
        }
        return null;
    }

    internal static ScreenDataContracts.AnimationPositionType FindPositionAnimation(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.AnimationPositionType)) {
                return (ScreenDataContracts.AnimationPositionType)animation;
            }
        }
        return null;
    }

    internal static ScreenDataContracts.TextDataLinkType FindTextDataLink(ScreenDataContracts.ObjectBase obj) {
        if (obj.AnimationsList == null) {
            return null;
        }
        foreach (ScreenDataContracts.AnimationBase animation in obj.AnimationsList) {
            if (animation.GetType() == typeof(ScreenDataContracts.TextDataLinkType)) {
                return (ScreenDataContracts.TextDataLinkType)animation;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the base MFC initialization, then always returns 1 whatever the base call returned.
    /// </summary>
    internal static unsafe int InitInstance(CStudioScreenXMLApp* app) {
        WinAppInitInstance((CWinApp*)app);
        return 1;
    }
}
