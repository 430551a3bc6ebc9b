// Stand-in for NI's DragonNet tree-grid library (the property panel of TestStand's dialogs): the data-node base
// class, the element and event ids and the argument objects passed between the panel, its input windows and the
// data nodes. Not NI's code: a small Windows Forms replacement with only the members the Property Loader calls.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DragonNet
{
    /// <summary>Ids of the elements inside a cell: the value itself and its buttons (both spellings the callers use).</summary>
    public enum ElementId
    {
        /// <summary>The cell's value (text, check box, drop list) and its leading images.</summary>
        None = 0,
        /// <summary>First button of the cell.</summary>
        xxTypePromptStart = 1,
        /// <summary>Second button of the cell.</summary>
        xxValuePromptStart = 2,
        /// <summary>First button of the cell (browse).</summary>
        SourcePathBrowse = xxTypePromptStart,
        /// <summary>Second button of the cell (view).</summary>
        SourcePathView = xxValuePromptStart,
    }

    /// <summary>Events an input window raises on its data node (both spellings the callers use).</summary>
    public enum EventType
    {
        /// <summary>A button of the cell was pressed.</summary>
        xxViewStart = 1,
        /// <summary>A button of the cell was pressed.</summary>
        ButtonPressed = xxViewStart,
    }

    /// <summary>One entry of a drop list: the text shown and the value committed.</summary>
    public class ValuePair
    {
        /// <summary>Creates an entry.</summary>
        public ValuePair(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>Text shown in the list.</summary>
        public string Name { get; }

        /// <summary>Value passed to <see cref="Data.SetObjectValue"/> when the entry is chosen.</summary>
        public object Value { get; }

        /// <summary>The shown text.</summary>
        public override string ToString() => Name;
    }

    /// <summary>Which cell and element a value is asked for or set on.</summary>
    public class TIWValueArgs
    {
        internal TIWValueArgs(int column, ElementId controlId)
        {
            columnId = column;
            ControlID = controlId;
        }

        /// <summary>Id of the column.</summary>
        public int columnId { get; }

        /// <summary>Element of the cell (None for the value; a button id asks for its tool tip).</summary>
        public ElementId ControlID { get; }
    }

    /// <summary>What a data node gets when the panel asks it for the input window of a cell.</summary>
    public class TIWCreate
    {
        internal TIWCreate(WndPropertyPanel panel, Data data, int column)
        {
            Panel = panel;
            Data = data;
            ColumnID = column;
        }

        /// <summary>Id of the column edited.</summary>
        public int ColumnID { get; }

        internal WndPropertyPanel Panel { get; }

        internal Data Data { get; }
    }

    /// <summary>Kinds of messages the panel sends to a cell's sink.</summary>
    internal enum TIWMsgKind { Paint, Click, ToolTip }

    /// <summary>A message of the panel for one cell, handled by the sink of the cell's input window type.</summary>
    public class TIWMsg
    {
        internal TIWMsg(TIWMsgKind kind, WndPropertyPanel panel, Data data, int column, Rectangle bounds)
        {
            Kind = kind;
            Panel = panel;
            Data = data;
            ColumnID = column;
            Bounds = bounds;
        }

        /// <summary>Id of the column of the cell.</summary>
        public int ColumnID { get; }

        internal TIWMsgKind Kind { get; }

        internal WndPropertyPanel Panel { get; }

        internal Data Data { get; }

        /// <summary>The cell's rectangle in panel coordinates.</summary>
        internal Rectangle Bounds { get; }

        /// <summary>Paint: where to draw.</summary>
        internal Graphics Graphics { get; set; }

        /// <summary>Paint: whether the row is selected.</summary>
        internal bool Selected { get; set; }

        /// <summary>Click / ToolTip: the mouse position in panel coordinates.</summary>
        internal Point Location { get; set; }

        /// <summary>ToolTip: the text found, if any.</summary>
        internal string Result { get; set; }
    }

    /// <summary>An event of an input window (a button pressed) passed to the data node.</summary>
    public class TIWEvent
    {
        internal TIWEvent(ElementId controlId, EventType eventType)
        {
            ControlID = controlId;
            Event = eventType;
        }

        /// <summary>Element that raised the event.</summary>
        public ElementId ControlID { get; }

        /// <summary>What happened.</summary>
        public EventType Event { get; }
    }

    /// <summary>Asks a data node for the images of an element of a cell.</summary>
    public class TIWImageArgs
    {
        internal TIWImageArgs(ElementId controlId)
        {
            ControlID = controlId;
        }

        /// <summary>Element the images are for (None: the images before the value).</summary>
        public ElementId ControlID { get; }

        /// <summary>List the indices refer to.</summary>
        public ImageList ImageList { get; set; }

        /// <summary>Indices of the images to show, in order.</summary>
        public List<int> ImageIndices { get; } = new List<int>();
    }

    /// <summary>Asks a data node whether an element (a button) of a cell is enabled.</summary>
    public class TIWEnabledAttributes
    {
        internal TIWEnabledAttributes(ElementId controlId)
        {
            ControlID = controlId;
        }

        /// <summary>The element asked about.</summary>
        public ElementId ControlID { get; }
    }

    /// <summary>Options of a text editor.</summary>
    public class TIWEditorArgs
    {
        /// <summary>Creates the options.</summary>
        public TIWEditorArgs(bool selectAll, bool multiLine)
        {
            SelectAll = selectAll;
            MultiLine = multiLine;
        }

        /// <summary>The whole text is selected when editing starts.</summary>
        internal bool SelectAll { get; }

        /// <summary>The editor takes several lines.</summary>
        internal bool MultiLine { get; }
    }

    /// <summary>The elements of a cell: images before the value, value fields (one is shown), buttons after it.</summary>
    public class TIWElementArgs
    {
        /// <summary>Creates the layout.</summary>
        public TIWElementArgs(int numImages, int numValues, int numButtons)
        {
            NumImages = numImages;
            NumButtons = numButtons;
        }

        internal int NumImages { get; }

        internal int NumButtons { get; }
    }

    /// <summary>The entries of a drop list.</summary>
    public class TIWDropListArgs
    {
        /// <summary>Creates the list.</summary>
        public TIWDropListArgs(ValuePair[] values)
        {
            Values = values ?? new ValuePair[0];
        }

        internal ValuePair[] Values { get; }
    }

    /// <summary>A node of the panel's tree: a row whose cells it shows and edits.</summary>
    public abstract class Data
    {
        /// <summary>Number of child rows.</summary>
        public abstract int GetNumChildren();

        /// <summary>Creates the node of child row num.</summary>
        public abstract Data CreateChildData(int num);

        /// <summary>Text of a cell (or a button's tool tip).</summary>
        public abstract string GetStringValue(TIWValueArgs args);

        /// <summary>Number of a cell (check boxes: 0 or 1).</summary>
        public abstract long GetNumericValue(TIWValueArgs args);

        /// <summary>Commits a number (check box state); true when taken.</summary>
        public abstract bool SetNumericValue(TIWValueArgs args, long dwValue);

        /// <summary>Commits edited text; true when taken.</summary>
        public abstract bool SetStringValue(TIWValueArgs args, string str);

        /// <summary>Commits the value of the drop list entry chosen; true when taken.</summary>
        public abstract bool SetObjectValue(TIWValueArgs args, object itemData);

        /// <summary>Creates the window that edits a cell.</summary>
        public abstract InputWindow CreateInputWindow(TIWCreate createStruct);

        /// <summary>Passes a panel message for a cell to the sink of the cell's input window type.</summary>
        public abstract void MessageItem(ref TIWMsg msg);

        /// <summary>Fills in the images of an element of a cell.</summary>
        public abstract void GetImages(TIWImageArgs args);

        /// <summary>True when the node's children are shown expanded.</summary>
        public abstract bool ExpandAll();

        /// <summary>An event of the cell's input window (a button pressed).</summary>
        public virtual void InputWindowEvent(TIWEvent iwEvent)
        {
        }

        /// <summary>True when an element (a button) of a cell is enabled.</summary>
        public virtual bool GetEnabled(TIWEnabledAttributes args) => true;

        /// <summary>True when the cell of a column can be edited.</summary>
        public virtual bool GetEnabled(int columnId) => true;
    }
}
