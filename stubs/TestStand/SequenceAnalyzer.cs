// Stand-in for TestStand's Sequence Analyzer (NationalInstruments.TestStand.Interop.SequenceAnalyzer(.Implementation)):
// the analysis context a rule is called with for one object, its utilities (expressions are checked by evaluating them
// with the stand-in engine's evaluator in the edit context), rule configurations, and the messages reported, which are
// collected in memory. Also the engine API part the analyzer takes: EvaluationTypes and APILocations.
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>Where the analyzer is looking at an expression from (not used by the stand-in).</summary>
    public enum APILocations { APILocation_None = 0 }

    /// <summary>The value types an expression may evaluate to.</summary>
    public class EvaluationTypes
    {
        internal EvaluationTypes(int validTypesMask) { ValidTypesMask = validTypesMask; }

        /// <summary>Mask of the valid types: 0x1 numbers, 0x2 booleans, 0x4 strings.</summary>
        internal int ValidTypesMask { get; }

        /// <summary>True when a value of the type is valid.</summary>
        internal bool Allows(PropertyValueTypes valueType) =>
            (ValidTypesMask & (valueType == PropertyValueTypes.PropValType_Number || valueType == PropertyValueTypes.PropValType_Enum ? 0x1 :
                valueType == PropertyValueTypes.PropValType_Boolean ? 0x2 : valueType == PropertyValueTypes.PropValType_String ? 0x4 : 0)) != 0;
    }

    public partial class Engine
    {
        /// <summary>Valid expression result types from a mask: 0x1 numbers, 0x2 booleans, 0x4 strings.</summary>
        public EvaluationTypes NewEvaluationTypes(int validTypesMask) => new EvaluationTypes(validTypesMask);
    }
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
    }

    /// <summary>Checks the analyzer offers to rules.</summary>
    public class AnalysisUtilities
    {
        /// <summary>Rule id of the messages about expressions.</summary>
        public const string ExpressionErrorRuleId = "NI_ExpressionError";

        private readonly AnalysisContext mContext;

        internal AnalysisUtilities(AnalysisContext context) { mContext = context; }

        /// <summary>When false, the analyzer does not check the object's expression properties itself (the stand-in never does).</summary>
        public bool AutomaticPropertyCheckingEnabled { get; set; } = true;

        /// <summary>Evaluates the expression in the edit context and reports a message (rule NI_ExpressionError) about
        /// expressionObject when it does not evaluate or its result is not of a valid type. Options and flags are ignored.</summary>
        public void ValidateExpression(string expression, PropertyObject expressionObject, APILocations location, EvaluationTypes validTypes,
            int evaluationOptions, object reserved, int flags)
        {
            if (!mContext.GetRuleConfiguration(ExpressionErrorRuleId).Enabled)
            {
                return;
            }
            string error;
            try
            {
                PropertyValueTypes valueType = mContext.EditContext.AsPropertyObject().EvaluateEx(expression, 0).Type.ValueType;
                error = validTypes.Allows(valueType) ? null : "The expression '" + expression + "' does not evaluate to a valid type.";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            if (error != null)
            {
                // Only the name at the start of the text ties this message to expressionObject,
                // because this stub's NewMessage drops its object argument. TestStand keeps the
                // analyzed object with the message.
                mContext.ReportMessage(mContext.NewMessage(ExpressionErrorRuleId, expressionObject.Name + ": " + error, expressionObject));
            }
        }
    }

    /// <summary>What the analyzer is looking at, and the messages reported.</summary>
    public class AnalysisContext
    {
        /// <summary>Rule configurations by id, made enabled on first use.</summary>
        private readonly Dictionary<string, RuleConfiguration> mRules = new Dictionary<string, RuleConfiguration>();

        /// <summary>Creates a context for the object seen through the edit context.</summary>
        public AnalysisContext(SequenceContext editContext, object analyzedObject)
        {
            EditContext = editContext;
            Object = analyzedObject;
            Utilities = new AnalysisUtilities(this);
        }

        /// <summary>Engine.</summary>
        public Engine Engine => EditContext.Engine;
        /// <summary>Edit-time context.</summary>
        public SequenceContext EditContext { get; }
        /// <summary>Object being analyzed.</summary>
        public object Object { get; }
        /// <summary>Checks offered to the rule.</summary>
        public AnalysisUtilities Utilities { get; }
        /// <summary>Messages reported.</summary>
        public List<AnalysisMessage> Messages { get; } = new List<AnalysisMessage>();

        /// <summary>Configuration of the rule (set Enabled to false to turn the rule off).</summary>
        public RuleConfiguration GetRuleConfiguration(string ruleId) => mRules.TryGetValue(ruleId, out RuleConfiguration r) ? r : (mRules[ruleId] = new RuleConfiguration());
        /// <summary>A new message.</summary>
        public AnalysisMessage NewMessage(string ruleId, string text, object obj) => new AnalysisMessage { RuleId = ruleId, Text = text };
        /// <summary>Reports the message.</summary>
        public void ReportMessage(AnalysisMessage message) => Messages.Add(message);
    }
}

namespace NationalInstruments.TestStand.Interop.SequenceAnalyzer.Implementation
{
    /// <summary>Marks the namespace, which the Property Loader only imports.</summary>
    internal static class NamespaceMarker { }
}
