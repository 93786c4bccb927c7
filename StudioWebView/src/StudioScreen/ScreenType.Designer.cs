namespace StudioScreen
{
    #region Screen

    #region -Enum SpecialKeyType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum SpecialKeyType
    {
        No,
        LeftOrRight,
        Left,
        Right,
    }
    #endregion

    #region -Enum AnimationColorTypeType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum AnimationColorTypeType
    {
        ByLimit,
        ByColor,
    }
    #endregion

    #region BargraphType
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum BargraphTypeDirection
    {
        Vertical,
        Horizontal,
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum BargraphTypeOrientation
    {
        Up,
        Center,
        Down,
    }

    #endregion

    #region BorderType
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum BorderTypeStyle
    {
        NoLine,
        SolidLine,
        DashedLine,
        Etched,
        Raised,
        Sunken,
    }
    #endregion

    #region -Enum ButtonTypeButtonStyle-

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ButtonTypeButtonStyle
    {
        Sharp3D,
        Soft3D,
        OSLike,
        Standard,
    }
    #endregion

    #region -Enum ButtonTypeImageAlignment-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ButtonTypeImageAlignment
    {
        Top,

        Bottom,

        Left,

        Right,
    }
    #endregion

    #region -Enum ButtonTypeImgSizeType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ButtonTypeImgSizeType
    {
        Auto,
        Custom,
    }
    #endregion

    #region -Enum ColorExTypeStyle-

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ColorExTypeStyle
    {
        None,

        Solid,

        HorizontalTopToBottom,

        HorizontalBottomToTop,

        HorizontalTopBottomToCenter,

        HorizontalCenterToTopBottom,

        VerticalLeftToRight,

        VerticalRightToLeft,

        VerticalLeftRightToCenter,

        VerticalCenterToLeftRight,

        DiagonalUpLeftTopToRightBottom,

        DiagonalUpRightBottomToLeftTop,

        DiagonalUpCornersToCenter,

        DiagonalUpCenterToCorners,

        DiagonalDownRightTopToLeftBottom,

        DiagonalDownLeftBottomToRightTop,

        DiagonalDownCornersToCenter,

        DiagonalDownCenterToCorners,

        FromCornerLeftTop,

        FromCornerRightTop,

        FromCornerLeftBottom,

        FromCornerRightBottom,

        FromCenterRectangle,

        FromCenterToRectangle,

        FromCenterEllipse,

        FromCenterToEllipse,

        ConicalLeft,

        ConicalTop,

        ConicalRight,

        ConicalBottom,

        ConicalCornerLeftTop,

        ConicalCornerRightTop,

        ConicalCornerLeftBottom,

        ConicalCornerRightBottom,
    }
    #endregion

    #region -Enum ComboBoxTypeDataSourceType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ComboBoxTypeDataSourceType
    {
        ArrayTag,
        StaticLabels,
        TextFile,
        Database,
    }
    #endregion

    #region -Enum EllipseTypeStylePosition-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum EllipseTypeStylePosition
    {
        LeftBottom,
        LeftTop,
        RightBottom,
        RightTop,
    }
    #endregion

    #region -Enum EllipseTypeType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum EllipseTypeType
    {
        Ellipse,
        Chord,
        Arc,
        Ring,
    }
    #endregion

    #region - Enum ItemChoiceType -
    [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema = false)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum ItemChoiceType
    {
        BuiltInScript,
        CloseScreen,
        OpenScreen,
        ResetTag,
        SetTag,
        ToggleTag,
        VBScript,
    }
    #endregion

    #region -Enum LinkedPictureTypeTransparentColor-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum LinkedPictureTypeTransparentColor
    {
        None,
        ColorCode,
        Tracker,
    }
    #endregion

    #region -Enum ScreenAttributesTypeBackGround-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ScreenAttributesTypeBackGround
    {
        BMP,
        PCX,
        TIF,
        DXF,
        EPS,
        WMF,
        IMG,
        JPG,
        WPG,
        PCD,
        PNG,
        FMF,
        FPX,
        FAX,
        PGA,
    }
    #endregion

    #region -Enum ScreenAttributesTypeBorderScreen-

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ScreenAttributesTypeBorderScreen
    {
        None,
        Thin,
        Resizing,
    }
    #endregion

    #region -Enum ScreenAttributesTypeStyle-

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum ScreenAttributesTypeStyle
    {
        Overlapped,
        Popup,
        ReplacePartial,
        Dialog,
        ReplaceComplete,
    }
    #endregion

    #region -Enum OutputFormatType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum OutputFormatType
    {

        Decimal,

        Hexadecimal,

        Binary,

        Auto,
    }
    #endregion

    #region -Enum VirtualKeyboardType-
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum VirtualKeyboardType
    {
        UseDefault,
        AlphaNumeric,
        EnhKeypad,
        Keypad,
    }
    #endregion

    #region - Alignment Vertical Type -

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum AlignVerticalType
    {
        Top,
        Center,
        Bottom,
    }
    #endregion

    #region - Rotation Type -
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum RotationTypeReference
    {
        LeftTop,
        LeftBottom,
        Center,
        RightTop,
        RightBottom,
    }
    #endregion

    #region - Pen Type -
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public enum PenTypeStyle
    {
        NoLine,

        SolidLine,

        DashedLine,
    }
    #endregion

    #region - Blink Type -
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum BlinkType
    {

        None,

        Slow,

        Fast,
    }
    #endregion

    #endregion
}
