// Stand-in for NI's libraries beside the TestStand engine: TSUtils (MiscUtil string and resource helpers),
// TSDotNetUIControls (VariablesViewNet), Win32Interop.TEFwk, and the namespaces Interop.UI, Interop.UI.Ax,
// Interop.SequenceAnalyzer(.Implementation) (the analysis context collects its messages in memory).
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
    /// <summary>Ids of UI control elements.</summary>
    public enum ElementId { ElementId_None = 0 }
}

namespace NationalInstruments.TestStand.Interop.SequenceAnalyzer
{
    /// <summary>Configuration of an analyzer rule.</summary>
    public class RuleConfiguration
    {
        /// <summary>True when the rule is enabled.</summary>
        public bool Enabled { get; set; } = true;
    }

    /// <summary>A message of the analyzer.</summary>
    public class AnalysisMessage
    {
        /// <summary>Rule id.</summary>
        public string RuleId { get; internal set; }
        /// <summary>Text.</summary>
        public string Text { get; internal set; }
        /// <summary>Object the message is about.</summary>
        public object Object { get; internal set; }
    }

    /// <summary>What the analyzer is looking at, and the messages reported.</summary>
    public class AnalysisContext
    {
        /// <summary>Creates a context for the object seen through the edit context.</summary>
        public AnalysisContext(Engine engine, SequenceContext editContext, object analyzedObject)
        {
            Engine = engine;
            EditContext = editContext;
            Object = analyzedObject;
        }

        /// <summary>Engine.</summary>
        public Engine Engine { get; }
        /// <summary>Edit-time context.</summary>
        public SequenceContext EditContext { get; }
        /// <summary>Object being analyzed.</summary>
        public object Object { get; }
        /// <summary>Rule configurations by id (a rule not listed is enabled).</summary>
        public Dictionary<string, RuleConfiguration> Rules { get; } = new Dictionary<string, RuleConfiguration>();
        /// <summary>Messages reported.</summary>
        public List<AnalysisMessage> Messages { get; } = new List<AnalysisMessage>();

        /// <summary>Configuration of the rule.</summary>
        public RuleConfiguration GetRuleConfiguration(string ruleId) => Rules.TryGetValue(ruleId, out RuleConfiguration r) ? r : (Rules[ruleId] = new RuleConfiguration());
        /// <summary>A new message.</summary>
        public AnalysisMessage NewMessage(string ruleId, string text, object obj) => new AnalysisMessage { RuleId = ruleId, Text = text, Object = obj };
        /// <summary>Reports the message.</summary>
        public void ReportMessage(AnalysisMessage message) => Messages.Add(message);
    }
}

namespace NationalInstruments.TestStand.Interop.SequenceAnalyzer.Implementation
{
    /// <summary>Severity of analyzer messages.</summary>
    public enum MessageSeverity { Error = 0, Warning = 1 }
}
