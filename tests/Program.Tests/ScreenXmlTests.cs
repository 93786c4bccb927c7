/*
 * Drives the screen-XML serializers in both directions over unmanaged memory the test class
 * allocates. A call with the storing helper writes a contract object into Win32-style native
 * values, and the same call with the loading helper builds a contract from those values. Most
 * tests store, check the raw ints against the expected native layout, then load, usually into a
 * null reference, and check the rebuilt object. The helper pointers point at single bytes set in
 * the constructor. The native block is shared by every call in a test, so a later call reads what
 * an earlier one left.
 */
extern alias screenxml;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using screenxml::ScreenDataContracts;
using Xunit;
using Helper = screenxml::SerializationHelper;
using XmlModule = screenxml::Module1;

namespace Program.Tests
{
    /// <summary>
    /// StudioScreenXML: the serializers between the screen contracts and native values, storing (contract to
    /// native) and loading (native to contract), on memory the test owns.
    /// </summary>
    public unsafe class ScreenXmlTests : IDisposable
    {
        /// <summary>
        /// One byte per helper: the constructor sets 1 here and 0 in _loading, and the tests rely
        /// on that byte alone to choose storing or loading when Storing and Loading hand it over as
        /// a Helper pointer.
        /// </summary>
        readonly byte* _storing = (byte*)Marshal.AllocHGlobal(1);
        readonly byte* _loading = (byte*)Marshal.AllocHGlobal(1);
        /// <summary>
        /// 256 bytes seen as 64 ints. Tests lay native structs, flags and words over its first
        /// ints, and xUnit builds a new instance, so new memory, for each test.
        /// </summary>
        readonly int* _native = (int*)Marshal.AllocHGlobal(256);

        public ScreenXmlTests()
        {
            *_storing = 1;
            *_loading = 0;
            // AllocHGlobal does not clear memory, so all 64 ints are zeroed. A field a call leaves
            // unwritten then reads as 0.
            for (int i = 0; i < 64; i++)
                _native[i] = 0;
        }

        /// <summary>
        /// xUnit calls Dispose after each test, returning all three blocks.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeHGlobal((IntPtr)_storing);
            Marshal.FreeHGlobal((IntPtr)_loading);
            Marshal.FreeHGlobal((IntPtr)_native);
        }

        Helper* Storing => (Helper*)_storing;
        Helper* Loading => (Helper*)_loading;

        [Fact]
        public void ColorPointAndPositionRoundTrip()
        {
            // A COLORREF keeps red in the low byte, so red 0x12, green 0x34 and blue 0x56 pack to
            // 0x563412.
            var color = new ColorType { Red = 0x12, Green = 0x34, Blue = 0x56 };
            XmlModule.SerializeColor(Storing, ref color, (uint*)_native);
            Assert.Equal(0x563412u, *(uint*)_native);
            // Loading starts from null; the serializer assigns a new ColorType through the ref.
            ColorType loaded = null;
            XmlModule.SerializeColor(Loading, ref loaded, (uint*)_native);
            Assert.Equal((0x12u, 0x34u, 0x56u), (loaded.Red, loaded.Green, loaded.Blue));

            var point = new PointType { X = -3, Y = 7 };
            XmlModule.SerializePoint(Storing, ref point, (screenxml::CPoint*)_native);
            PointType loadedPoint = null;
            XmlModule.SerializePoint(Loading, ref loadedPoint, (screenxml::CPoint*)_native);
            Assert.Equal((-3, 7), (loadedPoint.X, loadedPoint.Y));

            // The rectangle is stored as four ints in left, top, right, bottom order, which the
            // assert reads back directly.
            var position = new PositionType { left = 1, top = 2, right = 30, bottom = 40 };
            XmlModule.SerializePosition(Storing, ref position, (screenxml::CRect*)_native);
            Assert.Equal(new[] { 1, 2, 30, 40 }, new[] { _native[0], _native[1], _native[2], _native[3] });
            PositionType loadedPosition = null;
            XmlModule.SerializePosition(Loading, ref loadedPosition, (screenxml::CRect*)_native);
            Assert.Equal(40, loadedPosition.bottom);
        }

