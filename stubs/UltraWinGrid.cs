// Stand-in for Infragistics UltraWinGrid (served by no registry): UltraGrid and the types WinGrid
// names, over a DataGridView bound to the DataView it is handed. Each DataTable column shows as a
// grid column; its Hidden, Width, caption, Format, Style, alignment and ValueList take effect.
// Settings with no DataGridView counterpart (border styles, alpha, tip style, flat mode, ...) are
// kept as plain values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum HeaderStyle { Default, Standard }
    public enum UIElementBorderStyle { Default, None, Dotted }
    public enum HAlign { Default, Left, Center, Right }
    public enum Alpha { Default, Opaque, Transparent }

    public class Appearance
    {
        private Color backColor, foreColor;
        private HAlign textHAlign, imageHAlign;
        internal Action Changed;

        public Color BackColor { get { return backColor; } set { backColor = value; OnChanged(); } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; OnChanged(); } }
        public HAlign TextHAlign { get { return textHAlign; } set { textHAlign = value; OnChanged(); } }
        public HAlign ImageHAlign { get { return imageHAlign; } set { imageHAlign = value; OnChanged(); } }
        public Alpha ForegroundAlpha { get; set; }
        public Cursor Cursor { get; set; }

        private void OnChanged()
        {
            if (Changed != null) Changed();
        }
    }

    public class ValueListItem
    {
        public object DataValue { get; set; }
        public string DisplayText { get; set; }
    }

    public class ValueListItemsCollection : List<ValueListItem>
    {
        public bool Contains(object dataValue)
        {
            return IndexOf(dataValue) >= 0;
        }

        public int IndexOf(object dataValue)
        {
            return FindIndex(i => Equals(i.DataValue, dataValue));
        }

        public void Add(object dataValue, string displayText)
        {
            Add(new ValueListItem { DataValue = dataValue, DisplayText = displayText });
        }
    }

    public class ValueList
    {
        public ValueList()
        {
            ValueListItems = new ValueListItemsCollection();
        }

        public string Key { get; set; }
        public ValueListItemsCollection ValueListItems { get; private set; }

        internal string DisplayText(object value)
        {
            ValueListItem item = ValueListItems.Find(i => string.Equals(Convert.ToString(i.DataValue), Convert.ToString(value)));
            return item == null ? null : item.DisplayText;
        }
    }

    // The element under a point: the grid's row and column there, or -1.
    public class UIElement
    {
        private readonly UltraGrid grid;
        private readonly int rowIndex, columnIndex;

        internal UIElement(UltraGrid grid, int rowIndex, int columnIndex)
        {
            this.grid = grid;
            this.rowIndex = rowIndex;
            this.columnIndex = columnIndex;
        }

        public UIElement ElementFromPoint(Point point)
        {
            DataGridView.HitTestInfo hit = grid.HitTest(point.X, point.Y);
            return new UIElement(grid, hit.RowIndex, hit.ColumnIndex);
        }

        public object GetContext(Type type)
        {
            if (rowIndex < 0) return null;
            if (type == typeof(UltraGridRow)) return grid.Rows[rowIndex];
            if (type == typeof(UltraGridCell) && columnIndex >= 0) return grid.Rows[rowIndex].Cells[((DataGridView)grid).Columns[columnIndex].Name];
            // Only UltraGridRow and UltraGridCell are given here; any other type, UltraGridColumn
            // included, gives null, where UltraGrid's elements return the column under the point.
            return null;
        }
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    public enum AllowGroupSwapping { Default, NotAllowed }
    public enum GroupByRowExpansionStyle { Default, Disabled }
    public enum HeaderClickAction { Default, Select, SortSingle, SortMulti }
    public enum SummaryDisplayAreas { Default, None }
    public enum ScrollStyle { Default, Immediate, Deferred }
    public enum ViewStyle { Default, SingleBand, MultiBand }
    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
    public enum CellClickAction { Default, Edit, RowSelect, CellSelect }
    public enum SelectType { Default, None, Single, Extended }
    public enum RowSizing { Default, Fixed, Free, AutoFixed, AutoFree }
    public enum RowSizingArea { Default, RowSelectorsOnly, EntireRow }
    public enum TipStyle { Default, Show, Hide }
    public enum ColumnStyle { Default, Edit, CheckBox, Image, Button, Color }
    public enum SortIndicator { None, Ascending, Descending }

    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void BeforeSortChangeEventHandler(object sender, BeforeSortChangeEventArgs e);

    public class DoubleClickRowEventArgs : EventArgs
    {
        internal DoubleClickRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; private set; }
    }

    public class CellEventArgs : EventArgs
    {
        internal CellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; private set; }
    }

    public class BeforeSortChangeEventArgs : EventArgs
    {
        internal BeforeSortChangeEventArgs(SortedColumnsCollection sortedColumns) { SortedColumns = sortedColumns; }
        public SortedColumnsCollection SortedColumns { get; private set; }
        public bool Cancel { get; set; }
    }

    public class UltraGrid : DataGridView
    {
        private readonly Dictionary<string, UltraGridColumn> columns = new Dictionary<string, UltraGridColumn>(StringComparer.OrdinalIgnoreCase);
        private DataRow activeRow, activeBeforeReset;
        private List<DataRow> selectedWhileDeleting, selectedBeforeReset, selectedRecords = new List<DataRow>();

        public event DoubleClickRowEventHandler DoubleClickRow;
        public event CellEventHandler ClickCellButton;
        public event BeforeSortChangeEventHandler BeforeSortChange;
        public event EventHandler AfterRowActivate;

        public UltraGrid()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            DisplayLayout = new UltraGridLayout(this);
            Selected = new Selected(this);
        }

        public UltraGridLayout DisplayLayout { get; private set; }
        public Selected Selected { get; private set; }
        public DefaultableBoolean UseFlatMode { get; set; }

        public new RowsCollection Rows
        {
            get { return new RowsCollection(this); }
        }

        internal DataView View
        {
            get { return DataSource as DataView; }
        }

        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                // Heard before the grid's binding rebuilds its rows from the view.
                if (value is DataView)
                {
                    ((DataView)value).ListChanged -= ViewResetting;
                    ((DataView)value).ListChanged += ViewResetting;
                }
                base.DataSource = value;
                if (View != null)
                {
                    View.Table.Columns.CollectionChanged -= TableColumnsChanged;
                    View.Table.Columns.CollectionChanged += TableColumnsChanged;
                    View.Table.RowDeleting -= TableRowDeleting;
                    View.Table.RowDeleting += TableRowDeleting;
                }
                SyncColumns();
            }
        }

        public void DataBind()
        {
            SyncColumns();
        }

        public UltraGridRow ActiveRow
        {
            get { return CurrentRow == null ? null : Rows[CurrentRow.Index]; }
            set
            {
                if (value == null)
                {
                    CurrentCell = null;
                    return;
                }
                DataGridViewColumn first = base.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).First();
                CurrentCell = base.Rows[value.Index].Cells[first.Index];
                // Setting ActiveRow also selects the row in this stub; in UltraGrid activation and
                // selection are kept apart, so an activated row is not added to Selected.Rows.
                base.Rows[value.Index].Selected = true;
            }
        }

        private void TableColumnsChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
        {
            SyncColumns();
        }

        // Every column of the bound table gets its grid column, in the table's order.
        internal void SyncColumns()
        {
            if (View == null) return;
            foreach (string key in columns.Keys.ToList())
            {
                if (!View.Table.Columns.Contains(key))
                {
                    columns.Remove(key);
                    if (base.Columns.Contains(key)) base.Columns.Remove(key);
                }
            }
            foreach (DataColumn c in View.Table.Columns)
            {
                if (!columns.ContainsKey(c.ColumnName)) columns[c.ColumnName] = new UltraGridColumn(this, c.ColumnName);
                columns[c.ColumnName].Apply();
            }
        }

        internal UltraGridColumn Column(string key)
        {
            if (!columns.ContainsKey(key)) SyncColumns();
            return columns[key];
        }

        internal void Sort(UltraGridColumn column, SortIndicator indicator)
        {
            foreach (UltraGridColumn c in columns.Values) c.SortIndicator = SortIndicator.None;
            column.SortIndicator = indicator;
            DisplayLayout.Bands[0].SortedColumns.Set(column);
            DisplayLayout.Bands[0].SortedColumns.RefreshSort(false);
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            HeaderClickAction action = DisplayLayout.Override.HeaderClickAction;
            if (action != HeaderClickAction.SortSingle && action != HeaderClickAction.SortMulti) return;
            UltraGridColumn column = Column(base.Columns[e.ColumnIndex].Name);
            SortIndicator indicator = column.SortIndicator == SortIndicator.Ascending ? SortIndicator.Descending : SortIndicator.Ascending;
            SortedColumnsCollection proposed = new SortedColumnsCollection(this);
            proposed.Set(new UltraGridColumn(this, column.Key) { SortIndicator = indicator });
            BeforeSortChangeEventArgs args = new BeforeSortChangeEventArgs(proposed);
            if (BeforeSortChange != null) BeforeSortChange(this, args);
            if (!args.Cancel) Sort(column, indicator);
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            RowActivated();
            Invalidate();
        }

        // A row's record is the view's item at the row's position.
        private static DataRow Record(DataGridViewRow row)
        {
            return ((DataRowView)row.DataBoundItem).Row;
        }

        // The selected records are kept as the selection changes: once the view is sorted, the
        // rows' positions give other records.
        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            selectedRecords = SelectedRows.Cast<DataGridViewRow>().Where(r => r.DataBoundItem != null).Select(Record).ToList();
        }

        // A reset of the view (a sort) rebuilds the grid's rows; the active and selected rows
        // follow their records, as they do in Infragistics.
        private void ViewResetting(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if (e.ListChangedType != System.ComponentModel.ListChangedType.Reset) return;
            activeBeforeReset = activeRow;
            selectedBeforeReset = selectedRecords;
        }

        private void ViewReset(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if (e.ListChangedType != System.ComponentModel.ListChangedType.Reset || selectedBeforeReset == null) return;
            DataGridViewRow active = base.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => Record(r) == activeBeforeReset);
            if (active != null) ActiveRow = Rows[active.Index];
            SelectRecords(selectedBeforeReset);
            selectedBeforeReset = null;
        }

        private void SelectRecords(List<DataRow> records)
        {
            ClearSelection();
            foreach (DataGridViewRow r in base.Rows)
            {
                if (records.Contains(Record(r))) r.Selected = true;
            }
        }

        // Heard after the grid has rebuilt its rows from the view.
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            CurrencyManager manager = (CurrencyManager)BindingContext[DataSource, DataMember];
            manager.ListChanged -= ViewReset;
            manager.ListChanged += ViewReset;
        }

        // AfterRowActivate is raised once for each row that becomes the current one; a row being
        // deleted never does.
        private void RowActivated()
        {
            DataRowView item = CurrentRow == null ? null : CurrentRow.DataBoundItem as DataRowView;
            DataRow row = item == null || (item.Row.RowState & (DataRowState.Detached | DataRowState.Deleted)) != 0 ? null : item.Row;
            if (row == activeRow) return;
            activeRow = row;
            if (row != null && AfterRowActivate != null) AfterRowActivate(this, EventArgs.Empty);
        }

        private void TableRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            selectedWhileDeleting = SelectedRows.Cast<DataGridViewRow>().Select(Record).Where(r => r != e.Row).ToList();
        }

        // A deleted row leaves the selection; the other selected rows stay selected, and no other
        // row takes its place.
        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            base.OnRowsRemoved(e);
            RowActivated();
            if (selectedWhileDeleting == null) return;
            SelectRecords(selectedWhileDeleting);
            selectedWhileDeleting = null;
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && DoubleClickRow != null) DoubleClickRow(this, new DoubleClickRowEventArgs(Rows[e.RowIndex]));
        }

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            UltraGridCell cell = Rows[e.RowIndex].Cells[base.Columns[e.ColumnIndex].Name];
            if (cell.Column.Style == ColumnStyle.Button && ClickCellButton != null) ClickCellButton(this, new CellEventArgs(cell));
        }

        // A check box shows checked for the value 1.
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(base.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)) return;
            e.PaintBackground(e.ClipBounds, (e.State & DataGridViewElementStates.Selected) != 0);
            Rectangle box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - 13) / 2, e.CellBounds.Y + (e.CellBounds.Height - 13) / 2, 13, 13);
            ControlPaint.DrawCheckBox(e.Graphics, box, Equals(e.Value, 1) ? ButtonState.Checked : ButtonState.Normal);
            e.Handled = true;
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            UltraGridColumn column = Column(base.Columns[e.ColumnIndex].Name);
            // The active row shows ActiveRowAppearance's colours, selected or not.
            Infragistics.Win.Appearance active = DisplayLayout.Bands[0].Override.ActiveRowAppearance;
            if (CurrentRow != null && e.RowIndex == CurrentRow.Index)
            {
                if (!active.BackColor.IsEmpty) e.CellStyle.BackColor = e.CellStyle.SelectionBackColor = active.BackColor;
                if (!active.ForeColor.IsEmpty) e.CellStyle.ForeColor = e.CellStyle.SelectionForeColor = active.ForeColor;
            }
            try
            {
                string text = column.ValueList == null ? null : column.ValueList.DisplayText(e.Value);
                if (text != null)
                {
                    e.Value = text;
                    e.FormattingApplied = true;
                }
                else if (column.Style == ColumnStyle.Image && e.Value is byte[])
                {
                    e.Value = Image.FromStream(new MemoryStream((byte[])e.Value));
                    e.FormattingApplied = true;
                }
                else if (column.Style == ColumnStyle.Color && e.Value is string && ((string)e.Value).Trim() != "")
                {
                    e.CellStyle.BackColor = ColorTranslator.FromHtml(((string)e.Value).Trim());
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public class GroupByBox
    {
        /// <summary>
        /// Hidden is only stored: no group-by box is ever drawn here, while UltraGrid shows one
        /// above the rows unless Hidden is true.
        /// </summary>
        public bool Hidden { get; set; }
    }

    public class RowScrollRegion
    {
        private readonly UltraGrid grid;

        internal RowScrollRegion(UltraGrid grid) { this.grid = grid; }

        public UltraGridRow FirstRow
        {
            get { return grid.Rows[grid.FirstDisplayedScrollingRowIndex]; }
            set { grid.FirstDisplayedScrollingRowIndex = value.Index; }
        }
    }

    public class ValueListsCollection
    {
        private readonly Dictionary<string, Infragistics.Win.ValueList> lists = new Dictionary<string, Infragistics.Win.ValueList>();

        public bool Exists(string key) { return lists.ContainsKey(key); }

        public Infragistics.Win.ValueList this[string key] { get { return lists[key]; } }

        public Infragistics.Win.ValueList Add(string key)
        {
            Infragistics.Win.ValueList list = new Infragistics.Win.ValueList { Key = key };
            lists.Add(key, list);
            return list;
        }
    }

    public class UltraGridLayout
    {
        private readonly UltraGrid grid;

        internal UltraGridLayout(UltraGrid grid)
        {
            this.grid = grid;
            GroupByBox = new GroupByBox();
            Override = new UltraGridOverride(grid);
            // This stub has a single band, so Bands[0] is the whole grid and ViewStyle has no
            // effect; UltraGrid builds a band for each level of related data.
            Bands = new[] { new UltraGridBand(grid) };
            // The layout's Appearance gets no Changed handler, so its colours never reach the
            // grid, which UltraGrid colours with them.
            Appearance = new Infragistics.Win.Appearance();
            ValueLists = new ValueListsCollection();
            RowScrollRegions = new[] { new RowScrollRegion(grid) };
        }

        public GroupByBox GroupByBox { get; private set; }
        public UltraGridOverride Override { get; private set; }
        public UltraGridBand[] Bands { get; private set; }
        public Infragistics.Win.Appearance Appearance { get; private set; }
        public ValueListsCollection ValueLists { get; private set; }
        public RowScrollRegion[] RowScrollRegions { get; private set; }
        public ScrollStyle ScrollStyle { get; set; }
        public bool UseFixedHeaders { get; set; }
        public ViewStyle ViewStyle { get; set; }
        /// <summary>
        /// AutoFitStyle is only stored: columns keep their Width here, while UltraGrid with
        /// ResizeAllColumns stretches them to fill the grid's width.
        /// </summary>
        public AutoFitStyle AutoFitStyle { get; set; }
        public Infragistics.Win.UIElementBorderStyle BorderStyle { get; set; }

        public RowsCollection Rows
        {
            get { return grid.Rows; }
        }

        public Infragistics.Win.UIElement UIElement
        {
            get { return new Infragistics.Win.UIElement(grid, -1, -1); }
        }
    }

    public class UltraGridOverride
    {
        private readonly UltraGrid grid;
        private DefaultableBoolean allowUpdate, rowSelectors;
        private SelectType selectTypeRow;
        private RowSizing rowSizing;

        internal UltraGridOverride(UltraGrid grid)
        {
            this.grid = grid;
            ActiveRowAppearance = new Infragistics.Win.Appearance();
            SelectedRowAppearance = new Infragistics.Win.Appearance();
            SelectedRowAppearance.Changed = () => grid.DefaultCellStyle.SelectionBackColor = SelectedRowAppearance.BackColor.IsEmpty ? SystemColors.Highlight : SelectedRowAppearance.BackColor;
        }

        /// <summary>
        /// AllowDelete is only stored; AllowUserToDeleteRows is fixed to false, so the Delete key
        /// never removes rows here, while UltraGrid lets it when AllowDelete is True.
        /// </summary>
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean AllowGroupBy { get; set; }
        public AllowGroupSwapping AllowGroupSwapping { get; set; }
        public DefaultableBoolean AllowRowFiltering { get; set; }
        public GroupByRowExpansionStyle GroupByRowExpansionStyle { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public Infragistics.Win.HeaderStyle RowSelectorStyle { get; set; }
        public SummaryDisplayAreas SummaryDisplayArea { get; set; }
        /// <summary>
        /// CellClickAction is only stored; a click here follows DataGridView's full-row selection
        /// whatever its value, where UltraGrid's Edit, RowSelect and CellSelect make a click act
        /// differently.
        /// </summary>
        public CellClickAction CellClickAction { get; set; }
        public RowSizingArea RowSizingArea { get; set; }
        /// <summary>
        /// CellMultiLine is only stored, so text never wraps within a cell here; UltraGrid wraps it
        /// when the value is True.
        /// </summary>
        public DefaultableBoolean CellMultiLine { get; set; }
        public Infragistics.Win.UIElementBorderStyle BorderStyleRow { get; set; }
        public Infragistics.Win.UIElementBorderStyle BorderStyleCell { get; set; }
        public Infragistics.Win.UIElementBorderStyle BorderStyleHeader { get; set; }
        public Infragistics.Win.UIElementBorderStyle BorderStyleRowSelector { get; set; }
        public TipStyle TipStyleCell { get; set; }
        public Infragistics.Win.Appearance ActiveRowAppearance { get; private set; }
        public Infragistics.Win.Appearance SelectedRowAppearance { get; private set; }

        public DefaultableBoolean AllowUpdate
        {
            get { return allowUpdate; }
            set { allowUpdate = value; grid.ReadOnly = value == DefaultableBoolean.False; }
        }

        public DefaultableBoolean RowSelectors
        {
            get { return rowSelectors; }
            set { rowSelectors = value; grid.RowHeadersVisible = value != DefaultableBoolean.False; }
        }

        public SelectType SelectTypeRow
        {
            get { return selectTypeRow; }
            set { selectTypeRow = value; grid.MultiSelect = value == SelectType.Extended; }
        }

        public RowSizing RowSizing
        {
            get { return rowSizing; }
            set { rowSizing = value; grid.AllowUserToResizeRows = value != RowSizing.Fixed; }
        }

        public int DefaultRowHeight
        {
            get { return grid.RowTemplate.Height; }
            // Through RowTemplate only rows the grid builds afterwards take this height; UltraGrid
            // applies DefaultRowHeight to rows already shown as well.
            set { grid.RowTemplate.Height = value; }
        }
    }

    public class UltraGridBand
    {
        private readonly UltraGrid grid;

        internal UltraGridBand(UltraGrid grid)
        {
            this.grid = grid;
            // The band's Override is a separate object: its setters that drive the grid act as the
            // layout's do, but HeaderClickAction is read only from DisplayLayout.Override and
            // ActiveRowAppearance only from this one, whereas in UltraGrid either can be set and
            // the band's values win over the layout's.
            Override = new UltraGridOverride(grid);
            SortedColumns = new SortedColumnsCollection(grid);
        }

        public UltraGridOverride Override { get; private set; }
        public SortedColumnsCollection SortedColumns { get; private set; }

        public ColumnsCollection Columns
        {
            get { return new ColumnsCollection(grid); }
        }
    }

    public class ColumnsCollection
    {
        private readonly UltraGrid grid;

        internal ColumnsCollection(UltraGrid grid) { this.grid = grid; }

        public UltraGridColumn this[string key] { get { return grid.Column(key); } }
    }

    public class SortedColumnsCollection
    {
        private readonly UltraGrid grid;
        private readonly List<UltraGridColumn> list = new List<UltraGridColumn>();

        internal SortedColumnsCollection(UltraGrid grid) { this.grid = grid; }

        public int Count { get { return list.Count; } }

        public UltraGridColumn this[int index] { get { return list[index]; } }

        internal void Set(UltraGridColumn column)
        {
            // Each Set replaces the earlier column, so even with SortMulti the rows sort by one
            // column only; UltraGrid then sorts by several when headers are clicked with Ctrl
            // held.
            list.Clear();
            list.Add(column);
        }

        public void Clear()
        {
            foreach (UltraGridColumn c in list) c.SortIndicator = SortIndicator.None;
            list.Clear();
            foreach (DataGridViewColumn c in grid.Columns) c.HeaderCell.SortGlyphDirection = SortOrder.None;
        }

        // The grid's rows are the view's, so the sort is the view's.
        public void RefreshSort(bool regroup)
        {
            // The regroup argument is ignored, as this stub has no group-by rows to rebuild.
            if (list.Count == 0 || grid.View == null) return;
            foreach (DataGridViewColumn c in grid.Columns) c.HeaderCell.SortGlyphDirection = SortOrder.None;
            UltraGridColumn column = list[0];
            bool descending = column.SortIndicator == SortIndicator.Descending;
            grid.View.Sort = string.Format("[{0}] {1}", column.Key, descending ? "DESC" : "ASC");
            grid.Columns[column.Key].HeaderCell.SortGlyphDirection = descending ? SortOrder.Descending : SortOrder.Ascending;
        }
    }

    public class ColumnHeader
    {
        private string caption;
        private readonly UltraGridColumn column;

        internal ColumnHeader(UltraGridColumn column)
        {
            this.column = column;
            // Apply reads only TextHAlign from this Appearance, so its colours never show on the
            // header, unlike in UltraGrid.
            Appearance = new Infragistics.Win.Appearance { Changed = column.Apply };
        }

        public Infragistics.Win.Appearance Appearance { get; private set; }

        public string Caption
        {
            get { return caption; }
            set { caption = value; column.Apply(); }
        }
    }

    public class UltraGridColumn
    {
        private readonly UltraGrid grid;
        private bool hidden;
        private int width = 100;
        private string format;
        private ColumnStyle style;
        private Infragistics.Win.ValueList valueList;

        internal UltraGridColumn(UltraGrid grid, string key)
        {
            this.grid = grid;
            Key = key;
            Header = new ColumnHeader(this);
            // Apply takes only the alignments from CellAppearance; its BackColor and ForeColor,
            // which UltraGrid paints on every cell of the column, are ignored here.
            CellAppearance = new Infragistics.Win.Appearance { Changed = Apply };
            // CellButtonAppearance gets no handler, so button cells keep DataGridView's own look
            // whatever it holds.
            CellButtonAppearance = new Infragistics.Win.Appearance();
        }

        public string Key { get; private set; }
        public ColumnHeader Header { get; private set; }
        public Infragistics.Win.Appearance CellAppearance { get; private set; }
        public Infragistics.Win.Appearance CellButtonAppearance { get; private set; }
        public object Tag { get; set; }
        public SortIndicator SortIndicator { get; set; }

        public int Index
        {
            get { return grid.View.Table.Columns.IndexOf(Key); }
        }

        public bool Hidden { get { return hidden; } set { hidden = value; Apply(); } }
        public int Width { get { return width; } set { width = value; Apply(); } }
        public string Format { get { return format; } set { format = value; Apply(); } }
        public ColumnStyle Style { get { return style; } set { style = value; Apply(); } }
        public Infragistics.Win.ValueList ValueList { get { return valueList; } set { valueList = value; Apply(); } }

        private static DataGridViewContentAlignment Alignment(Infragistics.Win.HAlign align)
        {
            switch (align)
            {
                case Infragistics.Win.HAlign.Left: return DataGridViewContentAlignment.MiddleLeft;
                case Infragistics.Win.HAlign.Center: return DataGridViewContentAlignment.MiddleCenter;
                case Infragistics.Win.HAlign.Right: return DataGridViewContentAlignment.MiddleRight;
                default: return DataGridViewContentAlignment.NotSet;
            }
        }

        // Builds or updates the DataGridView column that shows this one.
        internal void Apply()
        {
            DataView view = grid.View;
            if (view == null || !view.Table.Columns.Contains(Key)) return;
            DataColumn data = view.Table.Columns[Key];
            DataGridViewColumn c = grid.Columns.Contains(Key) ? grid.Columns[Key] : null;
            Type type = style == ColumnStyle.CheckBox ? typeof(DataGridViewCheckBoxColumn)
                : style == ColumnStyle.Image ? typeof(DataGridViewImageColumn)
                : style == ColumnStyle.Button ? typeof(DataGridViewButtonColumn)
                : typeof(DataGridViewTextBoxColumn);
            if (c == null || c.GetType() != type)
            {
                if (c != null) grid.Columns.Remove(c);
                c = (DataGridViewColumn)Activator.CreateInstance(type);
                c.Name = Key;
                c.DataPropertyName = Key;
                c.SortMode = DataGridViewColumnSortMode.Programmatic;
                grid.Columns.Insert(Math.Min(data.Ordinal, grid.Columns.Count), c);
            }
            DataGridViewCheckBoxColumn check = c as DataGridViewCheckBoxColumn;
            if (check != null)
            {
                check.TrueValue = 1;
                check.FalseValue = 0;
            }
            c.ValueType = data.DataType;
            c.HeaderText = Header.Caption ?? data.Caption;
            c.Visible = !hidden;
            c.Width = width;
            c.DefaultCellStyle.Format = format;
            Infragistics.Win.HAlign align = style == ColumnStyle.Image ? CellAppearance.ImageHAlign : CellAppearance.TextHAlign;
            c.DefaultCellStyle.Alignment = Alignment(align);
            c.HeaderCell.Style.Alignment = Alignment(Header.Appearance.TextHAlign);
        }
    }

    public class UltraGridCell
    {
        private readonly UltraGridRow row;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            this.row = row;
            Column = column;
            // It starts from the grid cell's colours, so a change of one keeps the other.
            DataGridViewCellStyle current = GridCell.Style;
            Appearance = new Infragistics.Win.Appearance { ForeColor = current.ForeColor, BackColor = current.BackColor };
            Appearance.Changed = () =>
            {
                DataGridViewCellStyle style = GridCell.Style;
                style.ForeColor = Appearance.ForeColor;
                style.BackColor = Appearance.BackColor;
            };
        }

        public UltraGridColumn Column { get; private set; }
        public UltraGridRow Row { get { return row; } }
        public Infragistics.Win.Appearance Appearance { get; private set; }

        internal DataGridViewCell GridCell
        {
            get { return ((DataGridView)row.Grid).Rows[row.Index].Cells[Column.Key]; }
        }

        // The value is the bound row's.
        public object Value
        {
            get { return row.DataRow[Column.Key]; }
            set { row.DataRow[Column.Key] = value; }
        }
    }

    public class CellsCollection : IEnumerable<UltraGridCell>
    {
        private readonly UltraGridRow row;

        internal CellsCollection(UltraGridRow row) { this.row = row; }

        public UltraGridCell this[string key] { get { return new UltraGridCell(row, row.Grid.Column(key)); } }

        public UltraGridCell this[int index] { get { return this[row.Grid.View.Table.Columns[index].ColumnName]; } }

        public IEnumerator<UltraGridCell> GetEnumerator()
        {
            foreach (DataColumn c in row.Grid.View.Table.Columns) yield return this[c.ColumnName];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraGridRow
    {
        internal UltraGridRow(UltraGrid grid, int index)
        {
            if (index < 0 || index >= ((DataGridView)grid).Rows.Count) throw new ArgumentOutOfRangeException("index");
            Grid = grid;
            Index = index;
        }

        internal UltraGrid Grid { get; private set; }
        public int Index { get; private set; }

        private DataGridViewRow GridRow
        {
            get { return ((DataGridView)Grid).Rows[Index]; }
        }

        internal DataRow DataRow
        {
            get { return ((DataRowView)GridRow.DataBoundItem).Row; }
        }

        public CellsCollection Cells
        {
            get { return new CellsCollection(this); }
        }

        public int Height
        {
            get { return GridRow.Height; }
            set { GridRow.Height = value; }
        }

        // In single selection, selecting a row activates it.
        public bool Selected
        {
            get { return GridRow.Selected; }
            set
            {
                if (value && !Grid.MultiSelect) Grid.ActiveRow = this;
                GridRow.Selected = value;
            }
        }

        public void PerformAutoSize()
        {
            Grid.AutoResizeRow(Index);
        }
    }

    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly UltraGrid grid;

        internal RowsCollection(UltraGrid grid) { this.grid = grid; }

        public int Count { get { return ((DataGridView)grid).Rows.Count; } }

        /// <summary>
        /// Each access builds a new UltraGridRow, so two reads of one row are different objects
        /// holding no state of their own; UltraGrid keeps one row object for each data row.
        /// </summary>
        public UltraGridRow this[int index] { get { return new UltraGridRow(grid, index); } }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SelectedRowsCollection
    {
        private readonly List<UltraGridRow> rows;

        internal SelectedRowsCollection(UltraGrid grid)
        {
            rows = ((DataGridView)grid).SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).Select(i => grid.Rows[i]).ToList();
        }

        public int Count { get { return rows.Count; } }

        public UltraGridRow this[int index] { get { return rows[index]; } }
    }

    public class Selected
    {
        private readonly UltraGrid grid;

        internal Selected(UltraGrid grid) { this.grid = grid; }

        public SelectedRowsCollection Rows { get { return new SelectedRowsCollection(grid); } }
    }
}
