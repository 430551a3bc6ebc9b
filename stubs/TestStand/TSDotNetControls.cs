// Stand-in for NI's NationalInstruments.TestStand.TSDotNetControls (TestStand's .NET edit controls): ExprTextBoxEx, an
// editable text box for an expression with a drop-down of suggested expressions, its style argument types, and the
// property panel input windows VariableTextInputWindowEx, VariableComboBoxInputWindowEx (DragonNet's windows) and
// VariableExpressionTextInputWindowEx (DragonNet's expression window editing in an ExprTextBoxEx).
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using DragonNet;

namespace NationalInstruments.TestStand.TSDotNetControls
{
    /// <summary>Styles of an expression edit box.</summary>
    public enum ExpressionEditStyles
    {
        /// <summary>A text box with a drop-down of suggested expressions.</summary>
        ExpressionEditStyle_EditCombo = 1
    }

    /// <summary>How an input window edits an expression.</summary>
    public class TIWExpressionEditArgs
    {
        /// <summary>Creates the arguments.</summary>
        /// <param name="context">Object the expression is evaluated against (not used by this stand-in).</param>
        /// <param name="style">Edit box style.</param>
        /// <param name="readOnly">True to show the expression without letting it be edited.</param>
        /// <param name="checkSyntax">True to check the expression's syntax while typing (not done by this stand-in; callers pass false).</param>
        public TIWExpressionEditArgs(PropertyObject context, ExpressionEditStyles style, bool readOnly, bool checkSyntax)
        {
            Style = style;
            ReadOnly = readOnly;
        }

        /// <summary>Edit box style.</summary>
        public ExpressionEditStyles Style { get; }

        /// <summary>True when the expression can't be edited.</summary>
        public bool ReadOnly { get; }
    }

    /// <summary>Editable text box for an expression; with the EditCombo style, a drop-down lists suggested expressions
    /// (their descriptions shown), and picking one puts the expression in the box.</summary>
    public class ExprTextBoxEx : ComboBox
    {
        /// <summary>Creates the box in the style.</summary>
        public ExprTextBoxEx(ExpressionEditStyles style)
        {
            DropDownStyle = style == ExpressionEditStyles.ExpressionEditStyle_EditCombo ? ComboBoxStyle.DropDown : ComboBoxStyle.Simple;
            DrawMode = DrawMode.OwnerDrawFixed;
            ComboBoxItems = new ComboBoxItemCollection(this);
        }

        /// <summary>Kind of text edited.</summary>
        public TextTypes TextType { get; set; }

        /// <summary>Suggested expressions of the drop-down.</summary>
        public ComboBoxItemCollection ComboBoxItems { get; }

        /// <summary>Draws a drop-down entry as its description.</summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, ((Suggestion)Items[e.Index]).Description, Font, e.Bounds, (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        /// <summary>Suggested expressions of an ExprTextBoxEx.</summary>
        public class ComboBoxItemCollection
        {
            private readonly ExprTextBoxEx mBox;

            internal ComboBoxItemCollection(ExprTextBoxEx box)
            {
                mBox = box;
            }

            /// <summary>Inserts a suggestion at the index (at the end when the index is past it).</summary>
            /// <param name="index">Position in the drop-down.</param>
            /// <param name="expression">Expression put in the box when the suggestion is picked.</param>
            /// <param name="description">Text shown in the drop-down.</param>
            /// <param name="image">Image of the entry (not shown by this stand-in).</param>
            public void Insert(int index, string expression, string description, Image image) =>
                mBox.Items.Insert(System.Math.Min(System.Math.Max(index, 0), mBox.Items.Count), new Suggestion(expression, description));
        }

        // The item's text (what ComboBox puts in the box) is the expression.
        private sealed class Suggestion
        {
            internal Suggestion(string expression, string description)
            {
                Expression = expression;
                Description = description;
            }

            internal string Expression { get; }

            internal string Description { get; }

            public override string ToString() => Expression;
        }
    }

    /// <summary>TestStand's text input window of the property panel: DragonNet's VariableTextInputWindow.</summary>
    public class VariableTextInputWindowEx : VariableTextInputWindow
    {
        /// <summary>Creates the window with a text box.</summary>
        public VariableTextInputWindowEx(TIWCreate createStruct, TIWEditorArgs editorArgs, TIWElementArgs elementArgs)
            : base(createStruct, editorArgs, elementArgs)
        {
        }

        /// <summary>Creates the window with a text box whose text is selected.</summary>
        public VariableTextInputWindowEx(TIWCreate createStruct, TIWElementArgs elementArgs)
            : base(createStruct, elementArgs)
        {
        }
    }

    /// <summary>TestStand's combo box input window of the property panel: DragonNet's VariableComboBoxInputWindow.</summary>
    public class VariableComboBoxInputWindowEx : VariableComboBoxInputWindow
    {
        /// <summary>Creates the window with an editable combo box of the drop list.</summary>
        public VariableComboBoxInputWindowEx(TIWCreate createStruct, TIWDropListArgs dropListArgs, TIWElementArgs elementArgs)
            : base(createStruct, dropListArgs, elementArgs)
        {
        }
    }

    /// <summary>Expression input window of the property panel: edits the cell in an ExprTextBoxEx (its ActiveControl).</summary>
    public class VariableExpressionTextInputWindowEx : VariableExpressionTextInputWindow
    {
        /// <summary>Creates the window with an ExprTextBoxEx holding the cell's text; picking a suggestion ends the editing.</summary>
        public VariableExpressionTextInputWindowEx(TIWCreate createStruct, TIWExpressionEditArgs expressionEditArgs, TIWElementArgs elementArgs)
            : base(createStruct, elementArgs)
        {
            var box = new ExprTextBoxEx(expressionEditArgs.Style) { Text = InitialText, Enabled = !expressionEditArgs.ReadOnly };
            box.SelectionChangeCommitted += (sender, e) => createStruct.Panel.EndEditLater(this, true);
            EditControl = box;
        }
    }
}
