namespace StudioScreen
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ComboBoxType : ObjectBase
    {
        
        private string labelField;
        
        private string comboPositionField;
        
        private string disableField;
        
        private string securityField;
        
        private bool requireConfirmationField;

        private bool requireConfirmationFieldSpecified;

        private bool eSignField;

        private bool eSignFieldSpecified;

        private bool enableTranslationField;

        private bool enableTranslationFieldSpecified;

        private bool inputEnabledField;

        private bool inputEnabledFieldSpecified;

        private bool sortField;

        private bool sortFieldSpecified;

        private VirtualKeyboardType virtualKeyboardField;
        
        private ComboBoxTypeDataSourceType dataSourceTypeField;

        private bool dataSourceTypeFieldSpecified;

        private string[] itemListField;
        
        private string arrayTagField;
        
        private string arrayTagNumberOfItemsField;
        
        private string fieldField;
        
        private string reloadField;
        
        private AlignHorizontalType alignAdvancedField;

        private bool alignAdvancedFieldSpecified;

        private ColorType colorAdvancedField;
        
        private string dropListsizeField;

        private bool decimalPointsAutoFormatField;

        private bool decimalPointsAutoFormatFieldSpecified;

        private string decimalPointsCustomField;
        
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        public string ComboPosition {
            get {
                return this.comboPositionField;
            }
            set {
                this.comboPositionField = value;
            }
        }
        
        public string Disable {
            get {
                return this.disableField;
            }
            set {
                this.disableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Security {
            get {
                return this.securityField;
            }
            set {
                this.securityField = value;
            }
        }
        
        public bool RequireConfirmation {
            get {
                return this.requireConfirmationField;
            }
            set {
                this.requireConfirmationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequireConfirmationSpecified {
            get {
                return this.requireConfirmationFieldSpecified;
            }
            set {
                this.requireConfirmationFieldSpecified = value;
            }
        }
        
        public bool ESign {
            get {
                return this.eSignField;
            }
            set {
                this.eSignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ESignSpecified {
            get {
                return this.eSignFieldSpecified;
            }
            set {
                this.eSignFieldSpecified = value;
            }
        }
        
        public bool EnableTranslation {
            get {
                return this.enableTranslationField;
            }
            set {
                this.enableTranslationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableTranslationSpecified {
            get {
                return this.enableTranslationFieldSpecified;
            }
            set {
                this.enableTranslationFieldSpecified = value;
            }
        }
        
        public bool InputEnabled {
            get {
                return this.inputEnabledField;
            }
            set {
                this.inputEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputEnabledSpecified {
            get {
                return this.inputEnabledFieldSpecified;
            }
            set {
                this.inputEnabledFieldSpecified = value;
            }
        }
        
        public bool Sort {
            get {
                return this.sortField;
            }
            set {
                this.sortField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SortSpecified {
            get {
                return this.sortFieldSpecified;
            }
            set {
                this.sortFieldSpecified = value;
            }
        }

        public VirtualKeyboardType VirtualKeyboard {
            get {
                return this.virtualKeyboardField;
            }
            set {
                this.virtualKeyboardField = value;
            }
        }

        public ComboBoxTypeDataSourceType DataSourceType {
            get {
                return this.dataSourceTypeField;
            }
            set {
                this.dataSourceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DataSourceTypeSpecified {
            get {
                return this.dataSourceTypeFieldSpecified;
            }
            set {
                this.dataSourceTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable=false)]
        public string[] ItemList {
            get {
                return this.itemListField;
            }
            set {
                this.itemListField = value;
            }
        }
        
        public string ArrayTag {
            get {
                return this.arrayTagField;
            }
            set {
                this.arrayTagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ArrayTagNumberOfItems {
            get {
                return this.arrayTagNumberOfItemsField;
            }
            set {
                this.arrayTagNumberOfItemsField = value;
            }
        }
        
        public string Field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }
        
        public string Reload {
            get {
                return this.reloadField;
            }
            set {
                this.reloadField = value;
            }
        }
        
        public AlignHorizontalType AlignAdvanced {
            get {
                return this.alignAdvancedField;
            }
            set {
                this.alignAdvancedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignAdvancedSpecified {
            get {
                return this.alignAdvancedFieldSpecified;
            }
            set {
                this.alignAdvancedFieldSpecified = value;
            }
        }
        
        public ColorType ColorAdvanced {
            get {
                return this.colorAdvancedField;
            }
            set {
                this.colorAdvancedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string DropListsize {
            get {
                return this.dropListsizeField;
            }
            set {
                this.dropListsizeField = value;
            }
        }
        
        public bool DecimalPointsAutoFormat {
            get {
                return this.decimalPointsAutoFormatField;
            }
            set {
                this.decimalPointsAutoFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DecimalPointsAutoFormatSpecified {
            get {
                return this.decimalPointsAutoFormatFieldSpecified;
            }
            set {
                this.decimalPointsAutoFormatFieldSpecified = value;
            }
        }
        
        public string DecimalPointsCustom {
            get {
                return this.decimalPointsCustomField;
            }
            set {
                this.decimalPointsCustomField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RadioButtonType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckBoxType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CheckRadioBase : ObjectBase {
        
        private string captionField;
        
        private string tagField;
        
        private string trueValueField;
        
        private string disableField;
        
        private bool triStateField;

        private bool triStateFieldSpecified;

        private string triStateValueField;
        
        private string feedbackField;
        
        private bool enableTranslationField;

        private bool enableTranslationFieldSpecified;

        private bool enableFocusField;

        private bool enableFocusFieldSpecified;

        private bool autoFormatField;

        private bool autoFormatFieldSpecified;

        private bool autoGrayoutField;

        private bool autoGrayoutFieldSpecified;

        private bool pushLikeField;

        private bool pushLikeFieldSpecified;

        private bool forceField;

        private bool forceFieldSpecified;

        private string securityField;

        private bool eSignField;

        private bool eSignFieldSpecified;

        private bool requireConfirmationField;

        private bool requireConfirmationFieldSpecified;

        private KeyType keyField;
        
        public string Caption {
            get {
                return this.captionField;
            }
            set {
                this.captionField = value;
            }
        }
        
        public string Tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }
        
        public string TrueValue {
            get {
                return this.trueValueField;
            }
            set {
                this.trueValueField = value;
            }
        }
        
        public string Disable {
            get {
                return this.disableField;
            }
            set {
                this.disableField = value;
            }
        }
        
        public bool TriState {
            get {
                return this.triStateField;
            }
            set {
                this.triStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TriStateSpecified {
            get {
                return this.triStateFieldSpecified;
            }
            set {
                this.triStateFieldSpecified = value;
            }
        }
        
        public string TriStateValue {
            get {
                return this.triStateValueField;
            }
            set {
                this.triStateValueField = value;
            }
        }
        
        public string Feedback {
            get {
                return this.feedbackField;
            }
            set {
                this.feedbackField = value;
            }
        }
        
        public bool EnableTranslation {
            get {
                return this.enableTranslationField;
            }
            set {
                this.enableTranslationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableTranslationSpecified {
            get {
                return this.enableTranslationFieldSpecified;
            }
            set {
                this.enableTranslationFieldSpecified = value;
            }
        }
        
        public bool EnableFocus {
            get {
                return this.enableFocusField;
            }
            set {
                this.enableFocusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableFocusSpecified {
            get {
                return this.enableFocusFieldSpecified;
            }
            set {
                this.enableFocusFieldSpecified = value;
            }
        }
        
        public bool AutoFormat {
            get {
                return this.autoFormatField;
            }
            set {
                this.autoFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFormatSpecified {
            get {
                return this.autoFormatFieldSpecified;
            }
            set {
                this.autoFormatFieldSpecified = value;
            }
        }
        
        public bool AutoGrayout {
            get {
                return this.autoGrayoutField;
            }
            set {
                this.autoGrayoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoGrayoutSpecified {
            get {
                return this.autoGrayoutFieldSpecified;
            }
            set {
                this.autoGrayoutFieldSpecified = value;
            }
        }
        
        public bool PushLike {
            get {
                return this.pushLikeField;
            }
            set {
                this.pushLikeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PushLikeSpecified {
            get {
                return this.pushLikeFieldSpecified;
            }
            set {
                this.pushLikeFieldSpecified = value;
            }
        }
        
        public bool Force {
            get {
                return this.forceField;
            }
            set {
                this.forceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ForceSpecified {
            get {
                return this.forceFieldSpecified;
            }
            set {
                this.forceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Security {
            get {
                return this.securityField;
            }
            set {
                this.securityField = value;
            }
        }
        
        public bool ESign {
            get {
                return this.eSignField;
            }
            set {
                this.eSignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ESignSpecified {
            get {
                return this.eSignFieldSpecified;
            }
            set {
                this.eSignFieldSpecified = value;
            }
        }
        
        public bool RequireConfirmation {
            get {
                return this.requireConfirmationField;
            }
            set {
                this.requireConfirmationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequireConfirmationSpecified {
            get {
                return this.requireConfirmationFieldSpecified;
            }
            set {
                this.requireConfirmationFieldSpecified = value;
            }
        }
        
        public KeyType Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RadioButtonType : CheckRadioBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CheckBoxType : CheckRadioBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ButtonType : ObjectBase {
        private string captionField;

        private ColorExType colorField;

        private AlignType alignField;

        private bool alignFieldSpecified;

        private bool multilineField;

        private bool multilineFieldSpecified;

        private bool autoGrayOutField;

        private bool autoGrayOutFieldSpecified;

        private bool wrapTextField;

        private bool wrapTextFieldSpecified;

        private bool autoFormatField;

        private bool autoFormatFieldSpecified;

        private ButtonTypeButtonStyle buttonStyleField;

        private bool buttonStyleFieldSpecified;

        private string imageFilePathField;

        private ButtonTypeImageAlignment imageAlignmentField;

        private bool imageAlignmentFieldSpecified;

        private string imageGapField;

        private ColorType imageTransparentColorField;

        private ButtonTypeImgSizeType imgSizeTypeField;

        private bool imgSizeTypeFieldSpecified;

        private string imageCustomHeightField;

        private string imageCustomWidthField;

        private string marginField;

        public string Caption {
            get {
                return this.captionField;
            }
            set {
                this.captionField = value;
            }
        }

        public ColorExType Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }

        public AlignType Align {
            get {
                return this.alignField;
            }
            set {
                this.alignField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignSpecified {
            get {
                return this.alignFieldSpecified;
            }
            set {
                this.alignFieldSpecified = value;
            }
        }

        public bool Multiline {
            get {
                return this.multilineField;
            }
            set {
                this.multilineField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultilineSpecified {
            get {
                return this.multilineFieldSpecified;
            }
            set {
                this.multilineFieldSpecified = value;
            }
        }

        public bool AutoGrayOut {
            get {
                return this.autoGrayOutField;
            }
            set {
                this.autoGrayOutField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoGrayOutSpecified {
            get {
                return this.autoGrayOutFieldSpecified;
            }
            set {
                this.autoGrayOutFieldSpecified = value;
            }
        }

        public bool WrapText {
            get {
                return this.wrapTextField;
            }
            set {
                this.wrapTextField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WrapTextSpecified {
            get {
                return this.wrapTextFieldSpecified;
            }
            set {
                this.wrapTextFieldSpecified = value;
            }
        }

        public bool AutoFormat {
            get {
                return this.autoFormatField;
            }
            set {
                this.autoFormatField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFormatSpecified {
            get {
                return this.autoFormatFieldSpecified;
            }
            set {
                this.autoFormatFieldSpecified = value;
            }
        }
        
        public ButtonTypeButtonStyle ButtonStyle {
            get {
                return this.buttonStyleField;
            }
            set {
                this.buttonStyleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ButtonStyleSpecified {
            get {
                return this.buttonStyleFieldSpecified;
            }
            set {
                this.buttonStyleFieldSpecified = value;
            }
        }
        
        public string ImageFilePath {
            get {
                return this.imageFilePathField;
            }
            set {
                this.imageFilePathField = value;
            }
        }
        
        public ButtonTypeImageAlignment ImageAlignment {
            get {
                return this.imageAlignmentField;
            }
            set {
                this.imageAlignmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImageAlignmentSpecified {
            get {
                return this.imageAlignmentFieldSpecified;
            }
            set {
                this.imageAlignmentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ImageGap {
            get {
                return this.imageGapField;
            }
            set {
                this.imageGapField = value;
            }
        }
        
        public ColorType ImageTransparentColor {
            get {
                return this.imageTransparentColorField;
            }
            set {
                this.imageTransparentColorField = value;
            }
        }
        
        public ButtonTypeImgSizeType ImgSizeType {
            get {
                return this.imgSizeTypeField;
            }
            set {
                this.imgSizeTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImgSizeTypeSpecified {
            get {
                return this.imgSizeTypeFieldSpecified;
            }
            set {
                this.imgSizeTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ImageCustomHeight {
            get {
                return this.imageCustomHeightField;
            }
            set {
                this.imageCustomHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ImageCustomWidth {
            get {
                return this.imageCustomWidthField;
            }
            set {
                this.imageCustomWidthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Margin {
            get {
                return this.marginField;
            }
            set {
                this.marginField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TextBoxType : ObjectBase {
        
        private bool inputEnabledField;

        private bool inputEnabledFieldSpecified;

        private bool requireConfirmationField;

        private bool requireConfirmationFieldSpecified;

        private OutputFormatType formatField;

        private bool formatFieldSpecified;

        private bool eSignField;

        private bool eSignFieldSpecified;

        private string disableField;
        
        private string securityField;
        
        private bool enableTranslationField;

        private bool enableTranslationFieldSpecified;

        private string tagField;
        
        private string maskCountField;
        
        private string minField;
        
        private string maxField;

        private bool multiLineField;

        private bool multiLineFieldSpecified;

        private bool passwordField;

        private bool passwordFieldSpecified;

        private bool scroolBarField;

        private bool scroolBarFieldSpecified;

        private bool wordWrapField;

        private bool wordWrapFieldSpecified;

        private bool rTLField;

        private bool rTLFieldSpecified;

        private VirtualKeyboardType virtualKeyboardField;

        private bool virtualKeyboardFieldSpecified;
        
        public bool InputEnabled {
            get {
                return this.inputEnabledField;
            }
            set {
                this.inputEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputEnabledSpecified {
            get {
                return this.inputEnabledFieldSpecified;
            }
            set {
                this.inputEnabledFieldSpecified = value;
            }
        }
        
        public bool RequireConfirmation {
            get {
                return this.requireConfirmationField;
            }
            set {
                this.requireConfirmationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequireConfirmationSpecified {
            get {
                return this.requireConfirmationFieldSpecified;
            }
            set {
                this.requireConfirmationFieldSpecified = value;
            }
        }
        
        public OutputFormatType Format {
            get {
                return this.formatField;
            }
            set {
                this.formatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormatSpecified {
            get {
                return this.formatFieldSpecified;
            }
            set {
                this.formatFieldSpecified = value;
            }
        }
        
        public bool ESign {
            get {
                return this.eSignField;
            }
            set {
                this.eSignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ESignSpecified {
            get {
                return this.eSignFieldSpecified;
            }
            set {
                this.eSignFieldSpecified = value;
            }
        }
        
        public string Disable {
            get {
                return this.disableField;
            }
            set {
                this.disableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Security {
            get {
                return this.securityField;
            }
            set {
                this.securityField = value;
            }
        }
        
        public bool EnableTranslation {
            get {
                return this.enableTranslationField;
            }
            set {
                this.enableTranslationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableTranslationSpecified {
            get {
                return this.enableTranslationFieldSpecified;
            }
            set {
                this.enableTranslationFieldSpecified = value;
            }
        }
        
        public string Tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }
        
        public string MaskCount {
            get {
                return this.maskCountField;
            }
            set {
                this.maskCountField = value;
            }
        }
        
        public string Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }
        
        public string Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
        
        public bool MultiLine {
            get {
                return this.multiLineField;
            }
            set {
                this.multiLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultiLineSpecified {
            get {
                return this.multiLineFieldSpecified;
            }
            set {
                this.multiLineFieldSpecified = value;
            }
        }
        
        public bool Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PasswordSpecified {
            get {
                return this.passwordFieldSpecified;
            }
            set {
                this.passwordFieldSpecified = value;
            }
        }
        
        public bool ScroolBar {
            get {
                return this.scroolBarField;
            }
            set {
                this.scroolBarField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScroolBarSpecified {
            get {
                return this.scroolBarFieldSpecified;
            }
            set {
                this.scroolBarFieldSpecified = value;
            }
        }
        
        public bool WordWrap {
            get {
                return this.wordWrapField;
            }
            set {
                this.wordWrapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WordWrapSpecified {
            get {
                return this.wordWrapFieldSpecified;
            }
            set {
                this.wordWrapFieldSpecified = value;
            }
        }
        
        public bool RTL {
            get {
                return this.rTLField;
            }
            set {
                this.rTLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTLSpecified {
            get {
                return this.rTLFieldSpecified;
            }
            set {
                this.rTLFieldSpecified = value;
            }
        }
        
        public VirtualKeyboardType VirtualKeyboard {
            get {
                return this.virtualKeyboardField;
            }
            set {
                this.virtualKeyboardField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VirtualKeyboardSpecified {
            get {
                return this.virtualKeyboardFieldSpecified;
            }
            set {
                this.virtualKeyboardFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TextType : ObjectBase {
        
        private string captionField;
        
        private AlignHorizontalType alignField;

        private bool alignFieldSpecified;
        
        public string Caption {
            get {
                return this.captionField;
            }
            set {
                this.captionField = value;
            }
        }
        
        public AlignHorizontalType Align {
            get {
                return this.alignField;
            }
            set {
                this.alignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignSpecified {
            get {
                return this.alignFieldSpecified;
            }
            set {
                this.alignFieldSpecified = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EllipseType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RoundedRectangleType : ObjectBase {
        
        private PointType roundnessField;
        
        public PointType Roundness {
            get {
                return this.roundnessField;
            }
            set {
                this.roundnessField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class EllipseType : RoundedRectangleType {
        
        private EllipseTypeType typeField;

        private bool typeFieldSpecified;

        private EllipseTypeStylePosition stylePositionField;

        private bool stylePositionFieldSpecified;
        
        public EllipseTypeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeSpecified {
            get {
                return this.typeFieldSpecified;
            }
            set {
                this.typeFieldSpecified = value;
            }
        }
        
        public EllipseTypeStylePosition StylePosition {
            get {
                return this.stylePositionField;
            }
            set {
                this.stylePositionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StylePositionSpecified {
            get {
                return this.stylePositionFieldSpecified;
            }
            set {
                this.stylePositionFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RectangleType : ObjectBase {
        
        private string captionField;
        
        private AlignType alignField;

        private bool alignFieldSpecified;

        private bool multilineField;

        private bool multilineFieldSpecified;

        private bool autoGrayOutField;

        private bool autoGrayOutFieldSpecified;

        private bool wrapTextField;

        private bool wrapTextFieldSpecified;

        private bool autoFormatField;

        private bool autoFormatFieldSpecified;
        
        public string Caption {
            get {
                return this.captionField;
            }
            set {
                this.captionField = value;
            }
        }
        
        public AlignType Align {
            get {
                return this.alignField;
            }
            set {
                this.alignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignSpecified {
            get {
                return this.alignFieldSpecified;
            }
            set {
                this.alignFieldSpecified = value;
            }
        }

        public bool Multiline {
            get {
                return this.multilineField;
            }
            set {
                this.multilineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultilineSpecified {
            get {
                return this.multilineFieldSpecified;
            }
            set {
                this.multilineFieldSpecified = value;
            }
        }
        
        public bool AutoGrayOut {
            get {
                return this.autoGrayOutField;
            }
            set {
                this.autoGrayOutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoGrayOutSpecified {
            get {
                return this.autoGrayOutFieldSpecified;
            }
            set {
                this.autoGrayOutFieldSpecified = value;
            }
        }
        
        public bool WrapText {
            get {
                return this.wrapTextField;
            }
            set {
                this.wrapTextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WrapTextSpecified {
            get {
                return this.wrapTextFieldSpecified;
            }
            set {
                this.wrapTextFieldSpecified = value;
            }
        }
        
        public bool AutoFormat {
            get {
                return this.autoFormatField;
            }
            set {
                this.autoFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoFormatSpecified {
            get {
                return this.autoFormatFieldSpecified;
            }
            set {
                this.autoFormatFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClosedPolygonType : ObjectBase {
        
        private PointType[] pointsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public PointType[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OpenPolygonType : ObjectBase {
        
        private PointType[] pointsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public PointType[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LineType : ObjectBase {
        
        private PointType[] pointsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public PointType[] Points {
            get {
                return this.pointsField;
            }
            set {
                this.pointsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ScreenLogicType {
        
        private bool enableField;

        private bool enableFieldSpecified;

        private BuiltInCommandLineType[] builtInScriptField;

        private string triggerField;
        
        public bool Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableSpecified {
            get {
                return this.enableFieldSpecified;
            }
            set {
                this.enableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Line", IsNullable=false)]
        public BuiltInCommandLineType[] BuiltInScript {
            get {
                return this.builtInScriptField;
            }
            set {
                this.builtInScriptField = value;
            }
        }
        
        public string Trigger {
            get {
                return this.triggerField;
            }
            set {
                this.triggerField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum AlignHorizontalType {
        
        Left,
        
        Center,
        
        Right,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum AlignType {
        
        TopLeft,
        
        TopCenter,
        
        TopRight,
        
        CenterLeft,
        
        Center,
        
        CenterRight,
        
        BottomLeft,
        
        BottomCenter,
        
        BottomRight,
    }

}
