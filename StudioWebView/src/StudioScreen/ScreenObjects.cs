namespace StudioScreen {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ComboBoxType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckRadioBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RadioButtonType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CheckBoxType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ButtonType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextBoxType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RoundedRectangleType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EllipseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RectangleType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ClosedPolygonType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpenPolygonType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LineType))]
    public class ObjectBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CommandType : AnimationBase {
        
        private CommandEventType onDownField;
        
        private CommandEventType onUpField;
        
        public CommandEventType OnDown {
            get {
                return this.onDownField;
            }
            set {
                this.onDownField = value;
            }
        }
        
        public CommandEventType OnUp {
            get {
                return this.onUpField;
            }
            set {
                this.onUpField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AnimationPositionType : AnimationBase {
        
        private string horizontalTagExpressionField;
        
        private string horizontalValueRangeFromField;
        
        private string horizontalValueRangeToField;
        
        private string verticalTagExpressionField;
        
        private string verticalValueRangeFromField;
        
        private string verticalValueRangeToField;
        
        public string HorizontalTagExpression {
            get {
                return this.horizontalTagExpressionField;
            }
            set {
                this.horizontalTagExpressionField = value;
            }
        }
        
        public string HorizontalValueRangeFrom {
            get {
                return this.horizontalValueRangeFromField;
            }
            set {
                this.horizontalValueRangeFromField = value;
            }
        }
        
        public string HorizontalValueRangeTo {
            get {
                return this.horizontalValueRangeToField;
            }
            set {
                this.horizontalValueRangeToField = value;
            }
        }
        
        public string VerticalTagExpression {
            get {
                return this.verticalTagExpressionField;
            }
            set {
                this.verticalTagExpressionField = value;
            }
        }
        
        public string VerticalValueRangeFrom {
            get {
                return this.verticalValueRangeFromField;
            }
            set {
                this.verticalValueRangeFromField = value;
            }
        }
        
        public string VerticalValueRangeTo {
            get {
                return this.verticalValueRangeToField;
            }
            set {
                this.verticalValueRangeToField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TextDataLinkType : AnimationBase {
        
        private string tagExpressionField;
        
        private string minField;
        
        private string maxField;
        
        public string TagExpression {
            get {
                return this.tagExpressionField;
            }
            set {
                this.tagExpressionField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AnimationColorType : AnimationBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ResizeType : AnimationBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class HyperLinkType : AnimationBase {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BargraphType : AnimationBase {
    }
}
