/*
 * The managed screen contracts that the screen-XML serializers read and write, holding only the
 * fields those serializers touch. Small value types such as colors, points, pens and keys hold the
 * data of one property. Object classes derive from ObjectBase and animation classes from
 * AnimationBase, and the enums give the numeric or named values that are exchanged with the native
 * structures.
 */
using System.Collections.Generic;

// The screen contracts the provider serializes: only the members the serializers use.
namespace ScreenDataContracts
{
    /// <summary>
    /// Each component is held as a uint, with no range check in these contracts.
    /// </summary>
    public class ColorType { public uint Red, Green, Blue; }
    public class PointType { public int X, Y; }
    /// <summary>
    /// Keeps the rectangle's edges as four separate coordinates rather than a size.
    /// </summary>
    public class PositionType { public int left, top, right, bottom; }
    public class ColorExType { public ColorGradientStyle Style; public ColorType Color; public ColorType End; }
    public class BorderType { public BorderTypeStyle Style; public int Width; public ColorType Color; }
    public class PenType { public PenTypeStyle Style; public uint Width; public ColorType Color; }
    public class BuiltInCommandLineType { public string Tag, Expression; }
    public class KeyType { public string Key; public SpecialKeyType Shift, Alt, Ctrl; }

    /// <summary>
    /// The list is not created by the type here, so until it is assigned it is null.
    /// </summary>
    public class ObjectBase { public List<AnimationBase> AnimationsList; }
    public class AnimationBase { public uint Security; }
    /// <summary>
    /// Has the same confirmation fields as CommandType. It carries its own Security because it
    /// derives from ObjectBase, which has none.
    /// </summary>
    public class CheckRadioBase : ObjectBase { public string Disable; public bool EnableFocus, Force, ESign, RequireConfirmation; public uint Security; }
    public class CommandType : AnimationBase { public string Disable; public bool EnableFocus, Force, ESign, RequireConfirmation; }
    public class TextBoxType : ObjectBase
    {
        public OutputFormatType Format;
        public bool InputEnabled, Password, ESign, RequireConfirmation, RTL;
        public string Min, Max, Disable;
        public VirtualKeyboardType VirtualKeyboard;
        public uint Security;
    }
    /// <summary>
    /// Mirrors TextBoxType apart from Security, which it inherits from AnimationBase.
    /// </summary>
    public class TextDataLinkType : AnimationBase
    {
        public OutputFormatType Format;
        public bool InputEnabled, Password, ESign, RequireConfirmation, RTL;
        public string Min, Max, Disable;
        public VirtualKeyboardType VirtualKeyboard;
    }

    /// <summary>
    /// These types carry no members in these contracts.
    /// </summary>
    public class ScreenAttributesType { }
    public class MultiTouchSettingsType { }
    public class ScreenLogicType { }
    public class CommandEventType { }
    public class CustomExpressionType { }
    public class CustomCommandType { }
    public class ColorLimitType { }
    public class ButtonType : ObjectBase { }
    public class ComboBoxType : ObjectBase { }
    public class BargraphType : AnimationBase { }
    public class RotationType : AnimationBase { }
    public class HyperLinkType : AnimationBase { }
    public class AnimationColorType : AnimationBase { }
    public class ResizeType : AnimationBase { }
    public class AnimationPositionType : AnimationBase { }

    /// <summary>
    /// None and Solid; the other values are fill effects, stored as the native fill-effects style.
    /// </summary>
    public enum ColorGradientStyle { None, Solid }

    /// <summary>
    /// Solid (0) and dashed (1) are pens; from 2 on, value − 1 is the native border kind.
    /// </summary>
    public enum BorderTypeStyle { None = -1, Solid = 0 }

    /// <summary>
    /// None, or the native pen style (lopnStyle) plus one.
    /// </summary>
    public enum PenTypeStyle { None }

    /// <summary>
    /// Declared with the default numbering from 0, so the numeric serializers store SpecialKeyType
    /// and OutputFormatType as 0 to 3, while VirtualKeyboardType is stored by name.
    /// </summary>
    public enum SpecialKeyType { No, LeftOrRight, Left, Right }
    public enum OutputFormatType { Decimal, Hexadecimal, Binary, Auto }
    public enum VirtualKeyboardType { UseDefault, AlphaNumeric, EnhKeypad, Keypad }
}
