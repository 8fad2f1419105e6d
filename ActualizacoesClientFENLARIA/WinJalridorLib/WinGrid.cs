/*
 * Shows tabular data in an Infragistics UltraGrid hosted in a user control, with every row kept in
 * one DataTable that the grid sees through a DataView, so sorting and filtering act on the view
 * and grid row indexes map back to DataRows through that view. Callers first define columns with
 * CriaColuna, which turns marker types such as Image, CheckBox, Color and Button into storage
 * types and grid styles. They then fill rows directly, copy them from another DataTable, or run a
 * stored base query against SQL Server or SQL Server CE, as chosen by TipoSQL. Loading, deleting
 * and checkbox changes raise events that let the host skip rows, cancel deletions or react to
 * changes. A column created with the name numregisto becomes the table's primary key at the end of
 * each load, which the single-row refresh in UpdateRegisto depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace WinJalridorLib {
    public class WinGrid : System.Windows.Forms.UserControl {
        private System.ComponentModel.IContainer components;
        private UltraGrid grid;
        /// <summary>
        /// Cell under the pointer at the last mouse-up; the checkbox context-menu handlers read its
        /// column to know which column to change.
        /// </summary>
        private UltraGridCell mvActiveCell;
        /// <summary>
        /// DataRow of the row last activated in the grid, returned by RegistoSeleccionado and used
        /// by UpdateRegistoSeleccionado to find the record number.
        /// </summary>
        private DataRow dr;
        private bool mvMultiSelect;
        /// <summary>
        /// Optional progress bar supplied by the host; when set, each load sets its range to the
        /// row count and advances it per row.
        /// </summary>
        private ProgressBar pg;
        /// <summary>
        /// Image column last right-clicked, handed to the full-size image viewer from the image
        /// context menu.
        /// </summary>
        private UltraGridColumn ColunaActivaImagem;
        /// <summary>
        /// Modifier state recorded on every key down and key up; grid_MouseUp reads ControlDown to
        /// turn clicks on image cells into resize steps.
        /// </summary>
        private bool ControlDown;
        private bool ShiftDown;
        private bool AltDown;
        /// <summary>
        /// Client size minus fixed margins of 30 and 40 pixels, recomputed at construction, on
        /// paint and on resize.
        /// </summary>
        private int gridClientWidth;
        private int gridClientHeight;
        /// <summary>
        /// Table name put in front of NumRegisto in the single-row refresh query, for example Doc
        /// gives Doc.NumRegisto.
        /// </summary>
        private string mvTabelaNumRegisto;
        private ContextMenuStrip mnuImagens;
        private ToolStripMenuItem mnuTamanhoMinimo;
        private ToolStripMenuItem mnuTamanhoCol;
        private ToolStripMenuItem mnuTamanhoMax;
        private ContextMenuStrip mnuCheckBox;
        private ToolStripMenuItem mnuCheckBoxInverte;
        private ToolStripMenuItem mnuCheckBoxLigaTodos;
        private ToolStripMenuItem mnuCheckBoxDesligaTodos;

        public event GridDoubleClickEventHandler onGridDoubleClick;
        public event GridRowSelClickEventHandler onGridSelClick;
        public event GridEliminaVariasLinhasEventHandler onEliminaLinha;
        public event GridCarregaRegistoSQLEventHandler onCarregaRegistoSQL;
        public event GridCheckedChangeEventHandler onCheckedChanged;
        public event GridBeginMultiChecked onBeginMultiChecked;
        public event GridEndMultiChecked onEndMultiChecked;
        public event GridCellButtonClick onCellButtonClick;

        /// <summary>
        /// dsBase contains dt, and view wraps dt; LimpaMesmoTudo replaces dt and view but keeps
        /// this same DataSet object.
        /// </summary>
        private DataSet dsBase = new DataSet();
        private DataTable dt = new DataTable("Tabela");
        private DataView view = new DataView();
        /// <summary>
        /// Holds the numregisto column once CriaColunaBase sees it; it is assigned to dt.PrimaryKey
        /// at the end of every load so rows can be found by record number.
        /// </summary>
        private DataColumn[] PrimaryKeys = new DataColumn[1];
        /// <summary>
        /// Two connections are kept, and TipoSQL picks which one ConnectionString, Carrega and
        /// UpdateRegisto use.
        /// </summary>
        private System.Data.SqlClient.SqlConnection connDB = new System.Data.SqlClient.SqlConnection();
        private System.Data.SqlServerCe.SqlCeConnection connDBSQLCE = new System.Data.SqlServerCe.SqlCeConnection();
        /// <summary>
        /// U selects the last table row after adding; any other value, including the initial P,
        /// selects grid row 0.
        /// </summary>
        private string AutoSelecciona = "P";
        /// <summary>
        /// Base query kept from the last non-empty Carrega call and reused by later reloads;
        /// UpdateRegisto appends and-conditions to it, so it needs to already end in a WHERE
        /// clause.
        /// </summary>
        private string FirstSQL = "";
        private string OrderBy = "";
        private string GroupBy = "";
        /// <summary>
        /// When true, loads fix every row at the default height; when false, rows auto-size to
        /// their content, for example to the images they show.
        /// </summary>
        private bool imagensNoTamanhoMinimo = true;
        /// <summary>
        /// Default row height of 22, reapplied by AlturaLinhas and by the minimum-size image menu.
        /// </summary>
        private int mvAlturaLinha = 22;
        /// <summary>
        /// SQL, compared without case, selects SqlClient; any other value selects SqlServerCe.
        /// </summary>
        private string m_tiposql = "SQL";
        /// <summary>
        /// When false, image cells ignore right-click and Ctrl+click, so no image menu or resizing
        /// happens.
        /// </summary>
        private bool m_MostraMenuContextoImage = true;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid is read-only, has no group-by box, no row filtering and no
        /// deletion, a header click sorts by one column, and two context menus (image size and
        /// checkbox bulk actions) have their click handlers wired here.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.grid = new UltraGrid();
            this.mnuImagens = new ContextMenuStrip(this.components);
            this.mnuTamanhoMax = new ToolStripMenuItem();
            this.mnuTamanhoMinimo = new ToolStripMenuItem();
            this.mnuTamanhoCol = new ToolStripMenuItem();
            this.mnuCheckBox = new ContextMenuStrip(this.components);
            this.mnuCheckBoxInverte = new ToolStripMenuItem();
            this.mnuCheckBoxLigaTodos = new ToolStripMenuItem();
            this.mnuCheckBoxDesligaTodos = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.mnuImagens.SuspendLayout();
            this.mnuCheckBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.DisplayLayout.GroupByBox.Hidden = true;
            this.grid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.AllowGroupSwapping = AllowGroupSwapping.NotAllowed;
            this.grid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.grid.DisplayLayout.Override.GroupByRowExpansionStyle = GroupByRowExpansionStyle.Disabled;
            this.grid.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
            this.grid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
            this.grid.DisplayLayout.Override.RowSelectorStyle = Infragistics.Win.HeaderStyle.Standard;
            this.grid.DisplayLayout.Override.SummaryDisplayArea = SummaryDisplayAreas.None;
            this.grid.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.grid.DisplayLayout.UseFixedHeaders = true;
            this.grid.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
            this.grid.Dock = DockStyle.Fill;
            this.grid.Location = new Point(0, 0);
            this.grid.Name = "grid";
            this.grid.Size = new Size(420, 285);
            this.grid.TabIndex = 0;
            this.grid.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.grid.DoubleClickRow += new DoubleClickRowEventHandler(this.grid_DoubleClickRow);
            // 
            // mnuImagens
            // 
            this.mnuImagens.Items.AddRange(new ToolStripItem[] {
                this.mnuTamanhoMax,
                this.mnuTamanhoMinimo,
                this.mnuTamanhoCol});
            this.mnuImagens.Name = "mnuImagens";
            this.mnuImagens.Size = new Size(197, 70);
            // 
            // mnuTamanhoMax
            // 
            this.mnuTamanhoMax.Name = "mnuTamanhoMax";
            this.mnuTamanhoMax.Size = new Size(196, 22);
            this.mnuTamanhoMax.Text = "Ver no tamanho real";
            this.mnuTamanhoMax.Click += new EventHandler(this.mnuTamanhoMax_Click);
            // 
            // mnuTamanhoMinimo
            // 
            this.mnuTamanhoMinimo.Name = "mnuTamanhoMinimo";
            this.mnuTamanhoMinimo.Size = new Size(196, 22);
            this.mnuTamanhoMinimo.Text = "Ver no tamanho mínimo";
            this.mnuTamanhoMinimo.Click += new EventHandler(this.mnuTamanhoMinimo_Click);
            // 
            // mnuTamanhoCol
            // 
            this.mnuTamanhoCol.Name = "mnuTamanhoCol";
            this.mnuTamanhoCol.Size = new Size(196, 22);
            this.mnuTamanhoCol.Text = "Ajustar prop. à coluna";
            this.mnuTamanhoCol.Click += new EventHandler(this.mnuTamanhoCol_Click);
            // 
            // mnuCheckBox
            // 
            this.mnuCheckBox.Items.AddRange(new ToolStripItem[] {
                this.mnuCheckBoxInverte,
                this.mnuCheckBoxLigaTodos,
                this.mnuCheckBoxDesligaTodos});
            this.mnuCheckBox.Name = "mnuCheckBox";
            this.mnuCheckBox.Size = new Size(152, 70);
            // 
            // mnuCheckBoxInverte
            // 
            this.mnuCheckBoxInverte.Name = "mnuCheckBoxInverte";
            this.mnuCheckBoxInverte.Size = new Size(151, 22);
            this.mnuCheckBoxInverte.Text = "Inverter";
            this.mnuCheckBoxInverte.Click += new EventHandler(this.mnuCheckBoxInverte_Click);
            // 
            // mnuCheckBoxLigaTodos
            // 
            this.mnuCheckBoxLigaTodos.Name = "mnuCheckBoxLigaTodos";
            this.mnuCheckBoxLigaTodos.Size = new Size(151, 22);
            this.mnuCheckBoxLigaTodos.Text = "Liga Todos";
            this.mnuCheckBoxLigaTodos.Click += new EventHandler(this.mnuCheckBoxLigaTodos_Click);
            // 
            // mnuCheckBoxDesligaTodos
            // 
            this.mnuCheckBoxDesligaTodos.Name = "mnuCheckBoxDesligaTodos";
            this.mnuCheckBoxDesligaTodos.Size = new Size(151, 22);
            this.mnuCheckBoxDesligaTodos.Text = "Desliga Todos";
            this.mnuCheckBoxDesligaTodos.Click += new EventHandler(this.mnuCheckBoxDesligaTodos_Click);
            // 
            // WinGrid
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "WinGrid";
            this.Size = new Size(420, 285);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.mnuImagens.ResumeLayout(false);
            this.mnuCheckBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The view is bound to dt and the grid bound to the view before any band settings, so
        /// Bands[0] is the band built for this view; then row selection, active-row colours, dotted
        /// borders and all mouse, key, sort and button handlers are set up.
        /// </summary>
        public WinGrid() {
            InitializeComponent();
            view.Table = dt;
            dsBase.Tables.Add(dt);
            grid.DisplayLayout.GroupByBox.Hidden = true;
            grid.DataSource = view;
            grid.DataBind();
            gridClientWidth = grid.ClientSize.Width - 30;
            gridClientHeight = grid.ClientSize.Height - 40;
            grid.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;
            grid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            grid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            grid.DisplayLayout.Bands[0].Override.SelectTypeRow = SelectType.Single;
            grid.DisplayLayout.Bands[0].Override.ActiveRowAppearance.BackColor = Color.LightBlue;
            grid.DisplayLayout.Bands[0].Override.ActiveRowAppearance.ForeColor = Color.Black;
            grid.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
            grid.DisplayLayout.Override.RowSizingArea = RowSizingArea.EntireRow;
            grid.DisplayLayout.Override.CellMultiLine = Infragistics.Win.DefaultableBoolean.False;
            grid.DisplayLayout.Bands[0].Override.DefaultRowHeight = mvAlturaLinha;
            grid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            grid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            grid.DisplayLayout.Override.BorderStyleHeader = Infragistics.Win.UIElementBorderStyle.Dotted;
            grid.DisplayLayout.Override.BorderStyleRowSelector = Infragistics.Win.UIElementBorderStyle.Dotted;
            grid.AfterRowActivate += new EventHandler(grid_AfterRowActivate);
            grid.MouseUp += new MouseEventHandler(grid_MouseUp);
            grid.KeyUp += new KeyEventHandler(grid_KeyUp);
            grid.KeyDown += new KeyEventHandler(grid_KeyDown);
            grid.MouseEnter += new EventHandler(grid_MouseEnter);
            grid.MouseMove += new MouseEventHandler(grid_MouseMove);
            grid.Resize += new EventHandler(grid_Resize);
            grid.Paint += new PaintEventHandler(grid_Paint);
            grid.MouseHover += new EventHandler(grid_MouseHover);
            grid.ClickCellButton += new CellEventHandler(grid_ClickCellButton);
            grid.BeforeSortChange += new BeforeSortChangeEventHandler(grid_BeforeSortChange);
        }

        /// <summary>
        /// Copies the grid's header sort into view.Sort so the DataView order matches the order on
        /// screen; the handlers that turn a grid row index into view[index] rely on this. Clicking
        /// Nome ascending gives the sort text Nome asc. Only the first sorted column is used, and
        /// when the grid reports no sorted columns the view keeps its previous sort.
        /// </summary>
        private void grid_BeforeSortChange(object sender, BeforeSortChangeEventArgs e) {
            if (e.SortedColumns.Count > 0) {
                string direccao = "";
                string coluna = e.SortedColumns[0].Key;
                if (e.SortedColumns[0].SortIndicator == SortIndicator.Ascending) {
                    direccao = "asc";
                } else if (e.SortedColumns[0].SortIndicator == SortIndicator.Descending) {
                    direccao = "desc";
                }
                view.Sort = string.Format("{0} {1}", coluna, direccao);
            }
        }

        /// <summary>
        /// Asks the band to sort its rows again by the columns already marked as sorted, for
        /// example after row values were changed in code.
        /// </summary>
        public void RefreshSort() {
            grid.DisplayLayout.Bands[0].SortedColumns.RefreshSort(false);
        }

        /// <summary>
        /// Builds a new table on each read, listing name, caption and data type for every
        /// DataColumn whose grid column is visible; hidden columns are left out.
        /// </summary>
        public DataTable WinPescaColunasDataSource {
            get {
                DataTable colunas = new DataTable("Colunas");
                colunas.Columns.Add(new DataColumn("Campo", typeof(string)));
                colunas.Columns.Add(new DataColumn("Caption", typeof(string)));
                colunas.Columns.Add(new DataColumn("Tipo", typeof(Type)));
                foreach (DataColumn coluna in dt.Columns) {
                    UltraGridColumn gridColumn = grid.DisplayLayout.Bands[0].Columns[coluna.ColumnName];
                    if (!gridColumn.Hidden) {
                        colunas.Rows.Add(new object[] { coluna.ColumnName, coluna.Caption, coluna.DataType });
                    }
                }
                return colunas;
            }
        }

        public DataSet ConteudoGridDataSet {
            get { return dsBase; }
        }

        public string TipoSQL {
            get { return m_tiposql; }
            set { m_tiposql = value; }
        }

        /// <summary>
        /// Reads and writes the connection that matches TipoSQL at the moment of the call; each
        /// connection keeps its own string, so changing TipoSQL afterwards exposes the other one.
        /// </summary>
        public string ConnectionString {
            get {
                if (TipoSQL.ToLower() == "sql") {
                    return connDB.ConnectionString;
                }
                return connDBSQLCE.ConnectionString;
            }
            set {
                if (TipoSQL.ToLower() == "sql") {
                    connDB.ConnectionString = value;
                    return;
                }
                connDBSQLCE.ConnectionString = value;
            }
        }

        /// <summary>
        /// Grid rows in display order, which after a sort is the same order as the view.
        /// </summary>
        public RowsCollection Rows {
            get { return grid.Rows; }
        }

        /// <summary>
        /// Turns the clicked cell's grid row into its DataRow through the view and raises
        /// onCellButtonClick with the column key and that row.
        /// </summary>
        private void grid_ClickCellButton(object sender, CellEventArgs e) {
            UltraGridColumn coluna = e.Cell.Column;
            UltraGridRow linha = e.Cell.Row;
            DataRow row = view[linha.Index].Row;
            string key = coluna.Key;
            if (onCellButtonClick != null) {
                onCellButtonClick(this, key, row);
            }
        }

        /// <summary>
        /// Hit-tests a point in grid coordinates and returns the cell under it, or null when there
        /// is no cell there or the lookup throws.
        /// </summary>
        private UltraGridCell CelulaActiva(Point pos) {
            UltraGridCell cell = null;
            try {
                Infragistics.Win.UIElement element = grid.DisplayLayout.UIElement.ElementFromPoint(pos);
                cell = (UltraGridCell)element.GetContext(typeof(UltraGridCell));
            } catch {
            }
            return cell;
        }

        private void grid_Paint(object sender, PaintEventArgs e) {
            gridClientWidth = grid.ClientSize.Width - 30;
            gridClientHeight = grid.ClientSize.Height - 40;
        }

        private void grid_Resize(object sender, EventArgs e) {
            gridClientWidth = grid.ClientSize.Width - 30;
            gridClientHeight = grid.ClientSize.Height - 40;
        }

        private void grid_MouseHover(object sender, EventArgs e) {
        }

        /// <summary>
        /// Hides cell tooltips while the pointer is over a Color-style column and shows them over
        /// any other cell; the setting is layout-wide and stays until the pointer reaches another
        /// cell. Hit-test failures are ignored.
        /// </summary>
        private void grid_MouseMove(object sender, MouseEventArgs e) {
            try {
                Infragistics.Win.UIElement element = grid.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y));
                UltraGridCell cell = (UltraGridCell)element.GetContext(typeof(UltraGridCell));
                if (cell != null) {
                    UltraGridColumn coluna = cell.Column;
                    if (coluna.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.Color) {
                        grid.DisplayLayout.Override.TipStyleCell = TipStyle.Hide;
                    } else {
                        grid.DisplayLayout.Override.TipStyleCell = TipStyle.Show;
                    }
                }
            } catch {
            }
        }

        private void grid_MouseEnter(object sender, EventArgs e) {
        }

        /// <summary>
        /// With plain Up or Down, the selected-row background is set to the grid background so only
        /// the light-blue active row stands out while moving by keyboard; KeyUp sets it back to the
        /// system highlight colour.
        /// </summary>
        private void grid_KeyDown(object sender, KeyEventArgs e) {
            ControlDown = e.Control;
            AltDown = e.Alt;
            ShiftDown = e.Shift;
            if (!e.Control && !e.Shift) {
                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) {
                    grid.DisplayLayout.Override.SelectedRowAppearance.BackColor = grid.DisplayLayout.Appearance.BackColor;
                }
            }
        }

        private void grid_KeyUp(object sender, KeyEventArgs e) {
            ControlDown = e.Control;
            AltDown = e.Alt;
            ShiftDown = e.Shift;
            grid.DisplayLayout.Override.SelectedRowAppearance.BackColor = SystemColors.Highlight;
        }

        /// <summary>
        /// Handles clicks on rows. A right-click selects the row first so the menus act on it.
        /// CheckBox cells: right shows the bulk menu; left flips 0 and 1 with 1 - value, for
        /// example 1 becomes 0. Image cells: Ctrl+right shrinks by 50 percent and Ctrl+left grows
        /// by 50 percent, then the row is scrolled to the top. A plain right-click on a non-empty
        /// image opens the size menu. Every click on a row ends with onGridSelClick. Any exception
        /// stops the handling without a message.
        /// </summary>
        private void grid_MouseUp(object sender, MouseEventArgs e) {
            try {
                Infragistics.Win.UIElement element = grid.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X, e.Y));
                UltraGridRow linha = (UltraGridRow)element.GetContext(typeof(UltraGridRow));
                if (linha != null) {
                    if (e.Button == MouseButtons.Right) {
                        SeleccionaLinha(linha.Index);
                    }
                    UltraGridCell cell = (UltraGridCell)element.GetContext(typeof(UltraGridCell));
                    mvActiveCell = cell;
                    if (cell != null) {
                        UltraGridColumn coluna = cell.Column;
                        if (coluna.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox) {
                            if (e.Button == MouseButtons.Right) {
                                mnuCheckBox.Show(Cursor.Position);
                            } else if (e.Button == MouseButtons.Left) {
                                // The grid is read-only (AllowUpdate False), so checkbox toggles
                                // are written here in code; the cell value is cast to int,
                                // matching the int storage CriaColunaBase gives CheckBox columns.
                                cell.Value = 1 - (int)cell.Value;
                                // Commits the edit on the DataRowView so the DataRow already holds
                                // the new value when onCheckedChanged reads it.
                                view[linha.Index].EndEdit();
                                if (onCheckedChanged != null) {
                                    onCheckedChanged(this, coluna.Key, view[linha.Index].Row);
                                }
                            }
                        } else if (coluna.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.Image && m_MostraMenuContextoImage) {
                            if (e.Button == MouseButtons.Right) {
                                if (ControlDown) {
                                    AumentaTamanhoCelulaImagem(cell, -50m);
                                    grid.DisplayLayout.RowScrollRegions[0].FirstRow = cell.Row;
                                } else {
                                    ColunaActivaImagem = coluna;
                                    if (cell.Value.ToString() != "") {
                                        mnuImagens.Show(Cursor.Position);
                                    }
                                }
                            } else if (e.Button == MouseButtons.Left && ControlDown) {
                                AumentaTamanhoCelulaImagem(cell, 50m);
                                grid.DisplayLayout.RowScrollRegions[0].FirstRow = cell.Row;
                            }
                        }
                    }
                    if (onGridSelClick != null) {
                        onGridSelClick(this, view[linha.Index].Row);
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Caches the DataRow of the newly active row and raises onGridSelClick, so one click that
        /// changes the active row can raise the event both here and in grid_MouseUp. Errors, such
        /// as no active row, are ignored.
        /// </summary>
        private void grid_AfterRowActivate(object sender, EventArgs e) {
            try {
                int index = grid.ActiveRow.Index;
                dr = view[index].Row;
                if (onGridSelClick != null) {
                    onGridSelClick(this, dr);
                }
            } catch {
            }
        }

        /// <summary>
        /// Sets the height for new rows and also resizes every existing top-level row; the value is
        /// stored so the minimum-size menu can go back to it.
        /// </summary>
        public void AlturaLinhas(int value) {
            grid.DisplayLayout.Bands[0].Override.DefaultRowHeight = value;
            mvAlturaLinha = value;
            foreach (UltraGridRow linha in grid.Rows) {
                linha.Height = value;
            }
        }

        /// <summary>
        /// Each flag picks dotted or no border for its element: the whole control, rows, cells,
        /// headers and row selectors.
        /// </summary>
        public void SetBorder(bool control, bool row, bool cell, bool header, bool rowselector) {
            grid.DisplayLayout.BorderStyle = control ? Infragistics.Win.UIElementBorderStyle.Dotted : Infragistics.Win.UIElementBorderStyle.None;
            grid.DisplayLayout.Override.BorderStyleRow = row ? Infragistics.Win.UIElementBorderStyle.Dotted : Infragistics.Win.UIElementBorderStyle.None;
            grid.DisplayLayout.Override.BorderStyleCell = cell ? Infragistics.Win.UIElementBorderStyle.Dotted : Infragistics.Win.UIElementBorderStyle.None;
            grid.DisplayLayout.Override.BorderStyleHeader = header ? Infragistics.Win.UIElementBorderStyle.Dotted : Infragistics.Win.UIElementBorderStyle.None;
            grid.DisplayLayout.Override.BorderStyleRowSelector = rowselector ? Infragistics.Win.UIElementBorderStyle.Dotted : Infragistics.Win.UIElementBorderStyle.None;
        }

        /// <summary>
        /// True allows extended row selection; false returns to single selection and sets the
        /// selected-row background to the grid background, leaving the active-row colour as the
        /// visible marker.
        /// </summary>
        public bool MultiSelect {
            get { return mvMultiSelect; }
            set {
                mvMultiSelect = value;
                if (value) {
                    grid.DisplayLayout.Bands[0].Override.SelectTypeRow = SelectType.Extended;
                    return;
                }
                grid.DisplayLayout.Override.SelectedRowAppearance.BackColor = grid.DisplayLayout.Appearance.BackColor;
                grid.DisplayLayout.Bands[0].Override.SelectTypeRow = SelectType.Single;
            }
        }

        /// <summary>
        /// Index of the active grid row; when no row is active, ActiveRow is null and reading this
        /// fails.
        /// </summary>
        public int RegistoSeleccionadoIndex {
            get { return grid.ActiveRow.Index; }
        }

        public DataRow RegistoSeleccionado {
            get { return dr; }
        }

        public ProgressBar BarraProgresso {
            get { return pg; }
            set { pg = value; }
        }

        public bool ImagensNoTamanhoMinimo {
            get { return imagensNoTamanhoMinimo; }
            set { imagensNoTamanhoMinimo = value; }
        }

        public string TabelaNumRegisto {
            get { return mvTabelaNumRegisto; }
            set { mvTabelaNumRegisto = value; }
        }

        /// <summary>
        /// Text placed after Order By on every load and single-row refresh; an empty string adds no
        /// clause.
        /// </summary>
        public string SQLOrderBy {
            get { return OrderBy; }
            set { OrderBy = value; }
        }

        /// <summary>
        /// Text placed after Group By, before any Order By, on every load and single-row refresh;
        /// an empty string adds no clause.
        /// </summary>
        public string SQLGroupBy {
            get { return GroupBy; }
            set { GroupBy = value; }
        }

        /// <summary>
        /// Changes only the grid header; DataColumn.Caption stays the same, so
        /// WinPescaColunasDataSource still reports the caption given to CriaColuna.
        /// </summary>
        public void MudaCaptionColuna(string Name, string NovoCaption) {
            grid.DisplayLayout.Bands[0].Columns[Name].Header.Caption = NovoCaption;
        }

        /// <summary>
        /// Hidden columns also drop out of WinPescaColunasDataSource.
        /// </summary>
        public void EscondeMostraColuna(string Name, bool Hidden) {
            grid.DisplayLayout.Bands[0].Columns[Name].Hidden = Hidden;
        }

        /// <summary>
        /// Does nothing unless MultiSelect is on; otherwise marks each top-level grid row as
        /// selected.
        /// </summary>
        public void SeleccionaTodos() {
            if (mvMultiSelect) {
                Cursor.Current = Cursors.WaitCursor;
                int total = grid.Rows.Count;
                if (total > 0) {
                    Cursor.Current = Cursors.WaitCursor;
                    for (int i = 0; i <= total - 1; i++) {
                        grid.Rows[i].Selected = true;
                    }
                    Cursor.Current = Cursors.Default;
                }
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Grid indexes of the selected rows, in the order of the grid's selection collection.
        /// </summary>
        public object[] RegistosSeleccionados() {
            return RegistosSeleccionadosPorTipo(0, "");
        }

        /// <summary>
        /// Values of the named column from each selected row.
        /// </summary>
        public object[] RegistosSeleccionados(string Coluna) {
            return RegistosSeleccionadosPorTipo(1, Coluna);
        }

        /// <summary>
        /// Type 0 collects row indexes and type 1 collects cell values of Coluna; any other type
        /// leaves every element null. With nothing selected the result is an empty array.
        /// </summary>
        private object[] RegistosSeleccionadosPorTipo(int tipo, string Coluna) {
            Cursor.Current = Cursors.WaitCursor;
            int total = grid.Selected.Rows.Count;
            object[] registos = new object[total];
            for (int i = 0; i <= total - 1; i++) {
                if (tipo == 0) {
                    registos[i] = grid.Selected.Rows[i].Index;
                } else if (tipo == 1) {
                    registos[i] = grid.Selected.Rows[i].Cells[Coluna].Value;
                }
            }
            Cursor.Current = Cursors.Default;
            return registos;
        }

        /// <summary>
        /// Index is in view order. The handler gets the row and can set cancela to true to keep it;
        /// otherwise the row is removed from the table and so from the grid.
        /// </summary>
        public void EliminaLinha(int index) {
            DataRow row = view[index].Row;
            bool cancela = false;
            if (onEliminaLinha != null) {
                onEliminaLinha(this, row, ref cancela);
            }
            if (!cancela) {
                dt.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Always works on the first selected row. Removing a row takes it out of the grid
        /// selection and a cancelled row is deselected, so each pass shrinks the selection until it
        /// is empty or the table has no rows. Handler exceptions are ignored, and the row is
        /// removed unless cancela was already set. Afterwards the row at the first selected index
        /// is selected: with rows 0 to 9 and rows 3 and 4 deleted, the row that was 5 becomes row 3
        /// and is selected; if that index is past the end, the last row is selected.
        /// </summary>
        public void EliminaLinhasSeleccionadas() {
            Cursor.Current = Cursors.WaitCursor;
            int primeiraLinha = 0;
            if (grid.Selected.Rows.Count > 0) {
                primeiraLinha = grid.Selected.Rows[0].Index;
            }
            while (grid.Selected.Rows.Count > 0) {
                int index = grid.Selected.Rows[0].Index;
                DataRow row = view[index].Row;
                bool cancela = false;
                try {
                    if (onEliminaLinha != null) {
                        onEliminaLinha(this, row, ref cancela);
                    }
                } catch {
                }
                if (!cancela) {
                    dt.Rows.Remove(row);
                } else {
                    grid.Selected.Rows[0].Selected = false;
                }
                if (dt.Rows.Count == 0) {
                    break;
                }
            }
            if (primeiraLinha <= view.Count - 1) {
                SeleccionaLinha(primeiraLinha);
            } else if (view.Count > 0) {
                SeleccionaLinha(view.Count - 1);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Values are positional and follow dt.Columns order. A blank value for a DateTime column
        /// becomes DBNull, since an empty string cannot be stored as DateTime. The index to select
        /// counts table rows, while SeleccionaLinha uses grid order, so under a sort the last table
        /// row is not always the last grid row.
        /// </summary>
        public DataRow AdicionaLinha(params object[] registo) {
            for (int i = 0; i < registo.Length; i++) {
                if (dt.Columns[i].DataType == typeof(DateTime) && registo[i].ToString().Trim() == "") {
                    registo[i] = DBNull.Value;
                }
            }
            DataRow row = dt.Rows.Add(registo);
            int index;
            if (AutoSelecciona == "U") {
                index = dt.Rows.Count - 1;
            } else {
                index = 0;
            }
            SeleccionaLinha(index);
            return row;
        }

        /// <summary>
        /// Creates a row with the table schema but does not add it, so the returned row is not part
        /// of the table or grid until it is added to dt.
        /// </summary>
        public DataRow AdicionaLinha() {
            DataRow row = dt.NewRow();
            int index;
            if (AutoSelecciona == "U") {
                index = dt.Rows.Count - 1;
            } else {
                index = 0;
            }
            SeleccionaLinha(index);
            return row;
        }

        /// <summary>
        /// Index is in grid display order; an index out of range is ignored without a message.
        /// </summary>
        public void SeleccionaLinha(int index) {
            try {
                UltraGridRow linha = grid.Rows[index];
                grid.ActiveRow = linha;
                linha.Selected = true;
            } catch {
            }
        }

        /// <summary>
        /// The same Format string is used by LeConteudo when it formats dates for display.
        /// </summary>
        public void FormatoColuna(string Name, string Formato) {
            grid.DisplayLayout.Bands[0].Columns[Name].Format = Formato;
        }

        /// <summary>
        /// Missing source columns get DBNull as their default value when rows are loaded.
        /// </summary>
        public void CriaColuna(string Name, string Caption, Type Tipo, int Width, string Align, string Formato, string Lista, bool Hidden, bool colCheckbox) {
            CriaColunaBase(Name, Caption, Tipo, Width, Align, Formato, Lista, Hidden, DBNull.Value);
        }

        public void CriaColuna(string Name, string Caption, Type Tipo, int Width, string Align, string Formato, string Lista, bool Hidden, object defaultvalue) {
            CriaColunaBase(Name, Caption, Tipo, Width, Align, Formato, Lista, Hidden, defaultvalue);
        }

        /// <summary>
        /// Columns.Add(name) first creates a string column so the grid produces the matching band
        /// column, whose look is set next; DataType is changed afterwards, which ADO.NET only
        /// allows while the column holds no data, so columns must be defined before rows are
        /// loaded. A repeated name throws a duplicate-column error from the DataTable.
        /// </summary>
        private void CriaColunaBase(string Name, string Caption, Type Tipo, int Width, string Align, string Formato, string Lista, bool Hidden, object defaultvalue) {
            DataColumn coluna = dt.Columns.Add(Name);
            coluna.Caption = Caption;
            UltraGridColumn gridColumn = grid.DisplayLayout.Bands[0].Columns[Name];
            gridColumn.Hidden = Hidden;
            gridColumn.Width = Width;
            Infragistics.Win.HAlign alinhamento = Infragistics.Win.HAlign.Default;
            // Align L, C or R, in any case, sets left, centre or right; any other text keeps the
            // default alignment for both cells and header.
            if (Align.ToUpper() == "L") {
                alinhamento = Infragistics.Win.HAlign.Left;
            }
            if (Align.ToUpper() == "C") {
                alinhamento = Infragistics.Win.HAlign.Center;
            }
            if (Align.ToUpper() == "R") {
                alinhamento = Infragistics.Win.HAlign.Right;
            }
            // Marker types: Image is stored as byte[] and drawn as an image; Icon is stored as
            // Image; Color is stored as a string with the colour style and transparent foreground;
            // CheckBox is stored as int 0 or 1; Button and TextBox are stored as string. Any other
            // type is used as given.
            if (Tipo == typeof(Image)) {
                gridColumn.CellAppearance.ImageHAlign = alinhamento;
                gridColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Image;
                coluna.DataType = typeof(byte[]);
            } else if (Tipo == typeof(Icon)) {
                gridColumn.CellAppearance.ImageHAlign = alinhamento;
                gridColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Image;
                coluna.DataType = typeof(Image);
            } else if (Tipo == typeof(Color)) {
                coluna.DataType = typeof(string);
                gridColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Color;
                gridColumn.CellAppearance.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
            } else if (Tipo == typeof(CheckBox)) {
                gridColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
                coluna.DataType = typeof(int);
            } else if (Tipo == typeof(Button)) {
                coluna.DataType = typeof(string);
                gridColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Button;
                gridColumn.CellButtonAppearance.Cursor = Cursors.Hand;
            } else if (Tipo == typeof(TextBox)) {
                coluna.DataType = typeof(string);
            } else {
                coluna.DataType = Tipo;
            }
            gridColumn.CellAppearance.TextHAlign = alinhamento;
            gridColumn.Header.Appearance.TextHAlign = alinhamento;
            // Keeps the width requested at creation in the column Tag, apart from the Width the
            // user may later change.
            gridColumn.Tag = Width;
            if (Lista.Length > 0) {
                gridColumn.ValueList = AlteraListaParaColuna(Name, Lista);
            }
            gridColumn.Format = Formato;
            // A column named numregisto in any case becomes the primary key column and is allowed
            // to be null while rows are built; setting the primary key after a load needs its
            // values to be unique and non-null.
            if (Name.ToLower() == "numregisto") {
                coluna.AllowDBNull = true;
                PrimaryKeys[0] = coluna;
            }
            // FillDataRow reads this value for rows whose source has no column of this name.
            coluna.ExtendedProperties.Add("defaultvalue", defaultvalue);
        }

        /// <summary>
        /// Adds new entries to the column's value list or relabels existing ones; entries already
        /// in the list stay.
        /// </summary>
        public void AlteraListaColuna(string Name, string Lista) {
            grid.DisplayLayout.Bands[0].Columns[Name].ValueList = AlteraListaParaColuna(Name, Lista);
        }

        /// <summary>
        /// For DateTime columns an empty string becomes DBNull and any other value is assigned
        /// unchanged; UpdateSQLReaderToDataRow writes database values through this.
        /// </summary>
        public void AlteraConteudo(DataRow row, string FieldName, object Value) {
            if (dt.Columns[FieldName].DataType == typeof(DateTime)) {
                if (Value.ToString() == "") {
                    row[FieldName] = DBNull.Value;
                    return;
                }
                row[FieldName] = Value;
                return;
            }
            row[FieldName] = Value;
        }

        /// <summary>
        /// Index is in view order. For DateTime columns the value is parsed from its text: empty or
        /// unparseable text such as abc stores DBNull, and parsed text stores the DateTime. Other
        /// columns are assigned directly.
        /// </summary>
        public void AlteraConteudo(int rowIndex, string FieldName, object Value) {
            DataRow row = view[rowIndex].Row;
            if (dt.Columns[FieldName].DataType == typeof(DateTime)) {
                if (Value.ToString() == "") {
                    row[FieldName] = DBNull.Value;
                    return;
                }
                DateTime data;
                if (DateTime.TryParse(Value.ToString(), out data)) {
                    row[FieldName] = data;
                    return;
                }
                row[FieldName] = DBNull.Value;
                return;
            }
            row[FieldName] = Value;
        }

        /// <summary>
        /// Raw value from the view row, so DBNull comes back as is.
        /// </summary>
        public object LeConteudo(int rowIndex, string FieldName) {
            return view[rowIndex][FieldName];
        }

        /// <summary>
        /// For DateTime columns DBNull or unparseable text becomes an empty string; other dates are
        /// formatted with yyyy-MM-dd when retdataAMD is true, or else with the grid column Format.
        /// Values of other columns come back raw.
        /// </summary>
        public object LeConteudo(int rowIndex, string FieldName, bool retdataAMD) {
            UltraGridColumn gridColumn = grid.DisplayLayout.Bands[0].Columns[FieldName];
            object valor = view[rowIndex][FieldName];
            if (dt.Columns[FieldName].DataType == typeof(DateTime)) {
                if (valor == DBNull.Value) {
                    valor = "";
                } else {
                    DateTime data;
                    if (DateTime.TryParse(valor.ToString(), out data)) {
                        if (retdataAMD) {
                            valor = data.ToString("yyyy-MM-dd");
                        } else {
                            valor = data.ToString(gridColumn.Format);
                        }
                    } else {
                        valor = "";
                    }
                }
            }
            return valor;
        }

        /// <summary>
        /// Goes through each grid row and flips every CheckBox-style column in it between 0 and 1
        /// directly in the DataRow; it raises no checkbox events.
        /// </summary>
        public void CheckBoxInverte(string Name) {
            Cursor.Current = Cursors.WaitCursor;
            for (int i = 0; i <= grid.Rows.Count - 1; i++) {
                foreach (UltraGridCell cell in grid.Rows[i].Cells) {
                    UltraGridColumn coluna = cell.Column;
                    if (coluna.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox) {
                        DataRow row = view[i].Row;
                        row[coluna.Key] = 1 - (int)row[coluna.Key];
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Sets every CheckBox-style column in each row to 1 directly in the DataRow, without
        /// raising checkbox events.
        /// </summary>
        public void CheckBoxLigaTodos(string Name) {
            Cursor.Current = Cursors.WaitCursor;
            for (int i = 0; i <= grid.Rows.Count - 1; i++) {
                foreach (UltraGridCell cell in grid.Rows[i].Cells) {
                    UltraGridColumn coluna = cell.Column;
                    if (coluna.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox) {
                        DataRow row = view[i].Row;
                        row[coluna.Key] = 1;
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Sets every CheckBox-style column in each row to 0 directly in the DataRow, without
        /// raising checkbox events.
        /// </summary>
        public void CheckBoxDesligaTodos(string Name) {
            Cursor.Current = Cursors.WaitCursor;
            for (int i = 0; i <= grid.Rows.Count - 1; i++) {
                foreach (UltraGridCell cell in grid.Rows[i].Cells) {
                    UltraGridColumn coluna = cell.Column;
                    if (coluna.Style == Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox) {
                        DataRow row = view[i].Row;
                        row[coluna.Key] = 0;
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The filter uses DataView RowFilter syntax, for example Nome like 'A%'; an expression it
        /// rejects ends up in the message box instead of an exception.
        /// </summary>
        public void Filtra(string filtro) {
            try {
                Cursor.Current = Cursors.WaitCursor;
                view.RowFilter = filtro;
                grid.DataSource = view;
                Cursor.Current = Cursors.Default;
            } catch {
                MessageBox.Show("Filtro Inválido!", "GridManager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Linear search in view order that returns the first matching index or -1. String columns
        /// compare without case, so ana matches ANA. Int columns need the key passed as a boxed int
        /// or the cast throws. Columns of other types never match.
        /// </summary>
        public int Procura(string Coluna, object chave) {
            Cursor.Current = Cursors.WaitCursor;
            int encontrado = -1;
            for (int i = 0; i <= view.Count - 1; i++) {
                DataColumn coluna = dt.Columns[Coluna];
                if (coluna.DataType == typeof(string)) {
                    string texto = chave.ToString();
                    if (texto.ToLower() != view[i][Coluna].ToString().ToLower()) {
                        continue;
                    }
                    encontrado = i;
                    break;
                }
                if (coluna.DataType == typeof(int) && (int)chave == (int)view[i][Coluna]) {
                    encontrado = i;
                    break;
                }
            }
            Cursor.Current = Cursors.Default;
            return encontrado;
        }

        /// <summary>
        /// Writes the table, rows and data only, to memory and decodes the bytes as UTF-8.
        /// </summary>
        public string ExportaXMLString() {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            dt.WriteXml(stream);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public void ExportaXMLFile(string Filename) {
            Cursor.Current = Cursors.WaitCursor;
            dt.WriteXml(Filename);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Reads rows from the file into the existing table, whose columns must already be defined.
        /// </summary>
        public void ImportaXMLFile(string Filename) {
            Cursor.Current = Cursors.WaitCursor;
            dt.ReadXml(Filename);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Turns the text into UTF-32 bytes and reads rows from them into the existing table.
        /// </summary>
        public void ImportaXMLString(string XML) {
            Cursor.Current = Cursors.WaitCursor;
            System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.UTF32.GetBytes(XML));
            dt.ReadXml(stream);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Copies the two named columns from every table row, in table order and ignoring the view
        /// filter and sort, into a new table inside a new DataSet.
        /// </summary>
        public DataSet DuasColunasCompletas(string columnname1, string columnname2) {
            DataTable tabela = new DataTable("DuasColunas");
            tabela.Columns.Add(new DataColumn(columnname1, dt.Columns[columnname1].DataType));
            tabela.Columns.Add(new DataColumn(columnname2, dt.Columns[columnname2].DataType));
            foreach (DataRow origem in dt.Rows) {
                DataRow nova = tabela.NewRow();
                nova[columnname1] = origem[columnname1];
                nova[columnname2] = origem[columnname2];
                tabela.Rows.Add(nova);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(tabela);
            return ds;
        }

        /// <summary>
        /// Removes all rows and keeps the column definitions, primary key and view settings.
        /// </summary>
        public void LimpaTudo() {
            dt.Rows.Clear();
        }

        /// <summary>
        /// The primary key is reset before the columns are cleared because ADO.NET will not remove
        /// a column that is part of the primary key. A new table and a new view are then bound,
        /// which also drops any filter or sort, so columns must be created again before loading.
        /// </summary>
        public void LimpaMesmoTudo() {
            PrimaryKeys = new DataColumn[1];
            dt.PrimaryKey = PrimaryKeys;
            dt.Columns.Clear();
            dt.Rows.Clear();
            dt = new DataTable("Tabela");
            dsBase.Tables.Clear();
            dsBase.Tables.Add(dt);
            view = new DataView();
            view.Table = dt;
            grid.DataSource = view;
            grid.DataBind();
        }

        /// <summary>
        /// Runs the stored base query again with the current Group By and Order By.
        /// </summary>
        public void Carrega() {
            if (TipoSQL.ToLower() == "sql") {
                CarregaSQL("");
                return;
            }
            CarregaSQLCE("");
        }

        /// <summary>
        /// A non-empty query replaces the stored base query; an empty one reruns the previous one.
        /// </summary>
        public void Carrega(string SQLSemOrderEGroup) {
            if (TipoSQL.ToLower() == "sql") {
                CarregaSQL(SQLSemOrderEGroup);
                return;
            }
            CarregaSQLCE(SQLSemOrderEGroup);
        }

        /// <summary>
        /// Same fill steps as the database loads but from a table already in memory. The primary
        /// key is removed while rows are added and set again at the end. Each new row goes to
        /// onCarregaRegistoSQL, which can change it or set ignora to skip it; a handler exception
        /// is ignored and the row is still added unless ignora was set. For 5 source rows the
        /// progress bar runs from 0 up to 4 against a maximum of 5.
        /// </summary>
        public void CarregaDataTable(DataTable tab) {
            Cursor.Current = Cursors.WaitCursor;
            if (imagensNoTamanhoMinimo) {
                grid.DisplayLayout.Override.RowSizing = RowSizing.Fixed;
            } else {
                grid.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
            }
            dt.Rows.Clear();
            dt.PrimaryKey = new DataColumn[0];
            if (pg != null) {
                pg.Minimum = 0;
                pg.Maximum = tab.Rows.Count;
            }
            for (int i = 0; i <= tab.Rows.Count - 1; i++) {
                DataRow origem = tab.Rows[i];
                bool ignora = false;
                DataRow nova = dt.NewRow();
                // Fills the new row by column name, so source columns with no matching grid column
                // are dropped and missing ones get their stored default.
                FillDataRow(origem, ref nova);
                try {
                    if (onCarregaRegistoSQL != null) {
                        onCarregaRegistoSQL(this, ref nova, ref ignora);
                    }
                } catch {
                }
                if (!ignora) {
                    dt.Rows.Add(nova);
                }
                if (pg != null) {
                    pg.Value = i;
                }
            }
            dt.PrimaryKey = PrimaryKeys;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The final text is the base query followed by Group By and Order By: base select * from T
        /// where A=1 with OrderBy Nome gives select * from T where A=1 Order By Nome. The fill runs
        /// before dt is cleared, so a failing query leaves the current rows in place; the
        /// connection is closed in the finally block either way.
        /// </summary>
        private void CarregaSQL(string SQLSemOrderEGroup) {
            if (SQLSemOrderEGroup.Length > 0) {
                FirstSQL = SQLSemOrderEGroup;
            }
            Cursor.Current = Cursors.WaitCursor;
            if (imagensNoTamanhoMinimo) {
                grid.DisplayLayout.Override.RowSizing = RowSizing.Fixed;
            } else {
                grid.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
            }
            string sql = FirstSQL;
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, connDB);
            if (GroupBy.Length > 0) {
                sql = sql + " Group By " + GroupBy;
            }
            if (OrderBy.Length > 0) {
                sql = sql + " Order By " + OrderBy;
            }
            command.CommandText = sql;
            connDB.Open();
            try {
                System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(command);
                DataTable resultado = new DataTable();
                adapter.Fill(resultado);
                dt.Rows.Clear();
                dt.PrimaryKey = new DataColumn[0];
                if (pg != null) {
                    pg.Minimum = 0;
                    pg.Maximum = resultado.Rows.Count;
                }
                for (int i = 0; i <= resultado.Rows.Count - 1; i++) {
                    DataRow origem = resultado.Rows[i];
                    bool ignora = false;
                    DataRow nova = dt.NewRow();
                    FillDataRow(origem, ref nova);
                    try {
                        if (onCarregaRegistoSQL != null) {
                            onCarregaRegistoSQL(this, ref nova, ref ignora);
                        }
                    } catch {
                    }
                    if (!ignora) {
                        dt.Rows.Add(nova);
                    }
                    if (pg != null) {
                        pg.Value = i;
                    }
                }
            } finally {
                connDB.Close();
            }
            dt.PrimaryKey = PrimaryKeys;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Same steps as CarregaSQL, using the SQL Server CE connection, command and adapter.
        /// </summary>
        private void CarregaSQLCE(string SQLSemOrderEGroup) {
            if (SQLSemOrderEGroup.Length > 0) {
                FirstSQL = SQLSemOrderEGroup;
            }
            Cursor.Current = Cursors.WaitCursor;
            if (imagensNoTamanhoMinimo) {
                grid.DisplayLayout.Override.RowSizing = RowSizing.Fixed;
            } else {
                grid.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
            }
            string sql = FirstSQL;
            System.Data.SqlServerCe.SqlCeCommand command = new System.Data.SqlServerCe.SqlCeCommand(sql, connDBSQLCE);
            if (GroupBy.Length > 0) {
                sql = sql + " Group By " + GroupBy;
            }
            if (OrderBy.Length > 0) {
                sql = sql + " Order By " + OrderBy;
            }
            command.CommandText = sql;
            connDBSQLCE.Open();
            try {
                System.Data.SqlServerCe.SqlCeDataAdapter adapter = new System.Data.SqlServerCe.SqlCeDataAdapter(command);
                DataTable resultado = new DataTable();
                adapter.Fill(resultado);
                dt.Rows.Clear();
                dt.PrimaryKey = new DataColumn[0];
                if (pg != null) {
                    pg.Minimum = 0;
                    pg.Maximum = resultado.Rows.Count;
                }
                for (int i = 0; i <= resultado.Rows.Count - 1; i++) {
                    DataRow origem = resultado.Rows[i];
                    bool ignora = false;
                    DataRow nova = dt.NewRow();
                    FillDataRow(origem, ref nova);
                    try {
                        if (onCarregaRegistoSQL != null) {
                            onCarregaRegistoSQL(this, ref nova, ref ignora);
                        }
                    } catch {
                    }
                    if (!ignora) {
                        dt.Rows.Add(nova);
                    }
                    if (pg != null) {
                        pg.Value = i;
                    }
                }
            } finally {
                connDBSQLCE.Close();
            }
            dt.PrimaryKey = PrimaryKeys;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// For each destination column, a source column with the same name is copied. For DateTime
        /// columns blank or unparseable text gives DBNull, and parsable values are copied as they
        /// are, not as the parsed value. Destination columns missing from the source take the
        /// default stored by CriaColunaBase.
        /// </summary>
        private void FillDataRow(DataRow origem, ref DataRow destino) {
            DateTime data;
            foreach (DataColumn coluna in destino.Table.Columns) {
                if (origem.Table.Columns.Contains(coluna.ColumnName)) {
                    if (coluna.DataType == typeof(DateTime)) {
                        if (origem[coluna.ColumnName].ToString().Trim() == "") {
                            destino[coluna.ColumnName] = DBNull.Value;
                        } else if (DateTime.TryParse(origem[coluna.ColumnName].ToString(), out data)) {
                            destino[coluna.ColumnName] = origem[coluna.ColumnName];
                        } else {
                            destino[coluna.ColumnName] = DBNull.Value;
                        }
                    } else {
                        destino[coluna.ColumnName] = origem[coluna.ColumnName];
                    }
                } else {
                    destino[coluna.ColumnName] = coluna.ExtendedProperties["defaultvalue"];
                }
            }
        }

        /// <summary>
        /// Needs TabelaNumRegisto, or shows a message and returns. Reads the record number from the
        /// numregisto column of the cached selected row, cast to int, and refreshes only when it is
        /// above zero; when images are not kept at minimum size, the active row is auto-sized
        /// afterwards to fit the new content.
        /// </summary>
        public void UpdateRegistoSeleccionado(bool Select) {
            int numRegisto = 0;
            if (string.IsNullOrEmpty(mvTabelaNumRegisto)) {
                MessageBox.Show("Não tem TabelaNumRegisto asignado!");
                return;
            }
            DataRow row = RegistoSeleccionado;
            for (int i = 0; i < dt.Columns.Count; i++) {
                string nomeColuna = dt.Columns[i].ColumnName;
                if (nomeColuna.ToLower() == "numregisto") {
                    numRegisto = (int)row[nomeColuna];
                    break;
                }
            }
            if (numRegisto > 0) {
                UpdateRegisto(numRegisto, Select);
                if (!imagensNoTamanhoMinimo) {
                    grid.ActiveRow.PerformAutoSize();
                }
            }
        }

        /// <summary>
        /// Passes the stored table name to the SQL Server or SQL Server CE refresh, as chosen by
        /// TipoSQL.
        /// </summary>
        public void UpdateRegisto(int NumRegisto, bool Select) {
            if (TipoSQL.ToLower() == "sql") {
                UpdateRegisto(NumRegisto, mvTabelaNumRegisto, Select);
                return;
            }
            UpdateRegistoSQLCE(NumRegisto, mvTabelaNumRegisto, Select);
        }

        /// <summary>
        /// Appends the record condition to the base query before Group By and Order By, so with
        /// base select ... where A=1, table Doc and number 42 the text becomes select ... where A=1
        /// and Doc.NumRegisto = 42. Only the first result row is read; it updates the table row
        /// found by primary key, and with Select true the row is then found by view index and
        /// selected. The reader and connection are closed in the finally block.
        /// </summary>
        public void UpdateRegisto(int NumRegisto, string TabelaNumRegisto, bool Select) {
            connDB.Open();
            string sql = FirstSQL;
            if (TabelaNumRegisto.Length > 0) {
                sql = sql + " and " + TabelaNumRegisto + ".NumRegisto = " + NumRegisto.ToString();
            } else {
                sql = sql + " and NumRegisto = " + NumRegisto.ToString();
            }
            if (GroupBy.Length > 0) {
                sql = sql + " Group By " + GroupBy;
            }
            if (OrderBy.Length > 0) {
                sql = sql + " Order By " + OrderBy;
            }
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sql, connDB);
            System.Data.SqlClient.SqlDataReader reader = null;
            try {
                reader = command.ExecuteReader();
                if (reader.Read()) {
                    DataRow row = dt.Rows.Find(NumRegisto);
                    UpdateSQLReaderToDataRow(reader, row);
                    if (Select) {
                        int index = Procura("numregisto", NumRegisto);
                        if (index >= 0) {
                            SeleccionaLinha(index);
                        }
                    }
                }
            } finally {
                if (reader != null) reader.Close();
                connDB.Close();
            }
        }

        /// <summary>
        /// Same steps as the SQL Server refresh, using the SQL Server CE connection and reader.
        /// </summary>
        public void UpdateRegistoSQLCE(int NumRegisto, string TabelaNumRegisto, bool Select) {
            connDBSQLCE.Open();
            string sql = FirstSQL;
            if (TabelaNumRegisto.Length > 0) {
                sql = sql + " and " + TabelaNumRegisto + ".NumRegisto = " + NumRegisto.ToString();
            } else {
                sql = sql + " and NumRegisto = " + NumRegisto.ToString();
            }
            if (GroupBy.Length > 0) {
                sql = sql + " Group By " + GroupBy;
            }
            if (OrderBy.Length > 0) {
                sql = sql + " Order By " + OrderBy;
            }
            System.Data.SqlServerCe.SqlCeCommand command = new System.Data.SqlServerCe.SqlCeCommand(sql, connDBSQLCE);
            System.Data.SqlServerCe.SqlCeDataReader reader = null;
            try {
                reader = command.ExecuteReader();
                if (reader.Read()) {
                    DataRow row = dt.Rows.Find(NumRegisto);
                    UpdateSQLCEReaderToDataRow(reader, row);
                    if (Select) {
                        int index = Procura("numregisto", NumRegisto);
                        if (index >= 0) {
                            SeleccionaLinha(index);
                        }
                    }
                }
            } finally {
                if (reader != null) reader.Close();
                connDBSQLCE.Close();
            }
        }

        /// <summary>
        /// Clears the grid's header sort indicators so they do not show a different order, then
        /// sorts the view with a DataView expression such as Nome desc, Codigo.
        /// </summary>
        public void Ordena(string campos) {
            grid.DisplayLayout.Bands[0].SortedColumns.Clear();
            view.Sort = campos;
        }

        /// <summary>
        /// Index into the grid's top-level rows; the colour is set on each cell's own appearance,
        /// and an index out of range is ignored.
        /// </summary>
        public void MudaForeColorLinha(Color cor, int index) {
            try {
                UltraGridRow linha = grid.DisplayLayout.Rows[index];
                foreach (UltraGridCell cell in linha.Cells) {
                    cell.Appearance.ForeColor = cor;
                }
            } catch {
            }
        }

        /// <summary>
        /// Same as MudaForeColorLinha but for cell backgrounds; an index out of range is ignored.
        /// </summary>
        public void MudaBackgroundColorLinha(Color cor, int index) {
            try {
                UltraGridRow linha = grid.DisplayLayout.Rows[index];
                foreach (UltraGridCell cell in linha.Cells) {
                    cell.Appearance.BackColor = cor;
                }
            } catch {
            }
        }

        public bool MostraMenuContextoImage {
            get { return m_MostraMenuContextoImage; }
            set { m_MostraMenuContextoImage = value; }
        }

        /// <summary>
        /// Sets every row back to the stored default height and fixes row sizing so images stay at
        /// that height.
        /// </summary>
        private void mnuTamanhoMinimo_Click(object sender, EventArgs e) {
            AlturaLinhas(mvAlturaLinha);
            grid.DisplayLayout.Override.RowSizing = RowSizing.Fixed;
        }

        /// <summary>
        /// Opens the image viewer modally over the grid, passing the grid and the index of the
        /// image column set by the last right-click.
        /// </summary>
        private void mnuTamanhoMax_Click(object sender, EventArgs e) {
            WinGridViewImage viewer = new WinGridViewImage(grid, ColunaActivaImagem.Index);
            viewer.StartPosition = FormStartPosition.CenterParent;
            viewer.ShowDialog(grid);
        }

        /// <summary>
        /// Free automatic sizing lets rows grow to fit their images.
        /// </summary>
        private void mnuTamanhoCol_Click(object sender, EventArgs e) {
            grid.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
        }

        /// <summary>
        /// Acts only on the column of the last clicked checkbox cell: raises onBeginMultiChecked,
        /// flips that column between 0 and 1 in every top-level row through the cells, collects
        /// each changed DataRow, and passes them all to onEndMultiChecked.
        /// </summary>
        private void mnuCheckBoxInverte_Click(object sender, EventArgs e) {
            UltraGridColumn coluna = mvActiveCell.Column;
            Cursor.Current = Cursors.WaitCursor;
            if (onBeginMultiChecked != null) {
                onBeginMultiChecked(this, coluna.Key);
            }
            List<DataRow> alteradas = new List<DataRow>();
            foreach (UltraGridRow linha in grid.Rows) {
                linha.Cells[coluna.Key].Value = 1 - (int)linha.Cells[coluna.Key].Value;
                alteradas.Add(view[linha.Index].Row);
            }
            if (onEndMultiChecked != null) {
                onEndMultiChecked(this, coluna.Key, alteradas.ToArray());
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Sets the clicked checkbox column to 1 in every top-level row between the begin and end
        /// events, and passes the changed rows to onEndMultiChecked.
        /// </summary>
        private void mnuCheckBoxLigaTodos_Click(object sender, EventArgs e) {
            UltraGridColumn coluna = mvActiveCell.Column;
            Cursor.Current = Cursors.WaitCursor;
            if (onBeginMultiChecked != null) {
                onBeginMultiChecked(this, coluna.Key);
            }
            List<DataRow> alteradas = new List<DataRow>();
            foreach (UltraGridRow linha in grid.Rows) {
                linha.Cells[coluna.Key].Value = 1;
                alteradas.Add(view[linha.Index].Row);
            }
            if (onEndMultiChecked != null) {
                onEndMultiChecked(this, coluna.Key, alteradas.ToArray());
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Sets the clicked checkbox column to 0 in every top-level row between the begin and end
        /// events, and passes the changed rows to onEndMultiChecked.
        /// </summary>
        private void mnuCheckBoxDesligaTodos_Click(object sender, EventArgs e) {
            UltraGridColumn coluna = mvActiveCell.Column;
            Cursor.Current = Cursors.WaitCursor;
            if (onBeginMultiChecked != null) {
                onBeginMultiChecked(this, coluna.Key);
            }
            List<DataRow> alteradas = new List<DataRow>();
            foreach (UltraGridRow linha in grid.Rows) {
                linha.Cells[coluna.Key].Value = 0;
                alteradas.Add(view[linha.Index].Row);
            }
            if (onEndMultiChecked != null) {
                onEndMultiChecked(this, coluna.Key, alteradas.ToArray());
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Lista holds value:text pairs separated by semicolons, so 1:Sim;0:Não gives value 1 shown
        /// as Sim and value 0 shown as Não, with values kept as strings. Lists are stored in the
        /// layout under the column name. Existing values get the new text and others are added. A
        /// pair without a colon fails and is skipped. With an empty Lista, the existing list or a
        /// new unregistered one is returned.
        /// </summary>
        private Infragistics.Win.ValueList AlteraListaParaColuna(string Name, string Lista) {
            Infragistics.Win.ValueList valueList;
            if (grid.DisplayLayout.ValueLists.Exists(Name)) {
                valueList = grid.DisplayLayout.ValueLists[Name];
            } else {
                valueList = new Infragistics.Win.ValueList();
            }
            if (Lista.Length > 0) {
                try {
                    if (!grid.DisplayLayout.ValueLists.Exists(Name)) {
                        grid.DisplayLayout.ValueLists.Add(Name);
                    }
                    string[] itens = Lista.Split(new char[] { ';' });
                    for (int i = 0; i <= itens.GetLength(0) - 1; i++) {
                        if (itens.Length > 0) {
                            try {
                                string[] partes = itens[i].Split(new char[] { ':' });
                                if (grid.DisplayLayout.ValueLists[Name].ValueListItems.Contains(partes[0])) {
                                    int index = grid.DisplayLayout.ValueLists[Name].ValueListItems.IndexOf(partes[0]);
                                    if (index >= 0) {
                                        grid.DisplayLayout.ValueLists[Name].ValueListItems[index].DisplayText = partes[1];
                                    }
                                } else {
                                    grid.DisplayLayout.ValueLists[Name].ValueListItems.Add(partes[0], partes[1]);
                                }
                            } catch {
                            }
                        }
                    }
                    valueList = grid.DisplayLayout.ValueLists[Name];
                } catch {
                }
            }
            return valueList;
        }

        /// <summary>
        /// Copies each reader field whose name matches a table column through AlteraConteudo, so
        /// empty dates become DBNull; fields with no matching column are ignored and columns
        /// missing from the result keep their values.
        /// </summary>
        private void UpdateSQLReaderToDataRow(System.Data.SqlClient.SqlDataReader dr, DataRow row) {
            for (int i = 0; i < dr.FieldCount; i++) {
                string nome = dr.GetName(i);
                if (dt.Columns.Contains(nome)) {
                    object valor = dr[i];
                    AlteraConteudo(row, nome, valor);
                }
            }
        }

        /// <summary>
        /// Same field-by-name copy as the SQL Server version, for the SQL Server CE reader.
        /// </summary>
        private void UpdateSQLCEReaderToDataRow(System.Data.SqlServerCe.SqlCeDataReader dr, DataRow row) {
            for (int i = 0; i < dr.FieldCount; i++) {
                string nome = dr.GetName(i);
                if (dt.Columns.Contains(nome)) {
                    object valor = dr[i];
                    AlteraConteudo(row, nome, valor);
                }
            }
        }

        /// <summary>
        /// prop is a percentage of the current size, so 50 turns a row of height 22 and a column of
        /// width 100 into 33 and 150. Convert.ToInt32 rounds halves to even: with height 25 and
        /// prop -50 the change of -12.5 becomes -12, giving 13. The width change applies to the
        /// whole column, and PerformAutoSize can still change the row height afterwards.
        /// </summary>
        private void AumentaTamanhoCelulaImagem(UltraGridCell cell, decimal prop) {
            UltraGridRow linha = cell.Row;
            UltraGridColumn coluna = cell.Column;
            Funcoes.ByteArrayToImage((byte[])cell.Value);
            decimal acrescimoAltura = linha.Height * (prop / 100m);
            decimal acrescimoLargura = coluna.Width * (prop / 100m);
            linha.Height = linha.Height + Convert.ToInt32(acrescimoAltura);
            coluna.Width = coluna.Width + Convert.ToInt32(acrescimoLargura);
            linha.PerformAutoSize();
        }

        /// <summary>
        /// Raises onGridDoubleClick with only the control itself; handlers can read the selected
        /// row through RegistoSeleccionado.
        /// </summary>
        private void grid_DoubleClickRow(object sender, DoubleClickRowEventArgs e) {
            if (onGridDoubleClick != null) {
                onGridDoubleClick(this);
            }
        }
    }
}
