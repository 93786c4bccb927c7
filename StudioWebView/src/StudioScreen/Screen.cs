namespace StudioScreen {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Screen {
        
        private string vBScriptField;
        
        private ScreenAttributesType attributesField;
        
        private ObjectBase[] objectsListField;
        
        public string VBScript {
            get {
                return this.vBScriptField;
            }
            set {
                this.vBScriptField = value;
            }
        }
        
        public ScreenAttributesType Attributes {
            get {
                return this.attributesField;
            }
            set {
                this.attributesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Object", IsNullable=false)]
        public ObjectBase[] ObjectsList {
            get {
                return this.objectsListField;
            }
            set {
                this.objectsListField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ScreenAttributesType {
        
        private string descriptionField;
        
        private bool enableBackGroundField;
        
        private bool enableBackGroundFieldSpecified;
        
        private ScreenAttributesTypeBackGround backGroundField;
        
        private bool backGroundFieldSpecified;

        private bool enableSharedImageField;
        
        private bool enableSharedImageFieldSpecified;
        
        private string sharedImageField;
        
        private MultiTouchSettingsType multiTouchSettingsField;

        private string locationTopField;
        
        private string locationLeftField;
        
        private string securityField;
        
        private bool hideScreenInsteadOfClosingItField;
        
        private bool hideScreenInsteadOfClosingItFieldSpecified;
        
        private bool keepScreenFileInMemoryField;
        
        private bool keepScreenFileInMemoryFieldSpecified;
        
        private bool enableTitleBarField;
        
        private bool enableTitleBarFieldSpecified;
        
        private string titleBarField;
        
        private bool systemMenuField;
        
        private bool systemMenuFieldSpecified;
        
        private bool maximizeBoxField;
        
        private bool maximizeBoxFieldSpecified;
        
        private bool minimizeBoxField;
        
        private bool minimizeBoxFieldSpecified;
        
        private ScreenAttributesTypeBorderScreen borderScreenField;
        
        private bool borderScreenFieldSpecified;
        
        private ScreenAttributesTypeStyle styleField;
        
        private bool styleFieldSpecified;
        
        private ScreenLogicType logicOnOpenField;
        
        private ScreenLogicType logicWhileOpenField;
        
        private ScreenLogicType logicOnCloseField;
        
        private string onWhileTriggerField;
        
        private string dontRedrawField;
        
        private string disableCommandsField;
        
        private bool recieveFocusOnOpenField;
        
        private bool recieveFocusOnOpenFieldSpecified;
        
        private bool shareTabOrderField;
        
        private bool shareTabOrderFieldSpecified;
        
        private string tabOrderField;
        
        private ColorExType backgroundField;
        
        private bool backgroundScreenField;
        
        private bool backgroundScreenFieldSpecified;
        
        private string sizeWidthField;
        
        private string sizeHeightField;
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public bool EnableBackGround {
            get {
                return this.enableBackGroundField;
            }
            set {
                this.enableBackGroundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableBackGroundSpecified {
            get {
                return this.enableBackGroundFieldSpecified;
            }
            set {
                this.enableBackGroundFieldSpecified = value;
            }
        }
        
        public ScreenAttributesTypeBackGround BackGround {
            get {
                return this.backGroundField;
            }
            set {
                this.backGroundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackGroundSpecified {
            get {
                return this.backGroundFieldSpecified;
            }
            set {
                this.backGroundFieldSpecified = value;
            }
        }

        public bool EnableSharedImage {
            get {
                return this.enableSharedImageField;
            }
            set {
                this.enableSharedImageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableSharedImageSpecified {
            get {
                return this.enableSharedImageFieldSpecified;
            }
            set {
                this.enableSharedImageFieldSpecified = value;
            }
        }
        
        public string SharedImage {
            get {
                return this.sharedImageField;
            }
            set {
                this.sharedImageField = value;
            }
        }
        
        public MultiTouchSettingsType MultiTouchSettings {
            get {
                return this.multiTouchSettingsField;
            }
            set {
                this.multiTouchSettingsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string LocationTop {
            get {
                return this.locationTopField;
            }
            set {
                this.locationTopField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string LocationLeft {
            get {
                return this.locationLeftField;
            }
            set {
                this.locationLeftField = value;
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
        
        public bool HideScreenInsteadOfClosingIt {
            get {
                return this.hideScreenInsteadOfClosingItField;
            }
            set {
                this.hideScreenInsteadOfClosingItField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HideScreenInsteadOfClosingItSpecified {
            get {
                return this.hideScreenInsteadOfClosingItFieldSpecified;
            }
            set {
                this.hideScreenInsteadOfClosingItFieldSpecified = value;
            }
        }
        
        public bool KeepScreenFileInMemory {
            get {
                return this.keepScreenFileInMemoryField;
            }
            set {
                this.keepScreenFileInMemoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeepScreenFileInMemorySpecified {
            get {
                return this.keepScreenFileInMemoryFieldSpecified;
            }
            set {
                this.keepScreenFileInMemoryFieldSpecified = value;
            }
        }
        
        public bool EnableTitleBar {
            get {
                return this.enableTitleBarField;
            }
            set {
                this.enableTitleBarField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableTitleBarSpecified {
            get {
                return this.enableTitleBarFieldSpecified;
            }
            set {
                this.enableTitleBarFieldSpecified = value;
            }
        }
        
        public string TitleBar {
            get {
                return this.titleBarField;
            }
            set {
                this.titleBarField = value;
            }
        }
        
        public bool SystemMenu {
            get {
                return this.systemMenuField;
            }
            set {
                this.systemMenuField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SystemMenuSpecified {
            get {
                return this.systemMenuFieldSpecified;
            }
            set {
                this.systemMenuFieldSpecified = value;
            }
        }
        
        public bool MaximizeBox {
            get {
                return this.maximizeBoxField;
            }
            set {
                this.maximizeBoxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximizeBoxSpecified {
            get {
                return this.maximizeBoxFieldSpecified;
            }
            set {
                this.maximizeBoxFieldSpecified = value;
            }
        }
        
        public bool MinimizeBox {
            get {
                return this.minimizeBoxField;
            }
            set {
                this.minimizeBoxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimizeBoxSpecified {
            get {
                return this.minimizeBoxFieldSpecified;
            }
            set {
                this.minimizeBoxFieldSpecified = value;
            }
        }
        
        public ScreenAttributesTypeBorderScreen BorderScreen {
            get {
                return this.borderScreenField;
            }
            set {
                this.borderScreenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BorderScreenSpecified {
            get {
                return this.borderScreenFieldSpecified;
            }
            set {
                this.borderScreenFieldSpecified = value;
            }
        }
        
        public ScreenAttributesTypeStyle Style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StyleSpecified {
            get {
                return this.styleFieldSpecified;
            }
            set {
                this.styleFieldSpecified = value;
            }
        }
        
        public ScreenLogicType LogicOnOpen {
            get {
                return this.logicOnOpenField;
            }
            set {
                this.logicOnOpenField = value;
            }
        }
        
        public ScreenLogicType LogicWhileOpen {
            get {
                return this.logicWhileOpenField;
            }
            set {
                this.logicWhileOpenField = value;
            }
        }
        
        public ScreenLogicType LogicOnClose {
            get {
                return this.logicOnCloseField;
            }
            set {
                this.logicOnCloseField = value;
            }
        }
        
        public string OnWhileTrigger {
            get {
                return this.onWhileTriggerField;
            }
            set {
                this.onWhileTriggerField = value;
            }
        }
        
        public string DontRedraw {
            get {
                return this.dontRedrawField;
            }
            set {
                this.dontRedrawField = value;
            }
        }
        
        public string DisableCommands {
            get {
                return this.disableCommandsField;
            }
            set {
                this.disableCommandsField = value;
            }
        }
        
        public bool RecieveFocusOnOpen {
            get {
                return this.recieveFocusOnOpenField;
            }
            set {
                this.recieveFocusOnOpenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecieveFocusOnOpenSpecified {
            get {
                return this.recieveFocusOnOpenFieldSpecified;
            }
            set {
                this.recieveFocusOnOpenFieldSpecified = value;
            }
        }
        
        public bool ShareTabOrder {
            get {
                return this.shareTabOrderField;
            }
            set {
                this.shareTabOrderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShareTabOrderSpecified {
            get {
                return this.shareTabOrderFieldSpecified;
            }
            set {
                this.shareTabOrderFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string TabOrder {
            get {
                return this.tabOrderField;
            }
            set {
                this.tabOrderField = value;
            }
        }
        
        public ColorExType Background {
            get {
                return this.backgroundField;
            }
            set {
                this.backgroundField = value;
            }
        }
        
        public bool BackgroundScreen {
            get {
                return this.backgroundScreenField;
            }
            set {
                this.backgroundScreenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackgroundScreenSpecified {
            get {
                return this.backgroundScreenFieldSpecified;
            }
            set {
                this.backgroundScreenFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SizeWidth {
            get {
                return this.sizeWidthField;
            }
            set {
                this.sizeWidthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SizeHeight {
            get {
                return this.sizeHeightField;
            }
            set {
                this.sizeHeightField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MultiTouchSettingsType {
        
        private bool useProjectDefaultField;
        
        private bool useProjectDefaultFieldSpecified;
        
        private string enableField;
        
        private string modeField;
        
        private string maxInnerZoomField;
        
        private string minOuterZoomField;
        
        private string maxOuterZoomField;
        
        private string decelerationField;
        
        private string angularDecelerationField;
        
        private string expansionDecelerationField;
        
        public bool UseProjectDefault {
            get {
                return this.useProjectDefaultField;
            }
            set {
                this.useProjectDefaultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseProjectDefaultSpecified {
            get {
                return this.useProjectDefaultFieldSpecified;
            }
            set {
                this.useProjectDefaultFieldSpecified = value;
            }
        }
        
        public string Enable {
            get {
                return this.enableField;
            }
            set {
                this.enableField = value;
            }
        }
        
        public string Mode {
            get {
                return this.modeField;
            }
            set {
                this.modeField = value;
            }
        }
        
        public string MaxInnerZoom {
            get {
                return this.maxInnerZoomField;
            }
            set {
                this.maxInnerZoomField = value;
            }
        }
        
        public string MinOuterZoom {
            get {
                return this.minOuterZoomField;
            }
            set {
                this.minOuterZoomField = value;
            }
        }
        
        public string MaxOuterZoom {
            get {
                return this.maxOuterZoomField;
            }
            set {
                this.maxOuterZoomField = value;
            }
        }
        
        public string Deceleration {
            get {
                return this.decelerationField;
            }
            set {
                this.decelerationField = value;
            }
        }
        
        public string AngularDeceleration {
            get {
                return this.angularDecelerationField;
            }
            set {
                this.angularDecelerationField = value;
            }
        }
        
        public string ExpansionDeceleration {
            get {
                return this.expansionDecelerationField;
            }
            set {
                this.expansionDecelerationField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LinkedSymbolPropertyType {
        
        private string nameField;
        
        private string valueField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PointType {
        
        private string xField;
        
        private string yField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string X {
            get {
                return this.xField;
            }
            set {
                this.xField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Y {
            get {
                return this.yField;
            }
            set {
                this.yField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ColorLimitType {
        
        private string changeLimitField;
        
        private ColorExType colorField;
        
        private BlinkType blinkField;
        
        private bool blinkFieldSpecified;
        
        public string ChangeLimit {
            get {
                return this.changeLimitField;
            }
            set {
                this.changeLimitField = value;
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
        
        public BlinkType Blink {
            get {
                return this.blinkField;
            }
            set {
                this.blinkField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlinkSpecified {
            get {
                return this.blinkFieldSpecified;
            }
            set {
                this.blinkFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ColorExType {
        
        private ColorExTypeStyle styleField;
        
        private ColorType colorField;
        
        private ColorType endField;
        
        public ColorExTypeStyle Style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
            }
        }
        
        public ColorType Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
        
        public ColorType End {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ColorType {
        
        private string rField;
        
        private string gField;
        
        private string bField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string r {
            get {
                return this.rField;
            }
            set {
                this.rField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string g {
            get {
                return this.gField;
            }
            set {
                this.gField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string b {
            get {
                return this.bField;
            }
            set {
                this.bField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class KeyType {
        
        private string itemField;
        
        private SpecialKeyType shiftField;
        
        private bool shiftFieldSpecified;
        
        private SpecialKeyType altField;
        
        private bool altFieldSpecified;
        
        private SpecialKeyType ctrlField;
        
        private bool ctrlFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("Key")]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        public SpecialKeyType Shift {
            get {
                return this.shiftField;
            }
            set {
                this.shiftField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShiftSpecified {
            get {
                return this.shiftFieldSpecified;
            }
            set {
                this.shiftFieldSpecified = value;
            }
        }
        
        public SpecialKeyType Alt {
            get {
                return this.altField;
            }
            set {
                this.altField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AltSpecified {
            get {
                return this.altFieldSpecified;
            }
            set {
                this.altFieldSpecified = value;
            }
        }
        
        public SpecialKeyType Ctrl {
            get {
                return this.ctrlField;
            }
            set {
                this.ctrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CtrlSpecified {
            get {
                return this.ctrlFieldSpecified;
            }
            set {
                this.ctrlFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CommandEventType {
        
        private object itemField;
        
        private ItemChoiceType itemElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("BuiltInScript", typeof(CommandEventTypeBuiltInScript))]
        [System.Xml.Serialization.XmlElementAttribute("CloseScreen", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("OpenScreen", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ResetTag", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SetTag", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ToggleTag", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("VBScript", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CommandEventTypeBuiltInScript {
        
        private BuiltInCommandLineType[] lineField;
        
        [System.Xml.Serialization.XmlElementAttribute("Line")]
        public BuiltInCommandLineType[] Line {
            get {
                return this.lineField;
            }
            set {
                this.lineField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BuiltInCommandLineType {
        
        private string tagField;
        
        private string expressionField;
        
        public string Tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }
        
        public string Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CommandType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResizeType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RotationType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HyperLinkType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnimationPositionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnimationColorType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextDataLinkType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BargraphType))]
    public class AnimationBase {
        
        private bool gestureEnableField;
        
        private bool gestureEnableFieldSpecified;

        private bool gestureInertiaField;

        private bool gestureInertiaFieldSpecified;
        
        private string gestureDisableField;
        
        private string securityField;
        
        public bool GestureEnable {
            get {
                return this.gestureEnableField;
            }
            set {
                this.gestureEnableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GestureEnableSpecified {
            get {
                return this.gestureEnableFieldSpecified;
            }
            set {
                this.gestureEnableFieldSpecified = value;
            }
        }
        
        public bool GestureInertia {
            get {
                return this.gestureInertiaField;
            }
            set {
                this.gestureInertiaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GestureInertiaSpecified {
            get {
                return this.gestureInertiaFieldSpecified;
            }
            set {
                this.gestureInertiaFieldSpecified = value;
            }
        }
        
        public string GestureDisable {
            get {
                return this.gestureDisableField;
            }
            set {
                this.gestureDisableField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RotationType : AnimationBase {
        
        private string tagExpressionField;
        
        private string rangeMinimumField;
        
        private string rangeMaximumField;
        
        private string startField;
        
        private string endField;
        
        private RotationTypeReference referenceField;
        
        private bool referenceFieldSpecified;
        
        private string offSetXAxisField;
        
        private string offSetYAxisField;
        
        private bool counterClockwiseField;
        
        private bool counterClockwiseFieldSpecified;
        
        public string TagExpression {
            get {
                return this.tagExpressionField;
            }
            set {
                this.tagExpressionField = value;
            }
        }
        
        public string RangeMinimum {
            get {
                return this.rangeMinimumField;
            }
            set {
                this.rangeMinimumField = value;
            }
        }
        
        public string RangeMaximum {
            get {
                return this.rangeMaximumField;
            }
            set {
                this.rangeMaximumField = value;
            }
        }
        
        public string Start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
            }
        }
        
        public string End {
            get {
                return this.endField;
            }
            set {
                this.endField = value;
            }
        }
        
        public RotationTypeReference Reference {
            get {
                return this.referenceField;
            }
            set {
                this.referenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReferenceSpecified {
            get {
                return this.referenceFieldSpecified;
            }
            set {
                this.referenceFieldSpecified = value;
            }
        }
        
        public string OffSetXAxis {
            get {
                return this.offSetXAxisField;
            }
            set {
                this.offSetXAxisField = value;
            }
        }
        
        public string OffSetYAxis {
            get {
                return this.offSetYAxisField;
            }
            set {
                this.offSetYAxisField = value;
            }
        }
        
        public bool CounterClockwise {
            get {
                return this.counterClockwiseField;
            }
            set {
                this.counterClockwiseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CounterClockwiseSpecified {
            get {
                return this.counterClockwiseFieldSpecified;
            }
            set {
                this.counterClockwiseFieldSpecified = value;
            }
        }
    }
}
