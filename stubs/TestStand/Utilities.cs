// Stand-in for NI's libraries beside the TestStand engine: TSUtils (MiscUtil string and resource helpers),
// TSDotNetUIControls (VariablesViewNet), Win32Interop.TEFwk, and the namespaces Interop.UI, Interop.UI.Ax.
// The Sequence Analyzer's stand-in is in SequenceAnalyzer.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    /// <summary>String and resource helpers.</summary>
    public static class MiscUtil
    {
        /// <summary>Case-insensitive equality (also usable as an extension on string).</summary>
        public static bool StringEqualsIgnoreCase(this string first, string second) => string.Equals(first, second, StringComparison.OrdinalIgnoreCase);

        /// <summary>Case-insensitive Contains.</summary>
        public static bool StringContainsIgnoreCase(string text, string part) => text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>Replaces every occurrence of oldValue, ignoring case.</summary>
        public static string StringReplaceIgnoreCase(string text, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)) return text;
            var sb = new System.Text.StringBuilder();
            int start = 0, found;
            while ((found = text.IndexOf(oldValue, start, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                sb.Append(text, start, found - start).Append(newValue);
                start = found + oldValue.Length;
            }
            return sb.Append(text, start, text.Length - start).ToString();
        }

        /// <summary>True for null or "".</summary>
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);

        /// <summary>Integer as text (with group separators when useSeparators).</summary>
        public static string IntToString(int value, bool useSeparators = false) => value.ToString(useSeparators ? "N0" : "D", CultureInfo.CurrentCulture);

        /// <summary>Resource string of the engine's string files.</summary>
        public static string RString(Engine engine, string category, string symbol) => engine.RString(category, symbol);

        /// <summary>Resource string with {0}.. placeholders filled.</summary>
        public static string RStringFormat(Engine engine, string category, string symbol, params object[] args) =>
            string.Format(CultureInfo.CurrentCulture, engine.RString(category, symbol), args ?? new object[0]);
    }
}

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    /// <summary>Helpers of the variables view.</summary>
    public static class VariablesViewNet
    {
        /// <summary>True when the reference property holds a property object.</summary>
        public static bool ReferenceValueIsPropertyObject(PropertyObject propertyObject) =>
            propertyObject != null && propertyObject.Type.ValueType == PropertyValueTypes.PropValType_Reference && propertyObject.GetValInterface("", 0) is PropertyObject;
    }
}

namespace Win32Interop
{
    /// <summary>TestStand framework build information.</summary>
    public static class TEFwk
    {
        /// <summary>Never a development build.</summary>
        public static bool IsDevBuild() => false;
    }
}

namespace NationalInstruments.TestStand.Interop.UI
{
    /// <summary>Kinds of text in UI controls.</summary>
    public enum TextTypes { TextType_Default = 0 }
}

namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    /// <summary>Keeps the namespace, which the code only imports (DragonNet.ElementId is the element id).</summary>
    internal enum AxPlaceholder { None = 0 }
}
