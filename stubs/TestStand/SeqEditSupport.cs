// Stand-in for NI's NationalInstruments.TestStand.SeqEdit.Support (the sequence editor's Windows Forms controls):
// TSButton, TSErrorProvider (an ErrorProvider whose icon click raises Press), TSComboBox with TSComboBoxItem
// (a drop-down list of display texts with values, raising CommittedValue when the user picks one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>TestStand's button: a Windows Forms button.</summary>
    public class TSButton : Button
    {
    }

    /// <summary>Error provider whose error icons raise Press (with the MouseEventArgs) when clicked.</summary>
    public class TSErrorProvider : ErrorProvider
    {
        private readonly HashSet<Control> mHookedIcons = new HashSet<Control>();

        /// <summary>Creates the provider in the container.</summary>
        public TSErrorProvider(IContainer container) : base(container)
        {
        }

        /// <summary>Raised when an error icon is clicked; the arguments are the MouseEventArgs of the click.</summary>
        public event EventHandler Press;

        /// <summary>Blink rate of the icon in milliseconds.</summary>
        public int BlinkingRate
        {
            get => BlinkRate;
            set => BlinkRate = value;
        }

        /// <summary>Name of the control the provider belongs to.</summary>
        public string ControlName { get; set; }

        /// <summary>Shows the error icon with the text beside the control (no icon for an empty text); the icon blinks when blink.</summary>
        public void SetError(Control control, string value, bool blink)
        {
            BlinkStyle = blink ? ErrorBlinkStyle.AlwaysBlink : ErrorBlinkStyle.NeverBlink;
            SetError(control, value);
            HookIconClicks(control);
        }

        // Mono draws each control's error icon in a child window of the control's parent, held by the provider's
        // "controls" table (control -> ErrorProperty with a "window" field). Its clicks raise Press.
        private void HookIconClicks(Control control)
        {
            var table = typeof(ErrorProvider).GetField("controls", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(this) as Hashtable;
            object property = table?[control];
            var icon = property?.GetType().GetField("window", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(property) as Control;
            if (icon != null && mHookedIcons.Add(icon))
            {
                icon.MouseDown += (sender, e) => Press?.Invoke(this, e);
            }
        }
    }

    /// <summary>An item of a TSComboBox: the text shown, the value it stands for and its image index (-1: none).</summary>
    public class TSComboBoxItem
    {
        /// <summary>Creates the item.</summary>
        public TSComboBoxItem(string displayText, object value, int imageIndex)
        {
            DisplayText = displayText;
            Value = value;
            ImageIndex = imageIndex;
        }

        /// <summary>Text shown.</summary>
        public string DisplayText { get; }

        /// <summary>Value the item stands for.</summary>
        public object Value { get; }

        /// <summary>Image index, -1 for none.</summary>
        public int ImageIndex { get; }

        /// <summary>The text shown.</summary>
        public override string ToString() => DisplayText;
    }

    /// <summary>TestStand's combo box: a drop-down list of TSComboBoxItems.</summary>
    public class TSComboBox : Control, ISupportInitialize
    {
        private readonly ComboBox mComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };

        /// <summary>Creates an empty combo box.</summary>
        public TSComboBox()
        {
            Items = new ItemCollection(mComboBox);
            Controls.Add(mComboBox);
            mComboBox.SelectionChangeCommitted += (sender, e) => CommittedValue?.Invoke(this, e);
        }

        /// <summary>Raised when the user picks an item.</summary>
        public event EventHandler CommittedValue;

        /// <summary>The items.</summary>
        public ItemCollection Items { get; }

        /// <summary>Index of the selected item, -1 for none.</summary>
        public int SelectedIndex
        {
            get => mComboBox.SelectedIndex;
            set => mComboBox.SelectedIndex = value;
        }

        /// <summary>The selected item, null for none.</summary>
        public TSComboBoxItem SelectedItem => mComboBox.SelectedItem as TSComboBoxItem;

        /// <summary>Text of the selected item.</summary>
        public override string Text => mComboBox.Text;

        /// <summary>Whether TestStand would show non-default values in bold; the items here carry no default, so nothing is highlighted.</summary>
        public bool HighlightNonDefaultValues { get; set; }

        /// <summary>Saved state of the ActiveX control this replaces; kept, not used.</summary>
        public AxHost.State OcxState { get; set; }

        /// <summary>Part of ISupportInitialize.</summary>
        public void BeginInit()
        {
        }

        /// <summary>Part of ISupportInitialize.</summary>
        public void EndInit()
        {
        }

        /// <summary>The items of a TSComboBox.</summary>
        public class ItemCollection
        {
            private readonly ComboBox mComboBox;

            internal ItemCollection(ComboBox comboBox)
            {
                mComboBox = comboBox;
            }

            /// <summary>Inserts the item at the index (at the end when the index is past it).</summary>
            public void InsertItem(int index, TSComboBoxItem item) => mComboBox.Items.Insert(Math.Min(Math.Max(index, 0), mComboBox.Items.Count), item);
        }
    }
}