        [Fact]
        public void ColorExKeepsSolidBrushesAndFillEffects()
        {
            // Outputs laid over the shared block: brush flag at int 0, then the brush from int 1.
            // Its last field is pointer-sized, so ints 1 to 4 are left for it. After it come the
            // gradient start and end colors, the fill flag and the fill style.
            int* bBrush = _native, brush = _native + 1, start = _native + 5, end = _native + 6, isFill = _native + 7, fillStyle = _native + 8;
            var solid = new ColorExType { Style = ColorGradientStyle.Solid, Color = new ColorType { Red = 255 } };
            XmlModule.SerializeColorEx(Storing, ref solid, bBrush, (screenxml::tagLOGBRUSH*)brush, (uint*)start, (uint*)end, isFill, (uint*)fillStyle);
            // A solid color sets the brush flag and leaves the fill flag 0. It puts the color into
            // the brush's second field, its color, so red 255 gives 255.
            Assert.Equal((1, 0, 255), (*bBrush, *isFill, brush[1]));

            // With style 3 a fill effect is expected: fill flag 1, fill style 3, green 1 as start
            // color 0x100 and blue 2 as end color 0x20000.
            var effect = new ColorExType { Style = (ColorGradientStyle)3, Color = new ColorType { Green = 1 }, End = new ColorType { Blue = 2 } };
            XmlModule.SerializeColorEx(Storing, ref effect, bBrush, (screenxml::tagLOGBRUSH*)brush, (uint*)start, (uint*)end, isFill, (uint*)fillStyle);
            Assert.Equal((1, 3, 0x100, 0x20000), (*isFill, *fillStyle, *start, *end));
            ColorExType loaded = null;
            XmlModule.SerializeColorEx(Loading, ref loaded, bBrush, (screenxml::tagLOGBRUSH*)brush, (uint*)start, (uint*)end, isFill, (uint*)fillStyle);
            Assert.Equal((ColorGradientStyle)3, loaded.Style);
            Assert.Equal(2u, loaded.End.Blue);

            var none = new ColorExType { Style = ColorGradientStyle.None };
            // The None case passes null for all four fill outputs. It expects the brush flag
            // cleared to 0, which loading turns back into None.
            XmlModule.SerializeColorEx(Storing, ref none, bBrush, (screenxml::tagLOGBRUSH*)brush, null, null, null, null);
            Assert.Equal(0, *bBrush);
            XmlModule.SerializeColorEx(Loading, ref loaded, bBrush, (screenxml::tagLOGBRUSH*)brush, null, null, null, null);
            Assert.Equal(ColorGradientStyle.None, loaded.Style);
        }

        [Fact]
        public void BorderStylesMapToPensAndBorderKinds()
        {
            // The pen follows LOGPEN: style at pen[0], width's x at pen[1], its y at pen[2], color
            // at pen[3]. nBorder sits past them at int 8.
            int* bPen = _native, pen = _native + 1, nBorder = _native + 8;
            var border = new BorderType { Style = (BorderTypeStyle)3, Width = 4 };
            XmlModule.SerializeBorder(Storing, ref border, bPen, (screenxml::tagLOGPEN*)pen, nBorder);
            // Border style 3 with width 4 gives no pen (flag 0) but border kind 2, while the width
            // still lands in pen[1].
            Assert.Equal((0, 2, 4), (*bPen, *nBorder, pen[1]));
            BorderType loaded = null;
            XmlModule.SerializeBorder(Loading, ref loaded, bPen, (screenxml::tagLOGPEN*)pen, nBorder);
            Assert.Equal((BorderTypeStyle)3, loaded.Style);

            // Style 1 instead gives a pen with native style 1, width 1 and color 9 (red in the low
            // byte), and border kind 0.
            border = new BorderType { Style = (BorderTypeStyle)1, Width = 1, Color = new ColorType { Red = 9 } };
            XmlModule.SerializeBorder(Storing, ref border, bPen, (screenxml::tagLOGPEN*)pen, nBorder);
            Assert.Equal((1, 0, 1, 9), (*bPen, *nBorder, pen[0], pen[3]));
            XmlModule.SerializeBorder(Loading, ref loaded, bPen, (screenxml::tagLOGPEN*)pen, nBorder);
            Assert.Equal((BorderTypeStyle)1, loaded.Style);

            border = new BorderType { Style = BorderTypeStyle.None };
            XmlModule.SerializeBorder(Storing, ref border, bPen, (screenxml::tagLOGPEN*)pen, nBorder);
            XmlModule.SerializeBorder(Loading, ref loaded, bPen, (screenxml::tagLOGPEN*)pen, nBorder);
            Assert.Equal(BorderTypeStyle.None, loaded.Style);
        }

        [Fact]
        public void PenStyleIsTheNativePenStylePlusOne()
        {
            int* bPen = _native, pen = _native + 1;
            var dashed = new PenType { Style = (PenTypeStyle)2, Width = 3, Color = new ColorType { Blue = 1 } };
            XmlModule.SerializePen(Storing, ref dashed, bPen, (screenxml::tagLOGPEN*)pen);
            // Contract style 2 stores as native style 1, and blue 1 becomes 0x10000 because blue
            // is the third byte of a COLORREF.
            Assert.Equal((1, 1, 3, 0x10000), (*bPen, pen[0], pen[1], pen[3]));
            PenType loaded = null;
            XmlModule.SerializePen(Loading, ref loaded, bPen, (screenxml::tagLOGPEN*)pen);
            Assert.Equal((PenTypeStyle)2, loaded.Style);

            var none = new PenType { Style = PenTypeStyle.None };
            XmlModule.SerializePen(Storing, ref none, bPen, (screenxml::tagLOGPEN*)pen);
            XmlModule.SerializePen(Loading, ref loaded, bPen, (screenxml::tagLOGPEN*)pen);
            Assert.Equal(PenTypeStyle.None, loaded.Style);
        }

