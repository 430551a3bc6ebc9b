// Stand-in for TestStand's property serialization (NationalInstruments.TestStand.Interop.API): the one generic XML
// element form used for properties in sequence files, type palettes and property object files.
//
//   <Prop Name="N" Type="Number" Value="3.5"/>                 Type: Number, String, Boolean, Container, Reference or a named type
//   <Prop Name="I" Type="Number" Rep="Int64" Value="7"/>         Rep: Double (default), Int64, UInt64
//   <Prop Name="S" Type="String" Value="text" Flags="0x800"/>    Flags: optional, hex or decimal
//   <Prop Name="C" Type="Container"> <Prop .../>* </Prop>
//   <Prop Name="A" Type="Number" Lower="[0]" Upper="[2]">        an array: Type is the element type, Upper/Lower the bounds
//      <Prop Value="1"/> <Prop Value="2"/> <Prop Value="3"/>       elements in row-major order ("[0][0]" "[0][1]" ...)
//   </Prop>                                                       (Lower defaults to zeros; empty array: Upper="[-1]")
//   <Prop Name="X" Type="MyType"> <Prop Name="Field" Value="2"/> </Prop>
//   <Attributes> <Prop .../>* </Attributes>                     inside a Prop: the property's attributes
// A <Prop> without Type changes the property that already exists (a sub-property that a named type or step type gives,
// or an array element); with Type it makes a new property (of a named type: a copy of its defaults, then changed).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>Reads and writes properties in the generic &lt;Prop&gt; form.</summary>
    internal static class PropertyXml
    {
        static readonly string[] sBasic = { "Number", "String", "Boolean", "Container", "Reference" };

        /// <summary>Applies every &lt;Prop&gt; child (and &lt;Attributes&gt;) of element to the container target.</summary>
        internal static void ReadChildren(XElement element, PropertyObject target, Engine engine)
        {
            foreach (XElement c in element.Elements("Prop"))
            {
                string name = (string)c.Attribute("Name") ?? "";
                PropertyObject existing = target.mSubs.FirstOrDefault(s => string.Equals(s.mName, name, StringComparison.OrdinalIgnoreCase));
                PropertyObject read = Read(c, existing, engine);
                read.mParent = target;
                if (existing == null) target.mSubs.Add(read);
                else target.mSubs[target.mSubs.IndexOf(existing)] = read;
            }
            XElement attributes = element.Element("Attributes");
            if (attributes != null) ReadChildren(attributes, target.Attributes, engine);
        }

        /// <summary>Reads one &lt;Prop&gt;: a new property when it has a Type, else changes existing.</summary>
        internal static PropertyObject Read(XElement e, PropertyObject existing, Engine engine)
        {
            string type = (string)e.Attribute("Type");
            string upper = (string)e.Attribute("Upper");
            PropertyObject o = existing;
            if (type != null)
            {
                int basic = Array.IndexOf(sBasic, type);
                PropertyObject value = basic >= 0 ? new PropertyObject((PropertyValueTypes)basic) : engine.NewValue(PropertyValueTypes.PropValType_NamedType, type);
                o = upper != null ? PropertyObject.NewArray(value) : value;
            }
            if (o == null) throw PropertyObject.Error("Property '" + (string)e.Attribute("Name") + "' has no Type and does not exist.");
            if (e.Attribute("Name") != null) o.mName = (string)e.Attribute("Name");
            string rep = (string)e.Attribute("Rep");
            PropertyObject scalar = o.IsArray ? o.mElementProto : o;
            if (rep != null) scalar.Type.Representation = rep == "Int64" ? PropertyRepresentations.PropRep_Int64 : rep == "UInt64" ? PropertyRepresentations.PropRep_UInteger64 : PropertyRepresentations.PropRep_Double;
            string flags = (string)e.Attribute("Flags");
            if (flags != null) o.mFlags = flags.StartsWith("0x") ? Convert.ToInt32(flags.Substring(2), 16) : int.Parse(flags, CultureInfo.InvariantCulture);
            if (o.IsArray)
            {
                if (upper != null)
                {
                    int[] up = ArrayDimensions.ParseBounds(upper);
                    string lower = (string)e.Attribute("Lower");
                    o.SetBounds(lower != null ? ArrayDimensions.ParseBounds(lower) : new int[up.Length], up);
                }
                int k = 0;
                foreach (XElement c in e.Elements("Prop"))
                {
                    PropertyObject element = Read(c, o.mSubs[k], engine);
                    element.mParent = o;
                    o.mSubs[k++] = element;
                }
                if (e.Element("Attributes") != null) ReadChildren(e.Element("Attributes"), o.Attributes, engine);
            }
            else
            {
                string value = (string)e.Attribute("Value");
                if (value != null && o.mValueType != PropertyValueTypes.PropValType_Reference) o.SetString(value);
                ReadChildren(e, o, engine);
            }
            return o;
        }

        /// <summary>Writes every sub-property (and the attributes) of source as children of element.</summary>
        internal static void WriteChildren(PropertyObject source, XElement element)
        {
            foreach (PropertyObject s in source.mSubs) element.Add(Write(s, false));
            if (source.HasAttributes)
            {
                var attributes = new XElement("Attributes");
                WriteChildren(source.mAttributes, attributes);
                element.Add(attributes);
            }
        }

        /// <summary>Writes one property; array elements are written without Type.</summary>
        internal static XElement Write(PropertyObject o, bool isElement)
        {
            var e = new XElement("Prop");
            if (!isElement || o.mName != "") e.SetAttributeValue("Name", o.mName);
            PropertyObject scalar = o.IsArray ? o.mElementProto : o;
            if (!isElement) e.SetAttributeValue("Type", scalar.mTypeName != "" ? scalar.mTypeName : sBasic[(int)scalar.mValueType == 7 ? 0 : (int)scalar.mValueType]);
            if (!isElement && scalar.mValueType == PropertyValueTypes.PropValType_Number && scalar.mRep != PropertyRepresentations.PropRep_Double)
            {
                e.SetAttributeValue("Rep", scalar.mRep == PropertyRepresentations.PropRep_Int64 ? "Int64" : "UInt64");
            }
            if (o.mFlags != 0) e.SetAttributeValue("Flags", "0x" + o.mFlags.ToString("X"));
            if (o.IsArray)
            {
                if (o.mLower.Any(b => b != 0)) e.SetAttributeValue("Lower", o.Type.ArrayDimensions.LowerBoundsString);
                e.SetAttributeValue("Upper", o.Type.ArrayDimensions.UpperBoundsString);
                foreach (PropertyObject s in o.mSubs) e.Add(Write(s, true));
                if (o.HasAttributes) { var a = new XElement("Attributes"); WriteChildren(o.mAttributes, a); e.Add(a); }
                return e;
            }
            if (o.mValueType != PropertyValueTypes.PropValType_Container && o.mValueType != PropertyValueTypes.PropValType_Reference) e.SetAttributeValue("Value", o.StringValue());
            WriteChildren(o, e);
            return e;
        }
    }
}
