namespace LegacySnapIn.Wrq.Profiles8
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    [DebuggerStepThrough, DesignerCategory("code"), GeneratedCode("xsd", "2.0.50727.42"), Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public class window_border
    {
        private color[] colorField;
        private string border_charactersField;
        private window_borderBlink blinkField;
        private window_borderColumn_separator column_separatorField;
        private window_borderHigh_intensity high_intensityField;
        private window_borderNon_display non_displayField;
        private window_borderPosition_cursor position_cursorField;
        private bool position_cursorFieldSpecified;
        private window_borderReverse_image reverse_imageField;
        private window_borderUnderline underlineField;
        private window_borderProtected protectedField;

        public window_border()
        {
            this.blinkField = window_borderBlink.@false;
            this.column_separatorField = window_borderColumn_separator.@false;
            this.high_intensityField = window_borderHigh_intensity.@false;
            this.non_displayField = window_borderNon_display.@false;
            this.reverse_imageField = window_borderReverse_image.@false;
            this.underlineField = window_borderUnderline.@false;
            this.protectedField = window_borderProtected.@false;
        }

        [XmlElement("color")]
        public color[] color
        {
            get
            {
                return this.colorField;
            }
            set
            {
                this.colorField = value;
            }
        }

        [XmlAttribute]
        public string border_characters
        {
            get
            {
                return this.border_charactersField;
            }
            set
            {
                this.border_charactersField = value;
            }
        }

        [DefaultValue(window_borderBlink.@false), XmlAttribute]
        public window_borderBlink blink
        {
            get
            {
                return this.blinkField;
            }
            set
            {
                this.blinkField = value;
            }
        }

        [XmlAttribute, DefaultValue(window_borderColumn_separator.@false)]
        public window_borderColumn_separator column_separator
        {
            get
            {
                return this.column_separatorField;
            }
            set
            {
                this.column_separatorField = value;
            }
        }

        [DefaultValue(window_borderHigh_intensity.@false), XmlAttribute]
        public window_borderHigh_intensity high_intensity
        {
            get
            {
                return this.high_intensityField;
            }
            set
            {
                this.high_intensityField = value;
            }
        }

        [DefaultValue(window_borderNon_display.@false), XmlAttribute]
        public window_borderNon_display non_display
        {
            get
            {
                return this.non_displayField;
            }
            set
            {
                this.non_displayField = value;
            }
        }

        [XmlAttribute]
        public window_borderPosition_cursor position_cursor
        {
            get
            {
                return this.position_cursorField;
            }
            set
            {
                this.position_cursorField = value;
            }
        }

        [XmlIgnore]
        public bool position_cursorSpecified
        {
            get
            {
                return this.position_cursorFieldSpecified;
            }
            set
            {
                this.position_cursorFieldSpecified = value;
            }
        }

        [DefaultValue(window_borderReverse_image.@false), XmlAttribute]
        public window_borderReverse_image reverse_image
        {
            get
            {
                return this.reverse_imageField;
            }
            set
            {
                this.reverse_imageField = value;
            }
        }

        [XmlAttribute, DefaultValue(window_borderUnderline.@false)]
        public window_borderUnderline underline
        {
            get
            {
                return this.underlineField;
            }
            set
            {
                this.underlineField = value;
            }
        }

        [DefaultValue(window_borderProtected.@false), XmlAttribute]
        public window_borderProtected @protected
        {
            get
            {
                return this.protectedField;
            }
            set
            {
                this.protectedField = value;
            }
        }
    }

    [XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    [DebuggerStepThrough, DesignerCategory("code"), GeneratedCode("xsd", "2.0.50727.42"), Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public class cursor
    {
        private position positionField;
        private bool blinkField;
        private bool blinkFieldSpecified;

        public position position
        {
            get
            {
                return this.positionField;
            }
            set
            {
                this.positionField = value;
            }
        }

        [XmlAttribute]
        public bool blink
        {
            get
            {
                return this.blinkField;
            }
            set
            {
                this.blinkField = value;
            }
        }

        [XmlIgnore]
        public bool blinkSpecified
        {
            get
            {
                return this.blinkFieldSpecified;
            }
            set
            {
                this.blinkFieldSpecified = value;
            }
        }
    }


    [GeneratedCode("xsd", "2.0.50727.42"), Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false), DebuggerStepThrough, DesignerCategory("code")]
    public class action
    {
        private string captionField;
        private actionKey keyField;
        private bool attention_keyField;
        private bool attention_keyFieldSpecified;
        private bool conditionalField;

        public action()
        {
            this.conditionalField = false;
        }


        [XmlAttribute]
        public string caption
        {
            get
            {
                return this.captionField;
            }
            set
            {
                this.captionField = value;
            }
        }

        [XmlAttribute]
        public actionKey key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        [XmlAttribute]
        public bool attention_key
        {
            get
            {
                return this.attention_keyField;
            }
            set
            {
                this.attention_keyField = value;
            }
        }

        [XmlIgnore]
        public bool attention_keySpecified
        {
            get
            {
                return this.attention_keyFieldSpecified;
            }
            set
            {
                this.attention_keyFieldSpecified = value;
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool conditional
        {
            get
            {
                return this.conditionalField;
            }
            set
            {
                this.conditionalField = value;
            }
        }
    }
}