        [Fact]
        public void PlainValuesInTheirNativeForms()
        {
            bool flag = true;
            XmlModule.SerializeBool(Storing, ref flag, _native);
            // Word outputs write two bytes into an int slot, so the asserts mask with 0xFFFF to
            // read only those.
            XmlModule.SerializeBoolAsWord(Storing, ref flag, (ushort*)(_native + 1));
            // Storing is given null as the target here and is expected to return normally.
            XmlModule.SerializeOptionalBool(Storing, ref flag, null);
            // 70000 does not fit a word: 70000 & 0xFFFF is 4464, and loading gives back 4464, not
            // 70000.
            uint security = 70000;
            XmlModule.SerializeUIntAsWord(Storing, ref security, (ushort*)(_native + 2));
            int negative = -5;
            // -5 is stored as its two's-complement bits 0xFFFFFFFB. SerializeUnsigned reads the
            // same int back as 4294967291.
            XmlModule.SerializeIntAsDword(Storing, ref negative, (uint*)(_native + 3));
            Assert.Equal((1, 1, 70000 & 0xFFFF, -5), (_native[0], _native[1] & 0xFFFF, _native[2] & 0xFFFF, _native[3]));

            bool loadedFlag = false;
            XmlModule.SerializeBoolAsWord(Loading, ref loadedFlag, (ushort*)(_native + 1));
            uint loadedSecurity = 0;
            XmlModule.SerializeUIntAsWord(Loading, ref loadedSecurity, (ushort*)(_native + 2));
            uint unsigned = 0;
            XmlModule.SerializeUnsigned(Loading, ref unsigned, _native + 3);
            Assert.Equal((true, 70000u & 0xFFFF, unchecked((uint)-5)), (loadedFlag, loadedSecurity, unsigned));
        }

        [Fact]
        public void FontRoundTripsThroughItsLogFont()
        {
            // The LOGFONTW is laid over the shared block, and the serializer receives the address
            // of this pointer, a pointer to a pointer.
            var logFont = (screenxml::tagLOGFONTW*)_native;
            Font font = new Font("Arial", 12f, FontStyle.Bold | FontStyle.Italic);
            XmlModule.SerializeFont(Storing, ref font, &logFont);
            // lfHeight -16 equals 12 points × 96 / 72, negative as LOGFONT uses for a character
            // height. lfWeight, the fifth int, is 700 for bold.
            Assert.Equal(-16, _native[0]);
            Assert.Equal(700, _native[4]);
            Font loaded = null;
            XmlModule.SerializeFont(Loading, ref loaded, &logFont);
            Assert.Equal(12f, loaded.SizeInPoints);
            Assert.True(loaded.Bold && loaded.Italic && !loaded.Underline);
        }

        [Fact]
        public void AnimationsAreFoundOrCreatedWhenLoading()
        {
            // Storing never creates: on an object without a command it returns null. Loading
            // creates the command once and returns that same instance afterwards.
            var obj = new ObjectBase();
            Assert.Null(XmlModule.GetOrCreateCommand(Storing, obj));
            CommandType command = XmlModule.GetOrCreateCommand(Loading, obj);
            Assert.Same(command, XmlModule.GetOrCreateCommand(Loading, obj));
            AnimationBase[] created =
            {
                XmlModule.GetOrCreateBargraph(Loading, obj), XmlModule.GetOrCreateRotation(Loading, obj),
                XmlModule.GetOrCreateHyperLink(Loading, obj), XmlModule.GetOrCreateColorAnimation(Loading, obj),
                XmlModule.GetOrCreateResize(Loading, obj), XmlModule.GetOrCreatePositionAnimation(Loading, obj),
                XmlModule.GetOrCreateTextDataLink(Loading, obj),
            };
            // Eight entries: the command plus the seven animations just created, so the command
            // lives in the same list.
            Assert.Equal(8, obj.AnimationsList.Count);
            Assert.Same(created[6], XmlModule.FindTextDataLink(obj));
            // With the storing helper an existing bargraph is found and returned rather than null.
            Assert.Same(created[0], XmlModule.GetOrCreateBargraph(Storing, obj));
        }
    }
}
