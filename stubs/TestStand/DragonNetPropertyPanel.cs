// Stand-in for NI's DragonNet tree-grid library: WndPropertyPanel, the tree-grid control of TestStand's dialogs.
// Its rows are the Data nodes under RootObject (the root itself is not shown), indented by depth, with +/- to
// collapse nodes that have children; each cell is painted and clicked through the sink of its input window type
// (Data.MessageItem), and edited in the InputWindow that Data.CreateInputWindow returns. Not NI's code: a small
// owner-drawn Windows Forms replacement with only the members the Property Loader calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DragonNet
{
    /// <summary>One column of the panel.</summary>
    public class PropertyPanelColumn
    {
        private readonly Control mOwner;
        private int mWidth;

        internal PropertyPanelColumn(Control owner, string text, int width, bool editable, int id)
        {
            mOwner = owner;
            Text = text;
            mWidth = width;
            Editable = editable;
            Id = id;
        }

        /// <summary>Width in pixels.</summary>
        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; mOwner.Invalidate(); }
        }

        internal string Text { get; }

        internal bool Editable { get; }

        internal int Id { get; }
    }

    /// <summary>The panel's columns.</summary>
    public class PropertyPanelColumns
    {
        private readonly List<PropertyPanelColumn> mColumns = new List<PropertyPanelColumn>();
        private readonly Control mOwner;

        internal PropertyPanelColumns(Control owner)
        {
            mOwner = owner;
        }

        /// <summary>Column by position.</summary>
        public PropertyPanelColumn this[int index] => mColumns[index];

        /// <summary>Adds a column: header text, width, whether its cells can be edited, and its id.</summary>
        public PropertyPanelColumn Add(string text, int width, bool editable, int id)
        {
            var column = new PropertyPanelColumn(mOwner, text, width, editable, id);
            mColumns.Add(column);
            mOwner.Refresh();
            return column;
        }

        /// <summary>Column by id (null when none has it).</summary>
        public PropertyPanelColumn GetColumnById(int id) => mColumns.FirstOrDefault(column => column.Id == id);

        internal IList<PropertyPanelColumn> All => mColumns;
    }

    /// <summary>The highlighted rows of the panel (row numbers of the shown lines, ascending).</summary>
    public class SelectedRowCollection
    {
        private readonly SortedSet<int> mRows = new SortedSet<int>();
        private readonly Control mOwner;

        internal SelectedRowCollection(Control owner)
        {
            mOwner = owner;
        }

        /// <summary>Number of highlighted rows.</summary>
        public int Count => mRows.Count;

        /// <summary>Row number of the index-th highlighted row.</summary>
        public int ElementAt(int index) => mRows.ElementAt(index);

        /// <summary>Highlights or clears a row.</summary>
        public void SetRowHilite(int row, bool hilite)
        {
            if (hilite)
                mRows.Add(row);
            else
                mRows.Remove(row);
            mOwner.Invalidate();
        }

        internal bool Contains(int row) => mRows.Contains(row);

        internal void Clear() => mRows.Clear();
    }

    /// <summary>A tree grid whose rows are Data nodes.</summary>
    public class WndPropertyPanel : UserControl
    {
        private const int RowHeight = 22;
        private const int Indent = 14;

        /// <summary>A shown row: its node, depth and place in the tree.</summary>
        private class Line
        {
            public Data Data;
            public int Depth;
            public string Path;
            public bool HasChildren;
            public bool Expanded;
        }

        private Data mRootObject;
        private List<Line> mLines = new List<Line>();
        private readonly HashSet<string> mCollapsed = new HashSet<string>();
        private ColumnHeaderStyle mHeaderStyle = ColumnHeaderStyle.Nonclickable;
        private InputWindow mEditor;
        private readonly ToolTip mToolTip = new ToolTip();
        private string mToolTipText;

        /// <summary>Creates an empty panel.</summary>
        public WndPropertyPanel()
        {
            Columns = new PropertyPanelColumns(this);
            SelectedRows = new SelectedRowCollection(this);
            DoubleBuffered = true;
            AutoScroll = true;
            BackColor = SystemColors.Window;
        }

        /// <summary>Kept for the callers; the panel keeps the collapsed nodes of its tree anyway.</summary>
        public bool AutomaticStateHandling { get; set; }

        /// <summary>The columns.</summary>
        public PropertyPanelColumns Columns { get; }

        /// <summary>Clickable or non-clickable headers are shown; None hides them.</summary>
        public ColumnHeaderStyle HeaderStyle
        {
            get { return mHeaderStyle; }
            set { mHeaderStyle = value; Rebuild(); }
        }

        /// <summary>The node whose children are the rows; setting it shows the new tree with no row highlighted.</summary>
        public Data RootObject
        {
            get { return mRootObject; }
            set
            {
                EndEdit(mEditor, true);
                mRootObject = value;
                mCollapsed.Clear();
                SelectedRows.Clear();
                Rebuild();
            }
        }

        /// <summary>The scroll position (positive offsets).</summary>
        public Point ScrollPosition
        {
            get { return new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y); }
            set { AutoScrollPosition = value; }
        }

        /// <summary>The highlighted rows.</summary>
        public SelectedRowCollection SelectedRows { get; }

        /// <summary>Undocked, the panel takes the bounds of its window. Mono's Dock setter gives it back its bounds from before
        /// it was docked without moving its window, and then drops a resize to the window's size as no change.</summary>
        protected override void OnDockChanged(EventArgs e)
        {
            if (Dock == DockStyle.None && IsHandleCreated)
                UpdateBounds();
            base.OnDockChanged(e);
        }

        /// <summary>Number of rows shown.</summary>
        public int GetNumberOfLines() => mLines.Count;

        /// <summary>Reads the tree again (rows may have come or gone) and repaints it.</summary>
        public override void Refresh()
        {
            Rebuild();
            base.Refresh();
        }

        #region Rows and cells

        private int HeaderHeight => mHeaderStyle == ColumnHeaderStyle.None ? 0 : RowHeight;

        private void Rebuild()
        {
            var lines = new List<Line>();
            if (mRootObject != null)
                AddChildren(lines, mRootObject, 0, "");
            mLines = lines;
            AutoScrollMinSize = new Size(Columns.All.Sum(column => column.Width), HeaderHeight + lines.Count * RowHeight);
            Invalidate();
        }

        private void AddChildren(List<Line> lines, Data parent, int depth, string path)
        {
            int count = parent.GetNumChildren();
            for (int i = 0; i < count; i++)
            {
                Data child = parent.CreateChildData(i);
                if (child == null)
                    continue;
                var line = new Line { Data = child, Depth = depth, Path = path + "/" + i, HasChildren = child.GetNumChildren() > 0 };
                line.Expanded = line.HasChildren && !mCollapsed.Contains(line.Path) && child.ExpandAll();
                lines.Add(line);
                if (line.Expanded)
                    AddChildren(lines, child, depth + 1, line.Path);
            }
        }

        /// <summary>Bounds of a cell in client coordinates (the first column starts after the indentation).</summary>
        private Rectangle CellBounds(int row, int columnIndex)
        {
            int x = AutoScrollPosition.X;
            for (int i = 0; i < columnIndex; i++)
                x += Columns.All[i].Width;
            int width = Columns.All[columnIndex].Width;
            if (columnIndex == 0)
            {
                int indent = (mLines[row].Depth + 1) * Indent;
                x += indent;
                width -= indent;
            }
            return new Rectangle(x, HeaderHeight + row * RowHeight + AutoScrollPosition.Y, Math.Max(0, width), RowHeight);
        }

        private bool HitTest(Point point, out int row, out int columnIndex)
        {
            row = (point.Y - HeaderHeight - AutoScrollPosition.Y) / RowHeight;
            columnIndex = -1;
            if (point.Y < HeaderHeight || row < 0 || row >= mLines.Count)
                return false;
            int x = AutoScrollPosition.X;
            for (int i = 0; i < Columns.All.Count; i++)
            {
                if (point.X >= x && point.X < x + Columns.All[i].Width)
                    columnIndex = i;
                x += Columns.All[i].Width;
            }
            return columnIndex >= 0;
        }

        private TIWMsg SendMessage(TIWMsgKind kind, int row, int columnIndex, Action<TIWMsg> fill)
        {
            var msg = new TIWMsg(kind, this, mLines[row].Data, Columns.All[columnIndex].Id, CellBounds(row, columnIndex));
            fill?.Invoke(msg);
            mLines[row].Data.MessageItem(ref msg);
            return msg;
        }

        /// <summary>True when a cell can be edited: its column allows it and its node says it is enabled.</summary>
        internal bool IsCellEditable(Data data, int columnId)
        {
            PropertyPanelColumn column = Columns.GetColumnById(columnId);
            return column != null && column.Editable && data.GetEnabled(columnId);
        }

        #endregion

        #region Editing

        /// <summary>Opens the input window of a cell over it.</summary>
        internal void BeginEdit(Data data, int columnId)
        {
            EndEdit(mEditor, true);
            int row = mLines.FindIndex(line => line.Data == data);
            int columnIndex = Columns.All.ToList().FindIndex(column => column.Id == columnId);
            if (row < 0 || columnIndex < 0 || !IsCellEditable(data, columnId))
                return;
            InputWindow editor = data.CreateInputWindow(new TIWCreate(this, data, columnId));
            if (editor == null)
                return;
            mEditor = editor;
            editor.Bounds = CellBounds(row, columnIndex);
            Controls.Add(editor);
            editor.StartEditing();
        }

        /// <summary>
        /// Closes the input window (if still open), committing its value or not, after the current event; the key
        /// that ended the editing then reaches the panel's KeyPress.
        /// </summary>
        internal void EndEditLater(InputWindow editor, bool commit, char? key = null)
        {
            if (IsHandleCreated)
                BeginInvoke((Action)(() =>
                {
                    bool open = editor == mEditor;
                    EndEdit(editor, commit);
                    if (open && key.HasValue)
                        OnKeyPress(new KeyPressEventArgs(key.Value));
                }));
        }

        /// <summary>Closes the input window if it is still open, committing its value or not.</summary>
        private void EndEdit(InputWindow editor, bool commit)
        {
            if (editor == null || editor != mEditor)
                return;
            mEditor = null;
            try
            {
                if (commit)
                    editor.Commit();
            }
            finally
            {
                Controls.Remove(editor);
                editor.Dispose();
                Focus();
                Refresh();
            }
        }

        /// <summary>A button of a cell was pressed: commits an open input window, then passes the event to the node.</summary>
        internal void PressButton(Data data, ElementId id)
        {
            Action press = () =>
            {
                EndEdit(mEditor, true);
                data.InputWindowEvent(new TIWEvent(id, EventType.ButtonPressed));
                Refresh();
            };
            if (mEditor != null && IsHandleCreated)
                BeginInvoke(press);
            else
                press();
        }

        /// <summary>Raises the panel's KeyPress for a key typed in an input window.</summary>
        internal void RaiseKeyPress(KeyPressEventArgs e) => OnKeyPress(e);

        #endregion

        #region Mouse, keys, painting

        /// <inheritdoc/>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            EndEdit(mEditor, true);
            int row, columnIndex;
            if (e.Button != MouseButtons.Left || !HitTest(e.Location, out row, out columnIndex))
                return;
            Line line = mLines[row];
            Rectangle cell = CellBounds(row, columnIndex);
            if (columnIndex == 0 && line.HasChildren && e.X < cell.Left && e.X >= cell.Left - Indent)
            {
                if (line.Expanded)
                    mCollapsed.Add(line.Path);
                else
                    mCollapsed.Remove(line.Path);
                Rebuild();
                return;
            }
            SelectRow(row);
            if (cell.Contains(e.Location))
                SendMessage(TIWMsgKind.Click, row, columnIndex, msg => msg.Location = e.Location);
        }

        /// <inheritdoc/>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int row, columnIndex;
            string text = HitTest(e.Location, out row, out columnIndex) ? SendMessage(TIWMsgKind.ToolTip, row, columnIndex, msg => msg.Location = e.Location).Result : null;
            if (text != mToolTipText)
            {
                mToolTipText = text;
                if (text == null)
                    mToolTip.Hide(this);
                else
                    mToolTip.Show(text, this, e.X, e.Y + 20, 3000);
            }
        }

        /// <inheritdoc/>
        protected override bool IsInputKey(Keys keyData) => keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);

        /// <inheritdoc/>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int row = SelectedRows.Count > 0 ? SelectedRows.ElementAt(0) : -1;
            if (e.KeyCode == Keys.Down && row + 1 < mLines.Count)
                SelectRow(row + 1);
            else if (e.KeyCode == Keys.Up && row > 0)
                SelectRow(row - 1);
            else if ((e.KeyCode == Keys.F2 || e.KeyCode == Keys.Enter) && row >= 0 && Columns.All.Count > 0)
                BeginEdit(mLines[row].Data, Columns.All[Columns.All.Count - 1].Id);
        }

        private void SelectRow(int row)
        {
            SelectedRows.Clear();
            SelectedRows.SetRowHilite(row, true);
        }

        /// <inheritdoc/>
        protected override void OnScroll(ScrollEventArgs se)
        {
            EndEdit(mEditor, true);
            base.OnScroll(se);
            Invalidate();
        }

        /// <inheritdoc/>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int totalWidth = Columns.All.Sum(column => column.Width);
            for (int row = 0; row < mLines.Count; row++)
            {
                int y = HeaderHeight + row * RowHeight + AutoScrollPosition.Y;
                if (y + RowHeight < HeaderHeight || y > ClientSize.Height)
                    continue;
                bool selected = SelectedRows.Contains(row);
                if (selected)
                    g.FillRectangle(SystemBrushes.Highlight, AutoScrollPosition.X, y, totalWidth, RowHeight);
                Line line = mLines[row];
                if (line.HasChildren && Columns.All.Count > 0)
                {
                    var glyph = new Rectangle(AutoScrollPosition.X + line.Depth * Indent + 3, y + 5, 9, 9);
                    g.FillRectangle(SystemBrushes.Window, glyph);
                    g.DrawRectangle(SystemPens.ControlDark, glyph);
                    g.DrawLine(SystemPens.ControlText, glyph.Left + 2, glyph.Top + 4, glyph.Right - 2, glyph.Top + 4);
                    if (!line.Expanded)
                        g.DrawLine(SystemPens.ControlText, glyph.Left + 4, glyph.Top + 2, glyph.Left + 4, glyph.Bottom - 2);
                }
                for (int column = 0; column < Columns.All.Count; column++)
                {
                    Rectangle cell = CellBounds(row, column);
                    g.SetClip(Rectangle.Intersect(cell, new Rectangle(0, HeaderHeight, ClientSize.Width, ClientSize.Height)));
                    SendMessage(TIWMsgKind.Paint, row, column, msg => { msg.Graphics = g; msg.Selected = selected; });
                    g.ResetClip();
                    g.DrawLine(SystemPens.ControlLight, cell.Right - 1, y, cell.Right - 1, y + RowHeight - 1);
                }
                g.DrawLine(SystemPens.ControlLight, AutoScrollPosition.X, y + RowHeight - 1, AutoScrollPosition.X + totalWidth, y + RowHeight - 1);
            }
            if (HeaderHeight > 0)
            {
                int x = AutoScrollPosition.X;
                foreach (PropertyPanelColumn column in Columns.All)
                {
                    var header = new Rectangle(x, 0, column.Width, HeaderHeight);
                    g.FillRectangle(SystemBrushes.Control, header);
                    ControlPaint.DrawBorder3D(g, header, Border3DStyle.Etched);
                    TextRenderer.DrawText(g, column.Text, Font, new Rectangle(header.X + 4, 0, header.Width - 4, HeaderHeight), SystemColors.ControlText,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
                    x += column.Width;
                }
            }
        }

        /// <summary>Disposes the tool tip too.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mToolTip.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}
