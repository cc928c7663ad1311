/*
 * Maps screen definition XML onto classes for XmlSerializer. A header root holds screen elements,
 * and each screen holds a size, a default colour, field groups, emulator information, a cursor and
 * a name attribute. Fields nest through field1, so a field tree of any depth is read. Properties
 * with no XML attribute become child elements named after the property, XmlAttribute properties
 * become attributes, and XmlElement on an array writes one element per item with no wrapping
 * element. The two-member enums hold the literal words true and false; the @ prefix lets those
 * keywords serve as member names.
 */
namespace LegacySnapIn.Wrq.Profiles8
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    // The rest of the screen definition schema whose window_border, cursor and action types stand
    // in WRQReflectionAddInSettings80.cs: a header holds screens, a screen holds its size, default
    // colour, fields, emulator information and cursor.

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class header
    {
        /// <summary>
        /// Each screen appears as a direct &lt;screen&gt; child of the header, repeated once per
        /// screen.
        /// </summary>
        [XmlElement("screen")]
        public screen[] screen { get; set; }
    }

    /// <summary>
    /// screen also carries XmlRoot, so a serializer built for this type can read a &lt;screen&gt;
    /// as a document root on its own as well as inside a header.
    /// </summary>
    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class screen
    {
        /// <summary>
        /// A &lt;size&gt; child element whose extent is given by the cx and cy attributes.
        /// </summary>
        public size size { get; set; }

        /// <summary>
        /// The &lt;default_color&gt; element uses the same color type as the per-field colours,
        /// with foreground and background attributes.
        /// </summary>
        public color default_color { get; set; }

        /// <summary>
        /// Field groups; each holds its fields in field1.
        /// </summary>
        [XmlElement("field")]
        public field[] field { get; set; }

        public emulator_information emulator_information { get; set; }

        public cursor cursor { get; set; }

        /// <summary>
        /// Written as the name attribute of the &lt;screen&gt; element, not as a child element.
        /// </summary>
        [XmlAttribute]
        public string name { get; set; }
    }

    /// <summary>
    /// Holds a single field rather than an array, unlike screen.field.
    /// </summary>
    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class emulator_information
    {
        /// <summary>
        /// The area under the screen; its fields are in field1, placed relative to that area.
        /// </summary>
        public field field { get; set; }
    }

    /// <summary>
    /// field is recursive: field1 holds child field elements of the same type, which gives both
    /// screen field groups and the emulator area their nested layout.
    /// </summary>
    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class field
    {
        public field()
        {
            blink = fieldBlink.@false;
            high_intensity = fieldHigh_intensity.@false;
            underline = fieldUnderline.@false;
            reverse_image = fieldReverse_image.@false;
            column_separator = fieldColumn_separator.@false;
        }

        public area area { get; set; }

        /// <summary>
        /// One &lt;color&gt; element per item, so a field may carry several colour pairs or none.
        /// </summary>
        [XmlElement("color")]
        public color[] color { get; set; }

        /// <summary>
        /// C# does not allow a member to share its enclosing type's name, so the property is
        /// field1; XmlElement keeps the XML element name field.
        /// </summary>
        [XmlElement("field")]
        public field[] field1 { get; set; }

        /// <summary>
        /// The value attribute holds the field's text and is left null when the attribute is
        /// absent.
        /// </summary>
        [XmlAttribute]
        public string value { get; set; }

        /// <summary>
        /// Because DefaultValue equals the constructor's value, XmlSerializer skips writing blink
        /// when it is false, and a missing attribute leaves it false on read. The same applies to
        /// the four flags below.
        /// </summary>
        [XmlAttribute, DefaultValue(fieldBlink.@false)]
        public fieldBlink blink { get; set; }

        [XmlAttribute, DefaultValue(fieldHigh_intensity.@false)]
        public fieldHigh_intensity high_intensity { get; set; }

        [XmlAttribute, DefaultValue(fieldUnderline.@false)]
        public fieldUnderline underline { get; set; }

        [XmlAttribute, DefaultValue(fieldReverse_image.@false)]
        public fieldReverse_image reverse_image { get; set; }

        [XmlAttribute, DefaultValue(fieldColumn_separator.@false)]
        public fieldColumn_separator column_separator { get; set; }
    }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class area
    {
        /// <summary>
        /// The &lt;position&gt; and &lt;size&gt; child elements together place the area and give
        /// its extent.
        /// </summary>
        public position position { get; set; }

        public size size { get; set; }
    }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class position
    {
        /// <summary>
        /// A missing attribute leaves 0, and text that is not an integer makes deserialization
        /// fail.
        /// </summary>
        [XmlAttribute]
        public int x { get; set; }

        [XmlAttribute]
        public int y { get; set; }
    }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class size
    {
        /// <summary>
        /// Like position, a missing cx or cy leaves 0.
        /// </summary>
        [XmlAttribute]
        public int cx { get; set; }

        [XmlAttribute]
        public int cy { get; set; }
    }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition"), XmlRoot(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition", IsNullable=false)]
    public class color
    {
        /// <summary>
        /// The attribute text must match a SingleColorType member name exactly, for example red. If
        /// the attribute is missing, the value stays black, member 0.
        /// </summary>
        [XmlAttribute]
        public SingleColorType foreground { get; set; }

        [XmlAttribute]
        public SingleColorType background { get; set; }
    }

    /// <summary>
    /// A named schema type rather than an anonymous one, so both color attributes share it. Members
    /// are lower-case because the enum names are the XML text.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum SingleColorType { black, blue, brown, cyan, green, magenta, red, white, yellow }

    /// <summary>
    /// Each flag has its own enum type, so a value of one flag cannot be assigned to another
    /// without a cast, even though all of them are true/false.
    /// </summary>
    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum fieldBlink { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum fieldHigh_intensity { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum fieldUnderline { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum fieldReverse_image { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum fieldColumn_separator { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderBlink { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderColumn_separator { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderHigh_intensity { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderNon_display { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderPosition_cursor { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderReverse_image { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderUnderline { @true, @false }

    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum window_borderProtected { @true, @false }

    /// <summary>
    /// Sixteen keys written by their lower-case names, from enter (0) through f12 (15).
    /// </summary>
    [Serializable, XmlType(AnonymousType=true, Namespace="http://www.dortevex.com/schemas/jalretec/screendefinition")]
    public enum actionKey { enter, clear, pageup, pagedown, f1, f2, f3, f4, f5, f6, f7, f8, f9, f10, f11, f12 }
}
