// Stand-in for TestStand's engine API (NationalInstruments.TestStand.Interop.API): PropertyObject, the named, typed
// tree of values (numbers with representation, strings, booleans, references, containers, named types, arrays with
// bounds), its lookups ("A.B", "A[2].B", "A[1][0]", "A[\"name\"]" or A[name] for the element of that name), flags, attributes and expression evaluation.
// Options: only InsertIfMissing (0x1; on SetPropertyObjectByOffset: insert the element) and SetOnlyIfDoesNotExist (0x4: a
// Set call leaves an existing property as it is) change what a call does; the coercion/evaluation flags are accepted and ignored.
// Clone copies values (PropOption_NoValue is not honoured).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>A TestStand property object: a named, typed value or a container/array of them.</summary>
    public class PropertyObject
    {
        #region Data

        internal string mName = "";
        internal PropertyObject mParent;
        internal PropertyValueTypes mValueType;
        internal string mTypeName = "";
        internal PropertyRepresentations mRep;
        internal object mValue;
        internal List<PropertyObject> mSubs = new List<PropertyObject>();
        internal PropertyObject mElementProto;
        internal int[] mLower, mUpper;
        internal int mFlags;
        internal PropertyObject mAttributes;
        /// <summary>Step, Sequence, SequenceFile or SequenceContext this object is the data of.</summary>
        internal object mOwner;
        /// <summary>Sub-properties shown under another name without being owned (SequenceContext, RunState).</summary>
        internal Dictionary<string, PropertyObject> mAliases;

        internal const int InsertIfMissing = 0x1;
        internal const int SetOnlyIfDoesNotExist = 0x4;
        static readonly CultureInfo sInv = CultureInfo.InvariantCulture;

        internal PropertyObject(PropertyValueTypes valueType, string name = "")
        {
            mValueType = valueType;
            mName = name ?? "";
            mValue = DefaultValue(valueType);
        }

        static object DefaultValue(PropertyValueTypes t) =>
            t == PropertyValueTypes.PropValType_Number || t == PropertyValueTypes.PropValType_Enum ? (object)0.0 :
            t == PropertyValueTypes.PropValType_String ? "" : t == PropertyValueTypes.PropValType_Boolean ? (object)false : null;

        /// <summary>Makes an empty array whose elements are copies of the prototype.</summary>
        internal static PropertyObject NewArray(PropertyObject elementProto, string name = "")
        {
            var a = new PropertyObject(PropertyValueTypes.PropValType_Array, name) { mElementProto = elementProto, mLower = new[] { 0 }, mUpper = new[] { -1 } };
            elementProto.mParent = null;
            return a;
        }

        internal bool IsArray => mValueType == PropertyValueTypes.PropValType_Array;

        /// <summary>
        /// Every error thrown by this stub carries the code -17306, which TestStand uses for an
        /// unknown variable or property name. TestStand reports type mismatches, bad array indices
        /// and expression syntax errors under codes of their own.
        /// </summary>
        internal static Exception Error(string message) => new COMException(message, -17306);

        #endregion

        #region Identity and navigation

        /// <summary>Name of the property.</summary>
        public string Name { get => mName; set => mName = value ?? ""; }

        /// <summary>Parent property object, or null for a root.</summary>
        public PropertyObject Parent => mParent;

        /// <summary>Type of the property.</summary>
        public PropertyObjectType Type => new PropertyObjectType(this);

        /// <summary>Attributes of the property (created on first use).</summary>
        public PropertyObject Attributes
        {
            get
            {
                if (mAttributes == null)
                {
                    mAttributes = new PropertyObject(PropertyValueTypes.PropValType_Container, "Attributes") { mParent = this };
                }
                return mAttributes;
            }
        }

        /// <summary>True when the property has at least one attribute.</summary>
        public bool HasAttributes => mAttributes != null && mAttributes.mSubs.Count > 0;

        /// <summary>Alias objects are not modelled; always false.</summary>
        public bool IsAliasObject(string lookupString, int options) => false;

        /// <summary>Lookup string of this object from topObject (or from its root when topObject is not above it).</summary>
        public string GetLocation(PropertyObject topObject)
        {
            var sb = new StringBuilder();
            for (PropertyObject o = this; o != null && o != topObject && o.mParent != null; o = o.mParent)
            {
                PropertyObject p = o.mParent;
                sb.Insert(0, p.IsArray && p.mSubs.Contains(o) ? p.IndexString(p.mSubs.IndexOf(o)) : "." + o.mName);
            }
            return sb.ToString().TrimStart('.');
        }

        /// <summary>Flags of the property at lookupString.</summary>
        public int GetFlags(string lookupString, int options) => Get(lookupString).mFlags;
        /// <summary>Sets the flags of the property at lookupString.</summary>
        public void SetFlags(string lookupString, int options, int flags) => Get(lookupString).mFlags = flags;

        #endregion

        #region Lookups

        /// <summary>One part of a lookup: a name, a set of indices, or a quoted key.</summary>
        internal struct Seg { public string Name; public int Index; public string Key; }

        internal static List<Seg> Parse(string lookup)
        {
            var segs = new List<Seg>();
            lookup = lookup ?? "";
            int i = 0;
            while (i < lookup.Length)
            {
                char c = lookup[i];
                if (c == '.' || char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '[')
                {
                    int end = i + 1;
                    bool inStr = false;
                    while (end < lookup.Length && (inStr || lookup[end] != ']'))
                    {
                        if (lookup[end] == '\\' && inStr) end++;
                        else if (lookup[end] == '"') inStr = !inStr;
                        end++;
                    }
                    string inner = lookup.Substring(i + 1, end - i - 1).Trim();
                    if (inner.StartsWith("\"")) segs.Add(new Seg { Key = Unescape(inner.Substring(1, inner.Length - 2)) });
                    else if (int.TryParse(inner, NumberStyles.Integer, sInv, out int index)) segs.Add(new Seg { Index = index, Name = null });
                    else segs.Add(new Seg { Key = inner });
                    i = end + 1;
                    continue;
                }
                int start = i;
                while (i < lookup.Length && lookup[i] != '.' && lookup[i] != '[') i++;
                segs.Add(new Seg { Name = lookup.Substring(start, i - start).Trim() });
            }
            return segs;
        }

        /// <summary>Unescapes \n \t \r \\ and \"; other backslashes are kept.</summary>
        internal static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    if (n == 'n') sb.Append('\n');
                    else if (n == 't') sb.Append('\t');
                    else if (n == 'r') sb.Append('\r');
                    else if (n == '\\' || n == '"') sb.Append(n);
                    else sb.Append('\\').Append(n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Sub-property by name (also aliases and "Attributes"), or null.</summary>
        internal PropertyObject Child(string name)
        {
            foreach (var s in mSubs)
            {
                if (string.Equals(s.mName, name, StringComparison.OrdinalIgnoreCase)) return s;
            }
            if (mAliases != null && mAliases.TryGetValue(name, out var a)) return a;
            if (string.Equals(name, "Attributes", StringComparison.OrdinalIgnoreCase)) return Attributes;
            return null;
        }

        /// <summary>Element of an array by (possibly multi-dimensional) indices.</summary>
        internal PropertyObject Element(IList<int> idx)
        {
            if (!IsArray || idx.Count != mLower.Length) throw Error("Array index '" + string.Join(",", idx) + "' does not fit '" + mName + "'.");
            int offset = 0;
            for (int d = 0; d < idx.Count; d++)
            {
                int len = mUpper[d] - mLower[d] + 1;
                if (idx[d] < mLower[d] || idx[d] > mUpper[d]) throw Error("Array index [" + idx[d] + "] out of range in '" + mName + "'.");
                offset = offset * len + (idx[d] - mLower[d]);
            }
            return mSubs[offset];
        }

        /// <summary>Walks the lookup; creates missing containers (and the leaf as leafType) when create is set.</summary>
        internal PropertyObject Find(string lookup, bool create, PropertyValueTypes leafType = PropertyValueTypes.PropValType_Container)
        {
            var segs = Parse(lookup);
            PropertyObject o = this;
            for (int i = 0; i < segs.Count; i++)
            {
                Seg s = segs[i];
                if (s.Name != null)
                {
                    PropertyObject c = o.Child(s.Name);
                    if (c == null)
                    {
                        if (!create || o.IsArray) return null;
                        c = new PropertyObject(i == segs.Count - 1 ? leafType : PropertyValueTypes.PropValType_Container, s.Name) { mParent = o };
                        o.mSubs.Add(c);
                    }
                    o = c;
                }
                else if (s.Key != null)
                {
                    o = o.mSubs.FirstOrDefault(x => x.mName == s.Key);
                    if (o == null) return null;
                }
                else
                {
                    var idx = new List<int>();
                    while (i < segs.Count && segs[i].Name == null && segs[i].Key == null && o.IsArray && idx.Count < o.mLower.Length) idx.Add(segs[i++].Index);
                    i--;
                    o = o.Element(idx);
                }
            }
            return o;
        }

        internal PropertyObject Get(string lookup)
        {
            PropertyObject o = Find(lookup, false);
            if (o == null) throw Error("Unknown variable or property name '" + lookup + "'.");
            return o;
        }

        PropertyObject GetForSet(string lookup, int options, PropertyValueTypes leafType) =>
            (options & SetOnlyIfDoesNotExist) != 0 && Find(lookup, false) != null ? new PropertyObject(leafType)
            : (options & InsertIfMissing) != 0 ? Find(lookup, true, leafType) : Get(lookup);

        /// <summary>True when the lookup names an existing property.</summary>
        public bool Exists(string lookupString, int options)
        {
            try { return Find(lookupString, false) != null; }
            catch (COMException) { return false; }
        }

        /// <summary>Property object at the lookup.</summary>
        public PropertyObject GetPropertyObject(string lookupString, int options) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_Container);

        /// <summary>Number of sub-properties of the object at the lookup.</summary>
        public int GetNumSubProperties(string lookupString) => Get(lookupString).mSubs.Count;

        /// <summary>The index-th sub-property of the object at the lookup.</summary>
        public PropertyObject GetNthSubProperty(string lookupString, int index, int options) => Get(lookupString).mSubs[index];

        /// <summary>Inserts subProperty under the object at lookupString, at index.</summary>
        public void InsertSubProperty(string lookupString, int options, int index, PropertyObject subProperty)
        {
            PropertyObject target = GetForSet(lookupString, options, PropertyValueTypes.PropValType_Container);
            if (target.mSubs.Any(x => string.Equals(x.mName, subProperty.mName, StringComparison.OrdinalIgnoreCase)))
            {
                throw Error("Property '" + subProperty.mName + "' already exists in '" + target.mName + "'.");
            }
            subProperty.mParent = target;
            target.mSubs.Insert(Math.Max(0, Math.Min(index, target.mSubs.Count)), subProperty);
        }

        /// <summary>Deletes the property at the lookup from its parent.</summary>
        public void DeleteSubProperty(string lookupString, int options)
        {
            PropertyObject o = Get(lookupString);
            o.mParent?.mSubs.Remove(o);
            o.mParent = null;
        }

        /// <summary>Deep copy; newName empty keeps the name.</summary>
        public PropertyObject Clone(string newName, int options)
        {
            var c = (PropertyObject)MemberwiseClone();
            c.mParent = null;
            c.mOwner = null;
            c.mAliases = null;
            if (!string.IsNullOrEmpty(newName)) c.mName = newName;
            c.mSubs = mSubs.Select(s => { var x = s.Clone("", 0); x.mParent = c; return x; }).ToList();
            c.mElementProto = mElementProto?.Clone("", 0);
            c.mLower = (int[])mLower?.Clone();
            c.mUpper = (int[])mUpper?.Clone();
            if (mAttributes != null) { c.mAttributes = mAttributes.Clone("", 0); c.mAttributes.mParent = c; }
            return c;
        }

        #endregion

        #region Values

        internal void CheckScalar(PropertyValueTypes t)
        {
            if (mValueType == PropertyValueTypes.PropValType_Container || IsArray || mValueType == PropertyValueTypes.PropValType_Reference)
            {
                throw Error("Type mismatch: '" + mName + "' is a " + mValueType + ", not a " + t + ".");
            }
        }

        /// <summary>
        /// Here a string or boolean property reads as a number, and strings are parsed with the
        /// invariant culture. TestStand's GetValNumber instead raises a type mismatch for such a
        /// property.
        /// </summary>
        internal double NumberValue()
        {
            if (mValue is bool b) return b ? 1 : 0;
            if (mValue is string s) return double.Parse(s, sInv);
            if (mValueType == PropertyValueTypes.PropValType_Container || IsArray) CheckScalar(PropertyValueTypes.PropValType_Number);
            return Convert.ToDouble(mValue, sInv);
        }

        internal string StringValue()
        {
            if (mValue is bool b) return b ? "True" : "False";
            if (mValue is double d) return d.ToString("R", sInv);
            if (mValue == null && mValueType != PropertyValueTypes.PropValType_String) CheckScalar(PropertyValueTypes.PropValType_String);
            return Convert.ToString(mValue, sInv) ?? "";
        }

        internal void SetNumber(object v)
        {
            if (mValueType == PropertyValueTypes.PropValType_String) { mValue = Convert.ToString(v, sInv); return; }
            if (mValueType == PropertyValueTypes.PropValType_Boolean) { mValue = Convert.ToDouble(v, sInv) != 0; return; }
            CheckScalar(PropertyValueTypes.PropValType_Number);
            mValue = mRep == PropertyRepresentations.PropRep_Int64 ? Convert.ToInt64(v, sInv) :
                     mRep == PropertyRepresentations.PropRep_UInteger64 ? (object)Convert.ToUInt64(v, sInv) : Convert.ToDouble(v, sInv);
        }

        internal void SetString(string v)
        {
            if (mValueType == PropertyValueTypes.PropValType_String) { mValue = v ?? ""; return; }
            if (mValueType == PropertyValueTypes.PropValType_Boolean) { mValue = bool.Parse(v); return; }
            SetNumber(mRep == PropertyRepresentations.PropRep_Int64 ? long.Parse(v, sInv) : mRep == PropertyRepresentations.PropRep_UInteger64 ? (object)ulong.Parse(v, sInv) : double.Parse(v, sInv));
        }

        internal void SetBoolean(bool v)
        {
            if (mValueType == PropertyValueTypes.PropValType_Boolean) mValue = v;
            else if (mValueType == PropertyValueTypes.PropValType_String) mValue = v ? "True" : "False";
            else SetNumber(v ? 1 : 0);
        }

        /// <summary>Numeric value (as double).</summary>
        public double GetValNumber(string lookupString, int options) => Get(lookupString).NumberValue();
        /// <summary>Sets a numeric value (creates a Number when InsertIfMissing).</summary>
        public void SetValNumber(string lookupString, int options, double newValue) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_Number).SetNumber(newValue);
        /// <summary>64-bit integer value.</summary>
        public long GetValInteger64(string lookupString, int options) { var o = Get(lookupString); return o.mValue is long l ? l : o.mValue is ulong u ? (long)u : (long)o.NumberValue(); }
        /// <summary>Sets a 64-bit integer value.</summary>
        public void SetValInteger64(string lookupString, int options, long newValue) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_Number).SetNumber(newValue);
        /// <summary>Unsigned 64-bit integer value.</summary>
        public ulong GetValUnsignedInteger64(string lookupString, int options) { var o = Get(lookupString); return o.mValue is ulong u ? u : o.mValue is long l ? (ulong)l : (ulong)o.NumberValue(); }
        /// <summary>Sets an unsigned 64-bit integer value.</summary>
        public void SetValUnsignedInteger64(string lookupString, int options, ulong newValue) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_Number).SetNumber(newValue);
        /// <summary>String value (numbers and booleans are formatted).</summary>
        public string GetValString(string lookupString, int options)
        {
            PropertyObject o = Get(lookupString);
            bool quiet = (options & (int)PropertyOptions.QuietInvalidType) != 0 && (o.IsArray || o.mValueType == PropertyValueTypes.PropValType_Container || o.mValueType == PropertyValueTypes.PropValType_Reference);
            return quiet ? "" : o.StringValue();
        }

        /// <summary>Enumerations are not modelled: no property holds an invalid enumerator, so always true.</summary>
        public bool EnumIsValid() => true;
        /// <summary>Sets a string value (creates a String when InsertIfMissing).</summary>
        public void SetValString(string lookupString, int options, string newValue) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_String).SetString(newValue);
        /// <summary>Boolean value.</summary>
        public bool GetValBoolean(string lookupString, int options) { var o = Get(lookupString); return o.mValue is bool b ? b : o.mValue is string s ? bool.Parse(s) : o.NumberValue() != 0; }
        /// <summary>Sets a boolean value (creates a Boolean when InsertIfMissing).</summary>
        public void SetValBoolean(string lookupString, int options, bool newValue) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_Boolean).SetBoolean(newValue);
        /// <summary>Object held by a reference property.</summary>
        public object GetValInterface(string lookupString, int options) => Get(lookupString).mValue;
        /// <summary>Sets the object held by a reference property (creates a Reference when InsertIfMissing).</summary>
        public void SetValInterface(string lookupString, int options, object newValue) => GetForSet(lookupString, options, PropertyValueTypes.PropValType_Reference).mValue = newValue;
        /// <summary>Same as SetValInterface.</summary>
        public void SetValIDispatch(string lookupString, int options, object newValue) => SetValInterface(lookupString, options, newValue);

        /// <summary>Value as a .NET value: scalars boxed, arrays of scalars as .NET arrays (one dimension per array dimension).</summary>
        public object GetValVariant(string lookupString, int options)
        {
            PropertyObject o = Get(lookupString);
            if (!o.IsArray) return o.mValueType == PropertyValueTypes.PropValType_Container ? throw Error("Cannot get container '" + o.mName + "' as a value.") : o.mValue;
            PropertyValueTypes et = o.mElementProto.mValueType;
            System.Type t = et == PropertyValueTypes.PropValType_String ? typeof(string) : et == PropertyValueTypes.PropValType_Boolean ? typeof(bool) :
                et == PropertyValueTypes.PropValType_Number ? (o.mElementProto.mRep == PropertyRepresentations.PropRep_Int64 ? typeof(long) :
                o.mElementProto.mRep == PropertyRepresentations.PropRep_UInteger64 ? typeof(ulong) : typeof(double)) : typeof(object);
            int[] lengths = o.mLower.Select((l, d) => o.mUpper[d] - l + 1).ToArray();
            Array a = Array.CreateInstance(t, lengths);
            var idx = new int[lengths.Length];
            for (int k = 0; k < o.mSubs.Count; k++)
            {
                int rest = k;
                for (int d = lengths.Length - 1; d >= 0; d--) { idx[d] = rest % lengths[d]; rest /= lengths[d]; }
                a.SetValue(t == typeof(object) ? o.mSubs[k].mValue : Convert.ChangeType(o.mSubs[k].mValue, t, sInv), idx);
            }
            return a;
        }

        /// <summary>Sets a value from a .NET value; an array resizes the target array to its shape (lower bounds kept).</summary>
        public void SetValVariant(string lookupString, int options, object newValue)
        {
            if (newValue is Array a && !(newValue is string))
            {
                PropertyObject o = Find(lookupString, false);
                if (o == null && (options & InsertIfMissing) != 0)
                {
                    System.Type et = a.GetType().GetElementType();
                    var proto = new PropertyObject(et == typeof(string) ? PropertyValueTypes.PropValType_String : et == typeof(bool) ? PropertyValueTypes.PropValType_Boolean : PropertyValueTypes.PropValType_Number);
                    var segs = lookupString.Split('.');
                    o = NewArray(proto, segs[segs.Length - 1]);
                    InsertSubProperty(string.Join(".", segs.Take(segs.Length - 1)), InsertIfMissing, int.MaxValue, o);
                }
                else if (o == null) Get(lookupString);
                if (!o.IsArray) throw Error("'" + o.mName + "' is not an array.");
                int rank = a.Rank;
                int[] lower = Enumerable.Range(0, rank).Select(d => d < o.mLower.Length ? o.mLower[d] : 0).ToArray();
                o.SetBounds(lower, Enumerable.Range(0, rank).Select(d => lower[d] + a.GetLength(d) - 1).ToArray());
                int k = 0;
                foreach (object v in a) o.mSubs[k++].SetVariant(v);
            }
            else GetForSet(lookupString, options, newValue is string ? PropertyValueTypes.PropValType_String : newValue is bool ? PropertyValueTypes.PropValType_Boolean :
                newValue == null || newValue.GetType().IsPrimitive ? PropertyValueTypes.PropValType_Number : PropertyValueTypes.PropValType_Reference).SetVariant(newValue);
        }

        internal void SetVariant(object v)
        {
            if (mValueType == PropertyValueTypes.PropValType_Reference) mValue = v;
            else if (v is string s) SetString(s);
            else if (v is bool b) SetBoolean(b);
            else SetNumber(v);
        }

        #endregion

        #region Arrays

        /// <summary>Number of elements of the array.</summary>
        public int GetNumElements() => IsArray ? mSubs.Count : throw Error("'" + mName + "' is not an array.");

        /// <summary>Makes the array one-dimensional with numElements elements (lower bound kept).</summary>
        public void SetNumElements(int numElements, int options = 0) => SetBounds(new[] { GetNumElements() >= 0 ? mLower[0] : 0 }, new[] { mLower[0] + numElements - 1 });

        /// <summary>Sets the bounds; elements are kept in flat order, new ones are copies of the element prototype.</summary>
        internal void SetBounds(int[] lower, int[] upper)
        {
            if (!IsArray) throw Error("'" + mName + "' is not an array.");
            int count = 1;
            for (int d = 0; d < lower.Length; d++) count *= Math.Max(0, upper[d] - lower[d] + 1);
            while (mSubs.Count > count) mSubs.RemoveAt(mSubs.Count - 1);
            while (mSubs.Count < count) { var e = mElementProto.Clone("", 0); e.mName = ""; e.mParent = this; mSubs.Add(e); }
            mLower = lower;
            mUpper = upper;
        }

        /// <summary>Inserts count new elements at index (one-dimensional arrays).</summary>
        public void InsertElements(int index, int count, int options)
        {
            for (int k = 0; k < count; k++) { var e = mElementProto.Clone("", 0); e.mParent = this; mSubs.Insert(index, e); }
            mUpper = new[] { mLower[0] + mSubs.Count - 1 };
        }

        /// <summary>Deletes count elements at index (one-dimensional arrays).</summary>
        public void DeleteElements(int index, int count, int options)
        {
            mSubs.RemoveRange(index, count);
            mUpper = new[] { mLower[0] + mSubs.Count - 1 };
        }

        /// <summary>Index string ("[i]" or "[i][j]") of the element at the flat offset.</summary>
        internal string IndexString(int offset)
        {
            var parts = new string[mLower.Length];
            for (int d = mLower.Length - 1; d >= 0; d--)
            {
                int len = mUpper[d] - mLower[d] + 1;
                parts[d] = "[" + (mLower[d] + offset % len) + "]";
                offset /= len;
            }
            return string.Concat(parts);
        }

        /// <summary>Index string of the element at the offset in the array at the lookup.</summary>
        public string GetArrayIndex(string lookupString, int options, int offset) => Get(lookupString).IndexString(offset);

        /// <summary>Element at the flat offset.</summary>
        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options = 0) => IsArray ? mSubs[arrayOffset] : throw Error("'" + mName + "' is not an array.");
        /// <summary>Replaces the element at the flat offset; with InsertIfMissing inserts it there (one-dimensional arrays).</summary>
        public void SetPropertyObjectByOffset(int arrayOffset, int options, PropertyObject newValue)
        {
            newValue.mParent = this;
            if ((options & InsertIfMissing) == 0) { mSubs[arrayOffset] = newValue; return; }
            mSubs.Insert(arrayOffset, newValue);
            mUpper = new[] { mLower[0] + mSubs.Count - 1 };
        }
        /// <summary>String value of the element at the offset.</summary>
        public string GetValStringByOffset(int arrayOffset, int options) => GetPropertyObjectByOffset(arrayOffset).StringValue();
        /// <summary>Sets the string value of the element at the offset.</summary>
        public void SetValStringByOffset(int arrayOffset, int options, string newValue) => GetPropertyObjectByOffset(arrayOffset).SetString(newValue);

        #endregion

        #region Other spellings of the option argument

        /// <summary>Same as the overload with int options.</summary>
        public bool Exists(string lookupString, PropertySearchOptions options) => Exists(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public PropertyObject GetPropertyObject(string lookupString) => GetPropertyObject(lookupString, 0);
        /// <summary>Same as the overload with int options.</summary>
        public PropertyObject GetPropertyObject(string lookupString, PropertySearchOptions options) => GetPropertyObject(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public PropertyObject GetPropertyObject(string lookupString, PropOption options) => GetPropertyObject(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, PropertySearchOptions options) => GetPropertyObjectByOffset(arrayOffset, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, PropOption options) => GetPropertyObjectByOffset(arrayOffset, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public int GetFlags(string lookupString, PropertySearchOptions options) => GetFlags(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetFlags(string lookupString, PropertySearchOptions options, int flags) => SetFlags(lookupString, (int)options, flags);
        /// <summary>Same as the overload with int options.</summary>
        public double GetValNumber(string lookupString, PropertySearchOptions options) => GetValNumber(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValNumber(string lookupString, PropertySearchOptions options, double newValue) => SetValNumber(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public long GetValInteger64(string lookupString, PropertySearchOptions options) => GetValInteger64(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValInteger64(string lookupString, PropertySearchOptions options, long newValue) => SetValInteger64(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public ulong GetValUnsignedInteger64(string lookupString, PropertySearchOptions options) => GetValUnsignedInteger64(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValUnsignedInteger64(string lookupString, PropertySearchOptions options, ulong newValue) => SetValUnsignedInteger64(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public string GetValString(string lookupString) => GetValString(lookupString, 0);
        /// <summary>Same as the overload with int options.</summary>
        public string GetValString(string lookupString, PropertySearchOptions options) => GetValString(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public string GetValString(string lookupString, PropOption options) => GetValString(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValString(string lookupString, PropertySearchOptions options, string newValue) => SetValString(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValString(string lookupString, PropOption options, string newValue) => SetValString(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public bool GetValBoolean(string lookupString, PropertySearchOptions options) => GetValBoolean(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public bool GetValBoolean(string lookupString, PropOption options) => GetValBoolean(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValBoolean(string lookupString, PropertySearchOptions options, bool newValue) => SetValBoolean(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValBoolean(string lookupString, PropOption options, bool newValue) => SetValBoolean(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public object GetValVariant(string lookupString) => GetValVariant(lookupString, 0);
        /// <summary>Same as the overload with int options.</summary>
        public object GetValVariant(string lookupString, PropertySearchOptions options) => GetValVariant(lookupString, (int)options);
        /// <summary>Same as the overload with int options.</summary>
        public void SetValVariant(string lookupString, PropertySearchOptions options, object newValue) => SetValVariant(lookupString, (int)options, newValue);
        /// <summary>Same as the overload with int options.</summary>
        public void InsertSubProperty(string lookupString, PropOption options, int index, PropertyObject subProperty) => InsertSubProperty(lookupString, (int)options, index, subProperty);
        /// <summary>Same as the overload with int options.</summary>
        public void DeleteElements(int index, int count, PropOption options) => DeleteElements(index, count, (int)options);

        #endregion

        #region Undo support

        /// <summary>Deep comparison of type, value, flags, bounds, sub-properties and attributes.</summary>
        internal bool SameAs(PropertyObject o)
        {
            if (o == null || mName != o.mName || mValueType != o.mValueType || mTypeName != o.mTypeName || mRep != o.mRep || mFlags != o.mFlags ||
                !Equals(mValue, o.mValue) || mSubs.Count != o.mSubs.Count || (mUpper != null && !mUpper.SequenceEqual(o.mUpper)) ||
                (mAttributes == null) != (o.mAttributes == null) || (mAttributes != null && !mAttributes.SameAs(o.mAttributes)))
            {
                return false;
            }
            for (int i = 0; i < mSubs.Count; i++) if (!mSubs[i].SameAs(o.mSubs[i])) return false;
            return true;
        }

        /// <summary>Puts this object back to the state of snapshot, reusing the existing sub-objects where names match.</summary>
        internal void RestoreFrom(PropertyObject snapshot)
        {
            mName = snapshot.mName; mValueType = snapshot.mValueType; mTypeName = snapshot.mTypeName; mRep = snapshot.mRep;
            mValue = snapshot.mValue; mFlags = snapshot.mFlags;
            mElementProto = snapshot.mElementProto?.Clone("", 0);
            mLower = (int[])snapshot.mLower?.Clone(); mUpper = (int[])snapshot.mUpper?.Clone();
            var old = mSubs;
            mSubs = new List<PropertyObject>();
            for (int i = 0; i < snapshot.mSubs.Count; i++)
            {
                PropertyObject s = snapshot.mSubs[i];
                PropertyObject existing = IsArray ? (i < old.Count ? old[i] : null) : old.FirstOrDefault(x => x.mName == s.mName);
                if (existing != null) existing.RestoreFrom(s); else existing = s.Clone("", 0);
                existing.mParent = this;
                mSubs.Add(existing);
            }
            if (snapshot.mAttributes == null) mAttributes = null;
            else Attributes.RestoreFrom(snapshot.mAttributes);
        }

        #endregion

        #region Evaluation

        /// <summary>Evaluates an expression whose lookups are relative to this object; returns the result as a property object.
        /// evaluationOptions 0x8 (ConvertResultToString) makes the result a string.</summary>
        public PropertyObject EvaluateEx(string expressionString, int evaluationOptions)
        {
            object r = new Evaluator(this, expressionString).Run();
            if (r is PropertyObject po && (po.mValueType == PropertyValueTypes.PropValType_Container || po.IsArray || po.mValueType == PropertyValueTypes.PropValType_Reference)) return po;
            if (r is PropertyObject p) r = p.mValue is long || p.mValue is ulong ? Convert.ToDouble(p.mValue, sInv) : p.mValue;
            if ((evaluationOptions & (int)EvalOptions.kEvalOptions_ConvertResultToString) != 0) r = Evaluator.AsString(r);
            var result = new PropertyObject(r is string ? PropertyValueTypes.PropValType_String : r is bool ? PropertyValueTypes.PropValType_Boolean : PropertyValueTypes.PropValType_Number);
            result.SetVariant(r);
            return result;
        }

        /// <summary>Recursive-descent evaluator: literals, lookups (X.Name gives the name when X has no Name property),
        /// ! - * / % + - comparisons == != && || and parentheses.</summary>
        class Evaluator
        {
            readonly PropertyObject mRoot;
            readonly string mText;
            int mPos;

            internal Evaluator(PropertyObject root, string text) { mRoot = root; mText = text ?? ""; }

            internal object Run()
            {
                object r = Or();
                Skip();
                if (mPos < mText.Length) throw Error("Unexpected '" + mText.Substring(mPos) + "' in expression '" + mText + "'.");
                return r;
            }

            void Skip() { while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos])) mPos++; }

            bool Eat(string op)
            {
                Skip();
                if (string.CompareOrdinal(mText, mPos, op, 0, op.Length) != 0) return false;
                if ((op == "<" || op == ">" || op == "!" || op == "=") && mPos + 1 < mText.Length && mText[mPos + 1] == '=') return false;
                mPos += op.Length;
                return true;
            }

            static object Val(object v) => v is PropertyObject p ? (p.mValue is long || p.mValue is ulong ? Convert.ToDouble(p.mValue, sInv) : p.mValue) : v;
            internal static string AsString(object v) { v = Val(v); return v is bool b ? (b ? "True" : "False") : v is double d ? d.ToString("R", sInv) : Convert.ToString(v, sInv); }
            static double Num(object v) { v = Val(v); return v is bool b ? (b ? 1 : 0) : v is string s ? double.Parse(s, sInv) : Convert.ToDouble(v, sInv); }
            static bool Bool(object v) { v = Val(v); return v is bool b ? b : v is string s ? bool.Parse(s) : Num(v) != 0; }

            object Or() { object l = And(); while (Eat("||")) { bool lb = Bool(l); object r = And(); l = lb || Bool(r); } return l; }
            object And() { object l = Equality(); while (Eat("&&")) { bool lb = Bool(l); object r = Equality(); l = lb && Bool(r); } return l; }

            object Equality()
            {
                object l = Relational();
                while (true)
                {
                    bool eq = Eat("=="), ne = !eq && Eat("!=");
                    if (!eq && !ne) return l;
                    object r = Relational();
                    object lv = Val(l), rv = Val(r);
                    bool same = lv is string || rv is string ? AsString(lv) == AsString(rv) : lv is bool || rv is bool ? Bool(lv) == Bool(rv) : Num(lv) == Num(rv);
                    l = eq ? same : !same;
                }
            }

            object Relational()
            {
                object l = Additive();
                while (true)
                {
                    string op = Eat("<=") ? "<=" : Eat(">=") ? ">=" : Eat("<") ? "<" : Eat(">") ? ">" : null;
                    if (op == null) return l;
                    object r = Additive();
                    object lv = Val(l), rv = Val(r);
                    int c = lv is string || rv is string ? string.CompareOrdinal(AsString(lv), AsString(rv)) : Num(lv).CompareTo(Num(rv));
                    l = op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
                }
            }

            object Additive()
            {
                object l = Multiplicative();
                while (true)
                {
                    if (Eat("+")) { object r = Multiplicative(); l = Val(l) is string || Val(r) is string ? (object)(AsString(l) + AsString(r)) : Num(l) + Num(r); }
                    else if (Eat("-")) { object r = Multiplicative(); l = Num(l) - Num(r); }
                    else return l;
                }
            }

            object Multiplicative()
            {
                object l = Unary();
                while (true)
                {
                    if (Eat("*")) l = Num(l) * Num(Unary());
                    else if (Eat("/")) l = Num(l) / Num(Unary());
                    else if (Eat("%")) l = Num(l) % Num(Unary());
                    else return l;
                }
            }

            object Unary()
            {
                if (Eat("!")) return !Bool(Unary());
                if (Eat("-")) return -Num(Unary());
                return Primary();
            }

            /// <summary>
            /// Only literals, lookups and parenthesised expressions are parsed here. TestStand
            /// expressions also accept function calls such as Str or Len, and the ?: and assignment
            /// operators; any of these throws an error in this stub.
            /// </summary>
            object Primary()
            {
                Skip();
                if (mPos >= mText.Length) throw Error("Unexpected end of expression '" + mText + "'.");
                char c = mText[mPos];
                if (Eat("("))
                {
                    object v = Or();
                    if (!Eat(")")) throw Error("Expected ')' in expression '" + mText + "'.");
                    return v;
                }
                if (c == '"') return StringLiteral();
                if (char.IsDigit(c) || (c == '.' && mPos + 1 < mText.Length && char.IsDigit(mText[mPos + 1])))
                {
                    int start = mPos;
                    if (mText.Length > mPos + 1 && c == '0' && (mText[mPos + 1] == 'x' || mText[mPos + 1] == 'X'))
                    {
                        mPos += 2;
                        while (mPos < mText.Length && Uri.IsHexDigit(mText[mPos])) mPos++;
                        return (double)Convert.ToInt64(mText.Substring(start + 2, mPos - start - 2), 16);
                    }
                    while (mPos < mText.Length && (char.IsDigit(mText[mPos]) || mText[mPos] == '.' ||
                        ((mText[mPos] == 'e' || mText[mPos] == 'E') && mPos + 1 < mText.Length) ||
                        ((mText[mPos] == '+' || mText[mPos] == '-') && (mText[mPos - 1] == 'e' || mText[mPos - 1] == 'E')))) mPos++;
                    return double.Parse(mText.Substring(start, mPos - start), sInv);
                }
                if (char.IsLetter(c) || c == '_') return Lookup();
                throw Error("Unexpected '" + c + "' in expression '" + mText + "'.");
            }

            string StringLiteral()
            {
                int start = ++mPos;
                while (mPos < mText.Length && mText[mPos] != '"') mPos += mText[mPos] == '\\' ? 2 : 1;
                string s = Unescape(mText.Substring(start, mPos - start));
                mPos++;
                return s;
            }

            string Identifier()
            {
                Skip();
                int start = mPos;
                while (mPos < mText.Length && (char.IsLetterOrDigit(mText[mPos]) || mText[mPos] == '_')) mPos++;
                return mText.Substring(start, mPos - start);
            }

            object Lookup()
            {
                string name = Identifier();
                if (string.Equals(name, "True", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(name, "False", StringComparison.OrdinalIgnoreCase)) return false;
                PropertyObject o = mRoot.Child(name) ?? throw Error("Unknown variable or property name '" + name + "'.");
                while (true)
                {
                    if (Eat("."))
                    {
                        string n = Identifier();
                        PropertyObject c = o.Child(n);
                        if (c == null && string.Equals(n, "Name", StringComparison.OrdinalIgnoreCase)) return o.mName;
                        o = c ?? throw Error("Unknown variable or property name '" + n + "'.");
                    }
                    else if (Eat("["))
                    {
                        var idx = new List<int>();
                        object k;
                        do
                        {
                            k = Val(Or());
                            if (!Eat("]")) throw Error("Expected ']' in expression '" + mText + "'.");
                            if (k is string) break;
                            idx.Add((int)Num(k));
                        } while (o.IsArray && idx.Count < o.mLower.Length && Eat("["));
                        o = k is string key ? o.mSubs.FirstOrDefault(x => x.mName == key) ?? throw Error("Unknown element '" + key + "'.") : o.Element(idx);
                    }
                    else return o;
                }
            }
        }

        #endregion
    }

    /// <summary>Type of a property object (a view on the object, so Representation and bounds can be changed through it).</summary>
    public class PropertyObjectType
    {
        readonly PropertyObject mObject;

        internal PropertyObjectType(PropertyObject propertyObject) { mObject = propertyObject; }

        /// <summary>Value type.</summary>
        public PropertyValueTypes ValueType => mObject.mValueType;
        /// <summary>Named type, or "".</summary>
        public string TypeName => mObject.mTypeName;
        /// <summary>Type of the elements of an array.</summary>
        public PropertyObjectType ElementType => mObject.mElementProto?.Type;
        /// <summary>Bounds of an array.</summary>
        public ArrayDimensions ArrayDimensions => new ArrayDimensions(mObject);

        /// <summary>Representation of a number; set on an array of numbers, that of its elements. Setting it converts the values.</summary>
        public PropertyRepresentations Representation
        {
            get => mObject.mRep;
            set
            {
                if (mObject.IsArray)
                {
                    mObject.mElementProto.Type.Representation = value;
                    mObject.mSubs.ForEach(element => element.Type.Representation = value);
                    return;
                }
                if (mObject.mRep == value) return;
                object v = mObject.mValue;
                mObject.mRep = value;
                if (v != null && mObject.mValueType == PropertyValueTypes.PropValType_Number) mObject.SetNumber(v);
            }
        }
    }

    /// <summary>Bounds of an array property.</summary>
    public class ArrayDimensions
    {
        readonly PropertyObject mObject;

        internal ArrayDimensions(PropertyObject propertyObject) { mObject = propertyObject; }

        /// <summary>Lower bounds, e.g. "[0]" or "[0][0]".</summary>
        public string LowerBoundsString => string.Concat(mObject.mLower.Select(b => "[" + b + "]"));
        /// <summary>Upper bounds, e.g. "[2]" or "[2][3]".</summary>
        public string UpperBoundsString => string.Concat(mObject.mUpper.Select(b => "[" + b + "]"));

        /// <summary>Resizes the array to the bounds.</summary>
        public void SetBoundsByStrings(string lower, string upper) => mObject.SetBounds(ParseBounds(lower), ParseBounds(upper));

        internal static int[] ParseBounds(string bounds) =>
            (bounds ?? "").Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
    }
}
