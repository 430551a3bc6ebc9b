// Stand-in for NI's DragonNet tree-grid library: the input windows that edit a cell of the property panel (text,
// check box, drop list, and the "variable" windows with images before and buttons after the value) and their sinks,
// which paint a cell and handle clicks on it while no input window is open. Not NI's code: a small Windows Forms
// replacement with only the members the Property Loader calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DragonNet
{
    /// <summary>What a cell shows besides its text.</summary>
    internal enum CellKind { Text, CheckBox, DropList }

    /// <summary>
    /// Handles the panel's messages for cells of one input window type: paints the cell, and on a click toggles a
    /// check box, raises the event of a button, or opens the input window.
    /// </summary>
    public class InputWindowSink
    {
        private const int ImageSize = 16;
        private readonly CellKind mKind;

        internal InputWindowSink(CellKind kind)
        {
            mKind = kind;
        }

        /// <summary>Handles a message for a cell without images or buttons.</summary>
        public void Message(ref TIWMsg msg) => Handle(msg, new TIWElementArgs(0, 1, 0));

        /// <summary>Handles a message for a cell laid out as elementArgs says.</summary>
        public void Message(ref TIWMsg msg, TIWElementArgs elementArgs) => Handle(msg, elementArgs ?? new TIWElementArgs(0, 1, 0));

        /// <summary>Rectangle of button index of a cell.</summary>
        internal static Rectangle ButtonBounds(Rectangle cell, TIWElementArgs elements, int index)
        {
            int size = cell.Height - 2;
            return new Rectangle(cell.Right - (elements.NumButtons - index) * (size + 1), cell.Top + 1, size, size);
        }

        /// <summary>Id of button index.</summary>
        internal static ElementId ButtonId(int index) => (ElementId)((int)ElementId.xxTypePromptStart + index);

        /// <summary>Draws the images of an element centred in bounds, side by side; false when there is none.</summary>
        internal static bool DrawImages(Graphics g, Data data, ElementId id, Rectangle bounds, bool enabled)
        {
            var args = new TIWImageArgs(id);
            data.GetImages(args);
            bool drawn = false;
            int x = bounds.Left + Math.Max(0, (bounds.Width - args.ImageIndices.Count * ImageSize) / 2);
            foreach (int index in args.ImageIndices)
            {
                if (args.ImageList == null || index < 0 || index >= args.ImageList.Images.Count)
                    continue;
                var target = new Rectangle(x, bounds.Top + (bounds.Height - ImageSize) / 2, ImageSize, ImageSize);
                if (enabled)
                    g.DrawImage(args.ImageList.Images[index], target);
                else
                    ControlPaint.DrawImageDisabled(g, args.ImageList.Images[index], target.X, target.Y, Color.Transparent);
                x += ImageSize;
                drawn = true;
            }
            return drawn;
        }

        private void Handle(TIWMsg msg, TIWElementArgs elements)
        {
            Data data = msg.Data;
            bool enabled = data.GetEnabled(msg.ColumnID);
            var valueArgs = new TIWValueArgs(msg.ColumnID, ElementId.None);
            Rectangle cell = msg.Bounds;
            int buttonIndex = -1;
            for (int i = 0; i < elements.NumButtons; i++)
                if (ButtonBounds(cell, elements, i).Contains(msg.Location))
                    buttonIndex = i;

            switch (msg.Kind)
            {
                case TIWMsgKind.Paint:
                    Paint(msg, elements, data, enabled, valueArgs);
                    break;
                case TIWMsgKind.ToolTip:
                    msg.Result = buttonIndex >= 0 ? data.GetStringValue(new TIWValueArgs(msg.ColumnID, ButtonId(buttonIndex))) : null;
                    break;
                case TIWMsgKind.Click:
                    if (buttonIndex >= 0)
                    {
                        if (data.GetEnabled(new TIWEnabledAttributes(ButtonId(buttonIndex))))
                            msg.Panel.PressButton(data, ButtonId(buttonIndex));
                    }
                    else if (!msg.Panel.IsCellEditable(data, msg.ColumnID))
                        return;
                    else if (mKind == CellKind.CheckBox)
                    {
                        data.SetNumericValue(valueArgs, data.GetNumericValue(valueArgs) != 0 ? 0 : 1);
                        msg.Panel.Invalidate();
                    }
                    else
                        msg.Panel.BeginEdit(data, msg.ColumnID);
                    break;
            }
        }

        private void Paint(TIWMsg msg, TIWElementArgs elements, Data data, bool enabled, TIWValueArgs valueArgs)
        {
            Graphics g = msg.Graphics;
            Rectangle rest = msg.Bounds;
            if (elements.NumImages > 0)
            {
                DrawImages(g, data, ElementId.None, new Rectangle(rest.Left, rest.Top, elements.NumImages * ImageSize + 4, rest.Height), enabled);
                rest = new Rectangle(rest.Left + elements.NumImages * ImageSize + 4, rest.Top, rest.Width - elements.NumImages * ImageSize - 4, rest.Height);
            }
            for (int i = 0; i < elements.NumButtons; i++)
            {
                Rectangle button = ButtonBounds(msg.Bounds, elements, i);
                bool buttonEnabled = data.GetEnabled(new TIWEnabledAttributes(ButtonId(i)));
                ControlPaint.DrawButton(g, button, buttonEnabled ? ButtonState.Normal : ButtonState.Inactive);
                if (!DrawImages(g, data, ButtonId(i), button, buttonEnabled))
                    TextRenderer.DrawText(g, "...", msg.Panel.Font, button, buttonEnabled ? SystemColors.ControlText : SystemColors.GrayText);
            }
            rest.Width -= elements.NumButtons * (rest.Height - 1);
            if (mKind == CellKind.CheckBox)
            {
                bool isChecked = data.GetNumericValue(valueArgs) != 0;
                var state = isChecked ? (enabled ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled)
                                      : (enabled ? System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                CheckBoxRenderer.DrawCheckBox(g, new Point(rest.Left + 2, rest.Top + (rest.Height - 13) / 2), state);
                return;
            }
            if (mKind == CellKind.DropList)
            {
                rest.Width -= rest.Height - 2;
                ControlPaint.DrawComboButton(g, new Rectangle(rest.Right, rest.Top + 1, rest.Height - 2, rest.Height - 2), enabled ? ButtonState.Normal : ButtonState.Inactive);
            }
            Color color = !enabled ? SystemColors.GrayText : msg.Selected ? SystemColors.HighlightText : SystemColors.WindowText;
            TextRenderer.DrawText(g, data.GetStringValue(valueArgs), msg.Panel.Font, new Rectangle(rest.Left + 2, rest.Top, Math.Max(0, rest.Width - 2), rest.Height), color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }

    /// <summary>The window that edits one cell: it is placed over the cell and commits its value to the cell's data node.</summary>
    public class InputWindow : UserControl
    {
        private Control mEditControl;

        /// <summary>Creates the window for the cell createStruct names.</summary>
        protected InputWindow(TIWCreate createStruct)
        {
            CreateStruct = createStruct;
            BackColor = SystemColors.Window;
        }

        /// <summary>The cell edited.</summary>
        internal TIWCreate CreateStruct { get; }

        /// <summary>Arguments naming the cell's value.</summary>
        internal TIWValueArgs ValueArgs => new TIWValueArgs(CreateStruct.ColumnID, ElementId.None);

        /// <summary>The cell's text when editing started.</summary>
        internal string InitialText { get; set; }

        /// <summary>
        /// The control that takes the value (filling the space between images and buttons). Setting it replaces the
        /// previous one: Enter commits, Escape cancels, its key presses reach the panel.
        /// </summary>
        internal Control EditControl
        {
            get { return mEditControl; }
            set
            {
                if (mEditControl != null)
                {
                    Controls.Remove(mEditControl);
                    mEditControl.Dispose();
                }
                mEditControl = value;
                value.Dock = DockStyle.Fill;
                Controls.Add(value);
                value.BringToFront();
                value.KeyDown += EditControlKeyDown;
                value.KeyPress += (sender, e) => CreateStruct.Panel.RaiseKeyPress(e);
                ActiveControl = value;
            }
        }

        /// <summary>Gives the edit control the focus.</summary>
        internal virtual void StartEditing()
        {
            mEditControl?.Focus();
        }

        /// <summary>Commits the edited value to the data node (the text, when it changed).</summary>
        internal virtual void Commit()
        {
            if (mEditControl != null && mEditControl.Text != InitialText)
                CreateStruct.Data.SetStringValue(ValueArgs, mEditControl.Text);
        }

        private void EditControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = e.SuppressKeyPress = true;
                CreateStruct.Panel.EndEditLater(this, e.KeyCode == Keys.Enter, e.KeyCode == Keys.Enter ? '\r' : (char?)null);
            }
        }

        /// <inheritdoc/>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            CreateStruct.Panel.EndEditLater(this, true);
        }

        /// <summary>A text box holding the cell's text.</summary>
        internal TextBox NewTextBox(TIWEditorArgs editorArgs)
        {
            var textBox = new TextBox { BorderStyle = BorderStyle.None, Text = InitialText, Multiline = editorArgs != null && editorArgs.MultiLine };
            Padding = new Padding(Padding.Left + 2, 4, 0, 0);
            if (editorArgs == null || editorArgs.SelectAll)
                textBox.SelectAll();
            else
                textBox.Select(textBox.TextLength, 0);
            return textBox;
        }
    }

    /// <summary>Edits a cell as plain text.</summary>
    public class TextInputWindow : InputWindow
    {
        private static readonly InputWindowSink mSink = new InputWindowSink(CellKind.Text);

        /// <summary>Creates the window with a text box.</summary>
        public TextInputWindow(TIWCreate createStruct, TIWEditorArgs editorArgs)
            : base(createStruct)
        {
            InitialText = createStruct.Data.GetStringValue(ValueArgs);
            EditControl = NewTextBox(editorArgs);
        }

        /// <summary>The sink of text cells.</summary>
        public static InputWindowSink GetSink() => mSink;
    }

    /// <summary>Edits a cell as a check box (GetNumericValue / SetNumericValue, 0 or 1).</summary>
    public class CheckBoxInputWindow : InputWindow
    {
        private static readonly InputWindowSink mSink = new InputWindowSink(CellKind.CheckBox);

        /// <summary>Creates the window with a check box; toggling it commits at once.</summary>
        public CheckBoxInputWindow(TIWCreate createStruct)
            : base(createStruct)
        {
            var checkBox = new CheckBox { Checked = createStruct.Data.GetNumericValue(ValueArgs) != 0 };
            checkBox.CheckedChanged += (sender, e) => createStruct.Data.SetNumericValue(ValueArgs, checkBox.Checked ? 1 : 0);
            EditControl = checkBox;
        }

        /// <summary>The sink of check box cells.</summary>
        public static InputWindowSink GetSink() => mSink;

        /// <summary>Already committed when toggled.</summary>
        internal override void Commit()
        {
        }
    }

    /// <summary>Edits a cell by choosing from a drop list; commits the chosen entry's value with SetObjectValue.</summary>
    public class DropDownComboBoxInputWindow : InputWindow
    {
        private static readonly InputWindowSink mSink = new InputWindowSink(CellKind.DropList);

        /// <summary>Creates the window with a drop list of dropListArgs.</summary>
        public DropDownComboBoxInputWindow(TIWCreate createStruct, TIWDropListArgs dropListArgs)
            : base(createStruct)
        {
            InitialText = createStruct.Data.GetStringValue(ValueArgs);
            EditControl = NewComboBox(this, dropListArgs, ComboBoxStyle.DropDownList);
        }

        /// <summary>The sink of drop list cells.</summary>
        public static InputWindowSink GetSink() => mSink;

        /// <summary>Opens the list.</summary>
        internal override void StartEditing()
        {
            base.StartEditing();
            ((ComboBox)EditControl).DroppedDown = true;
        }

        /// <summary>Commits the value of the entry chosen, when another one was chosen.</summary>
        internal override void Commit() => CommitCombo(this, (ComboBox)EditControl);

        /// <summary>A combo box of the entries, showing the cell's text; choosing an entry ends the editing.</summary>
        internal static ComboBox NewComboBox(InputWindow window, TIWDropListArgs dropListArgs, ComboBoxStyle style)
        {
            var comboBox = new ComboBox { DropDownStyle = style };
            comboBox.Items.AddRange(dropListArgs.Values);
            foreach (ValuePair pair in dropListArgs.Values)
                if (pair.Name == window.InitialText)
                    comboBox.SelectedItem = pair;
            if (style != ComboBoxStyle.DropDownList)
                comboBox.Text = window.InitialText;
            comboBox.SelectionChangeCommitted += (sender, e) => window.CreateStruct.Panel.EndEditLater(window, true);
            return comboBox;
        }

        /// <summary>
        /// Commits the chosen entry's value with SetObjectValue; text typed that names no entry is committed with
        /// SetStringValue. Nothing is committed when the text did not change.
        /// </summary>
        internal static void CommitCombo(InputWindow window, ComboBox comboBox)
        {
            string text = comboBox.Text;
            if (text == window.InitialText)
                return;
            foreach (ValuePair pair in comboBox.Items)
            {
                if (pair.Name == text)
                {
                    window.CreateStruct.Data.SetObjectValue(window.ValueArgs, pair.Value);
                    return;
                }
            }
            window.CreateStruct.Data.SetStringValue(window.ValueArgs, text);
        }
    }

    /// <summary>
    /// Base of the windows with images before the value and buttons after it (TIWElementArgs); a button raises
    /// Data.InputWindowEvent with its id (xxTypePromptStart, then xxValuePromptStart).
    /// </summary>
    public class VariableInputWindow : InputWindow
    {
        private const int ImageSize = 16;
        private readonly TIWElementArgs mElementArgs;

        /// <summary>Creates the window with its buttons.</summary>
        protected VariableInputWindow(TIWCreate createStruct, TIWElementArgs elementArgs)
            : base(createStruct)
        {
            mElementArgs = elementArgs ?? new TIWElementArgs(0, 1, 0);
            InitialText = createStruct.Data.GetStringValue(ValueArgs);
            Padding = new Padding(mElementArgs.NumImages > 0 ? mElementArgs.NumImages * ImageSize + 4 : 0, 0, 0, 0);
            for (int i = 0; i < mElementArgs.NumButtons; i++)
            {
                ElementId id = InputWindowSink.ButtonId(i);
                var button = new Button { Dock = DockStyle.Right, Width = 21, Padding = Padding.Empty, Enabled = createStruct.Data.GetEnabled(new TIWEnabledAttributes(id)) };
                var imageArgs = new TIWImageArgs(id);
                createStruct.Data.GetImages(imageArgs);
                if (imageArgs.ImageList != null && imageArgs.ImageIndices.Count > 0 && imageArgs.ImageIndices[0] >= 0 && imageArgs.ImageIndices[0] < imageArgs.ImageList.Images.Count)
                    button.Image = imageArgs.ImageList.Images[imageArgs.ImageIndices[0]];
                else
                    button.Text = "...";
                button.Click += (sender, e) => createStruct.Panel.PressButton(createStruct.Data, id);
                Controls.Add(button);
            }
        }

        /// <summary>Draws the images before the value.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mElementArgs.NumImages > 0)
                InputWindowSink.DrawImages(e.Graphics, CreateStruct.Data, ElementId.None, new Rectangle(0, 0, Padding.Left, Height), true);
        }
    }

    /// <summary>Edits a cell as text, with images and buttons.</summary>
    public class VariableTextInputWindow : VariableInputWindow
    {
        private static readonly InputWindowSink mSink = new InputWindowSink(CellKind.Text);

        /// <summary>Creates the window with a text box.</summary>
        public VariableTextInputWindow(TIWCreate createStruct, TIWEditorArgs editorArgs, TIWElementArgs elementArgs)
            : base(createStruct, elementArgs)
        {
            EditControl = NewTextBox(editorArgs);
        }

        /// <summary>Creates the window with a text box whose text is selected.</summary>
        public VariableTextInputWindow(TIWCreate createStruct, TIWElementArgs elementArgs)
            : this(createStruct, null, elementArgs)
        {
        }

        /// <summary>The sink of variable text cells.</summary>
        public static InputWindowSink GetSink() => mSink;
    }

    /// <summary>Edits a cell as an expression (text), with images and buttons.</summary>
    public class VariableExpressionTextInputWindow : VariableInputWindow
    {
        private static readonly InputWindowSink mSink = new InputWindowSink(CellKind.Text);

        /// <summary>Creates the window with a text box; a derived window may set another EditControl.</summary>
        public VariableExpressionTextInputWindow(TIWCreate createStruct, TIWElementArgs elementArgs)
            : base(createStruct, elementArgs)
        {
            EditControl = NewTextBox(null);
        }

        /// <summary>The sink of expression cells.</summary>
        public static InputWindowSink GetSink() => mSink;
    }

    /// <summary>Edits a cell as text that can also be chosen from a drop list, with images and buttons.</summary>
    public class VariableComboBoxInputWindow : VariableInputWindow
    {
        private static readonly InputWindowSink mSink = new InputWindowSink(CellKind.DropList);

        /// <summary>Creates the window with an editable combo box of dropListArgs.</summary>
        public VariableComboBoxInputWindow(TIWCreate createStruct, TIWDropListArgs dropListArgs, TIWElementArgs elementArgs)
            : base(createStruct, elementArgs)
        {
            EditControl = DropDownComboBoxInputWindow.NewComboBox(this, dropListArgs, ComboBoxStyle.DropDown);
        }

        /// <summary>The sink of variable drop list cells.</summary>
        public static InputWindowSink GetSink() => mSink;

        /// <summary>Commits the chosen entry's value, or the text typed.</summary>
        internal override void Commit() => DropDownComboBoxInputWindow.CommitCombo(this, (ComboBox)EditControl);
    }
}
