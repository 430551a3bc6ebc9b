using System.Text;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// Helpers for the strings of the Property Loader options, which hold TestStand expressions: a path is kept as a
    /// string literal expression ("C:\\Limits.csv" in quotes, its backslashes and quotes escaped).
    /// </summary>
    public static class StringUtility
    {
        #region Public Methods

        /// <summary>
        /// Returns the text as a TestStand string literal expression: in double quotes, with backslashes, quotes and line
        /// breaks escaped.
        /// </summary>
        /// <param name="text">The plain text.</param>
        /// <returns>The string literal expression.</returns>
        public static string EscapeString(string text)
        {
            StringBuilder escaped = new StringBuilder("\"");
            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\\\"); break;
                    case '"': escaped.Append("\\\""); break;
                    case '\n': escaped.Append("\\n"); break;
                    case '\r': escaped.Append("\\r"); break;
                    case '\t': escaped.Append("\\t"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.Append('"').ToString();
        }

        /// <summary>
        /// Returns the plain text of a string literal expression made by <see cref="EscapeString"/>; any other text is
        /// returned as it is.
        /// </summary>
        /// <param name="text">The string literal expression.</param>
        /// <returns>The plain text.</returns>
        public static string StripEscapedString(string text)
        {
            if (text == null || text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"')
            {
                return text;
            }
            StringBuilder stripped = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length - 1)
                {
                    char next = text[++i];
                    c = next == 'n' ? '\n' : next == 'r' ? '\r' : next == 't' ? '\t' : next;
                }
                stripped.Append(c);
            }
            return stripped.ToString();
        }

        /// <summary>
        /// Evaluates the expression in the sequence context and returns its value as text; an expression that cannot be
        /// evaluated in the context (one that needs a running execution) is returned as it is.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="sequenceContext">The sequence context to evaluate in.</param>
        /// <returns>The value of the expression as text.</returns>
        public static string EvaluateString(this string expression, SequenceContext sequenceContext)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return string.Empty;
            }
            try
            {
                return sequenceContext.AsPropertyObject().EvaluateEx(expression, (int)EvalOptions.kEvalOptions_ConvertResultToString).GetValString("", 0);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return expression;
            }
        }

        /// <summary>
        /// True when the text is null or empty.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>True when empty.</returns>
        public static bool IsEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        #endregion
    }
}
