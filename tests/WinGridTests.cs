/*
 * Exercises WinGrid through its public calls while it sits on a shown form. xUnit creates a new
 * test class instance per test, so each test gets its own form and grid, and Dispose drops them.
 * The grid's first child control is an UltraGrid; the tests read it as a DataGridView to check
 * headers, formatted values, styles and visibility. WinGrid's own calls read and change the stored
 * data. Columns are built with CriaColuna before any rows are added. The SQL test loads from the
 * local SQL Server Compact database that MainMod sets up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ActualizacoesClientFENLARIA;
using Infragistics.Win.UltraWinGrid;
using WinJalridorLib;
using Xunit;

namespace ActualizacoesClient.Tests
{
    // WinGrid's public calls, on a form as the program's forms hold it.
    public class WinGridTests : IDisposable
    {
        private readonly Form form = new Form();
        private readonly WinGrid grid = new WinGrid();

        public WinGridTests()
        {
            form.Controls.Add(grid);
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private UltraGrid Ultra
        {
            // Index 0 of WinGrid's controls is the UltraGrid that shows the rows.
            get { return (UltraGrid)grid.Controls[0]; }
        }

        private DataGridViewRow Linha(int index)
        {
            // Rows of the inner grid read as DataGridView rows, for formatted values and cell
            // styles.
            return ((DataGridView)Ultra).Rows[index];
        }

        private void Nomes(params string[] nomes)
        {
            // A visible string column and a check box column; each added row gets its name and 0
            // in Activo.
            grid.CriaColuna("Nome", "Nome", typeof(string), 80, "l", "", "", false, false);
            grid.CriaColuna("Activo", "Activo", typeof(CheckBox), 40, "c", "", "", false, false);
            foreach (string nome in nomes) grid.AdicionaLinha(nome, 0);
        }

        private string[] Vistos()
        {
            // Names in the order the grid shows them, so sorts and filters show up here.
            return Enumerable.Range(0, grid.Rows.Count).Select(i => (string)grid.LeConteudo(i, "Nome")).ToArray();
        }

        [Fact]
        public void Columns_show_their_caption_format_list_style_and_visibility()
        {
            // The arguments are name, caption, type, width, alignment, display format, value list,
            // hidden flag, and a last value that the SQL test uses as the default for a column
            // missing from the query.
            grid.CriaColuna("Data", "Data de início", typeof(DateTime), 80, "c", "dd-MM-yyyy", "", false, false);
            // The list 1:Sim;0:Não shows a stored 1 as Sim.
            grid.CriaColuna("Estado", "Estado", typeof(int), 40, "r", "", "1:Sim;0:Não", false, false);
            grid.CriaColuna("Activo", "Activo", typeof(CheckBox), 40, "c", "", "", false, false);
            grid.CriaColuna("Chave", "Chave", typeof(string), 40, "l", "", "", true, false);
            // One value per column, in column order; the date is given as text.
            grid.AdicionaLinha("2015-03-07", 1, 1, "k");

            DataGridView g = Ultra;
            Assert.Equal("Data de início", g.Columns["Data"].HeaderText);
            Assert.Equal("07-03-2015", Linha(0).Cells["Data"].FormattedValue);
            Assert.Equal("Sim", Linha(0).Cells["Estado"].FormattedValue);
            Assert.IsType<DataGridViewCheckBoxColumn>(g.Columns["Activo"]);
            Assert.False(g.Columns["Chave"].Visible);
            // The column list leaves out the hidden Chave.
            Assert.Equal(new[] { "Data", "Estado", "Activo" }, grid.WinPescaColunasDataSource.Rows.Cast<DataRow>().Select(r => (string)r["Campo"]));

            grid.MudaCaptionColuna("Data", "Início");
            grid.EscondeMostraColuna("Chave", false);
            grid.AlteraListaColuna("Estado", "1:Ligado");
            grid.FormatoColuna("Data", "yyyy/MM/dd");
            Assert.Equal("Início", g.Columns["Data"].HeaderText);
            Assert.True(g.Columns["Chave"].Visible);
            Assert.Equal("Ligado", Linha(0).Cells["Estado"].FormattedValue);
            // The new format changes only the shown text; LeConteudo with true still gives the
            // stored form.
            Assert.Equal("2015/03/07", Linha(0).Cells["Data"].FormattedValue);
            Assert.Equal("2015-03-07", grid.LeConteudo(0, "Data", true));
        }

        [Fact]
        public void Selection_follows_the_active_row_and_deleting_selected_rows_asks_the_handler()
        {
            List<string> seleccionadas = new List<string>();
            // The handler receives each row that the selection moves to.
            grid.onGridSelClick += (sender, row) => seleccionadas.Add((string)row["Nome"]);
            Nomes("A", "B", "C");
            // After loading, the first row is selected without any call.
            Assert.Equal("A", grid.RegistoSeleccionado["Nome"]);

            grid.SeleccionaLinha(2);
            Assert.Equal("C", grid.RegistoSeleccionado["Nome"]);
            Assert.Equal(2, grid.RegistoSeleccionadoIndex);
            Assert.Equal("C", seleccionadas.Last());
            // Without a column name, RegistosSeleccionados returns row indexes.
            Assert.Equal(new object[] { 2 }, grid.RegistosSeleccionados());

            // The row colours keep each other, and the active row shows LightBlue on Black.
            grid.MudaForeColorLinha(Color.Red, 0);
            grid.MudaBackgroundColorLinha(Color.Yellow, 0);
            Assert.Equal(Color.Red, Linha(0).Cells["Nome"].Style.ForeColor);
            Assert.Equal(Color.Yellow, Linha(0).Cells["Nome"].Style.BackColor);
            // Raises OnCellFormatting by reflection for row 0 and for the active row 2. Only row 2
            // gets LightBlue as its selection back colour; row 0's gets none.
            foreach (int linha in new[] { 0, 2 })
            {
                DataGridViewCellFormattingEventArgs formato = new DataGridViewCellFormattingEventArgs(0, linha, "", typeof(string), new DataGridViewCellStyle());
                typeof(DataGridView).GetMethod("OnCellFormatting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Ultra, new object[] { formato });
                Assert.Equal(linha == 2 ? Color.LightBlue : Color.Empty, formato.CellStyle.SelectionBackColor);
            }

            // Single selection ignores SeleccionaTodos; multiple selection takes every row.
            grid.SeleccionaTodos();
            // With single selection still on, only the active row is selected.
            Assert.Single(grid.RegistosSeleccionados());
            grid.MultiSelect = true;
            grid.SeleccionaTodos();
            // Given a column name, it returns that column's values for every selected row.
            Assert.Equal(new object[] { "A", "B", "C" }, grid.RegistosSeleccionados("Nome"));

            // The delete handler cancels for B, so A and C go and the remaining B is selected.
            grid.onEliminaLinha += (object sender, DataRow row, ref bool cancela) => cancela = (string)row["Nome"] == "B";
            grid.EliminaLinhasSeleccionadas();
            Assert.Equal(new[] { "B" }, Vistos());
            Assert.Equal("B", grid.RegistoSeleccionado["Nome"]);
        }

        [Fact]
        public void Header_clicks_sort_through_BeforeSortChange_and_Ordena_Filtra_Procura_work_on_the_view()
        {
            // The mixed case shows that sorting ignores case.
            Nomes("b", "C", "a");
            Action cabecalho = () => Ambiente.Cabecalho(Ultra, "Nome");

            // The first header click sorts ascending and the second sorts descending.
            cabecalho();
            Assert.Equal(new[] { "a", "b", "C" }, Vistos());
            cabecalho();
            Assert.Equal(new[] { "C", "b", "a" }, Vistos());

            grid.Ordena("Nome asc");
            Assert.Equal(new[] { "a", "b", "C" }, Vistos());
            // Procura ignores case and returns the row's index in the current order: c is at 2 in
            // a, b, C. It returns -1 when nothing matches.
            Assert.Equal(2, grid.Procura("Nome", "c"));
            Assert.Equal(-1, grid.Procura("Nome", "d"));
            // The filter hides b and keeps the ascending order.
            grid.Filtra("Nome <> 'b'");
            Assert.Equal(new[] { "a", "C" }, Vistos());
        }

        [Fact]
        public void Check_box_columns_invert_and_set_and_the_table_goes_to_XML_and_back()
        {
            Nomes("A", "B");
            grid.AlteraConteudo(0, "Activo", 1);
            // Row 0 was set to 1, so inverting gives 0 and 1.
            grid.CheckBoxInverte("Activo");
            Assert.Equal(new object[] { 0, 1 }, new[] { grid.LeConteudo(0, "Activo"), grid.LeConteudo(1, "Activo") });
            grid.CheckBoxLigaTodos("Activo");
            Assert.True(Enumerable.Range(0, 2).All(i => (int)grid.LeConteudo(i, "Activo") == 1));
            grid.CheckBoxDesligaTodos("Activo");
            Assert.True(Enumerable.Range(0, 2).All(i => (int)grid.LeConteudo(i, "Activo") == 0));

            // The same table goes to an XML string and to a file, and each import after LimpaTudo
            // brings back both rows.
            string xml = grid.ExportaXMLString();
            string ficheiro = Path.Combine(Ambiente.PastaNova(), "grid.xml");
            grid.ExportaXMLFile(ficheiro);
            grid.LimpaTudo();
            Assert.Equal(0, grid.Rows.Count);
            grid.ImportaXMLFile(ficheiro);
            Assert.Equal(new[] { "A", "B" }, Vistos());
            grid.LimpaTudo();
            grid.ImportaXMLString(xml);
            Assert.Equal(new[] { "A", "B" }, Vistos());
            // DuasColunasCompletas gives a DataSet whose first table has one row for each grid
            // row.
            Assert.Equal(2, grid.DuasColunasCompletas("Nome", "Activo").Tables[0].Rows.Count);

            // Emptied of its columns too, the grid's DataSet holds what is built after.
            grid.LimpaMesmoTudo();
            Nomes("C");
            Assert.Equal("C", grid.ConteudoGridDataSet.Tables[0].Rows[0]["Nome"]);
        }

        [Fact]
        public void Loads_from_SQL_Server_Compact_skipping_what_the_handler_ignores_and_refreshes_one_record()
        {
            Ambiente.NovaMaquina();
            MainMod.ActualizaDB();
            Ambiente.Instalacao("wsuporte.exe", new DateTime(2026, 1, 1), "m");
            Ambiente.Instalacao("app.exe", new DateTime(2026, 1, 2), "m");
            // Set before Carrega: the SQL Server Compact kind, the local connection, and the table
            // and order column used when records are refreshed.
            grid.TipoSQL = "SQLCE";
            grid.ConnectionString = MainMod.connLocal;
            grid.TabelaNumRegisto = "Suporte";
            grid.SQLOrderBy = "NumRegisto";
            grid.CriaColuna("NumRegisto", "N", typeof(int), 40, "r", "", "", true, false);
            grid.CriaColuna("FileName", "Ficheiro", typeof(string), 80, "l", "", "", false, false);
            grid.CriaColuna("Data", "Data", typeof(DateTime), 80, "c", "dd-MM-yyyy", "", false, false);
            // Nota isn't in the query, so each loaded row shows sem nota.
            grid.CriaColuna("Nota", "Nota", typeof(string), 80, "l", "", "", false, "sem nota");
            // The handler sees each loaded row and sets ignora for app.exe; FileName is compared
            // after Trim.
            grid.onCarregaRegistoSQL += (object sender, ref DataRow row, ref bool ignora) => ignora = ((string)row["FileName"]).Trim() == "app.exe";

            string sql = "Select NumRegisto, FileName, Data from Suporte where 1=1";
            grid.Carrega(sql);
            // Only the wsuporte.exe install loads.
            Assert.Equal(1, grid.Rows.Count);
            Assert.Equal("sem nota", grid.LeConteudo(0, "Nota"));
            Assert.Equal("01-01-2026", grid.LeConteudo(0, "Data", false));

            using (SqlCeConnection conn = new SqlCeConnection(MainMod.connLocal))
            {
                conn.Open();
                new SqlCeCommand("Update Suporte set FileName='novo.exe' where FileName='wsuporte.exe'", conn).ExecuteNonQuery();
                // Refreshes the row found by its NumRegisto and picks up the change made outside
                // the grid.
                grid.UpdateRegisto((int)grid.LeConteudo(0, "NumRegisto"), true);
                Assert.Equal("novo.exe", ((string)grid.LeConteudo(0, "FileName")).Trim());

                // The selected record refreshes through SQL Server Compact too.
                new SqlCeCommand("Update Suporte set FileName='outro.exe' where FileName='novo.exe'", conn).ExecuteNonQuery();
                grid.SeleccionaLinha(0);
                grid.UpdateRegistoSeleccionado(true);
                Assert.Equal("outro.exe", ((string)grid.LeConteudo(0, "FileName")).Trim());
            }

            // A refresh of a record the grid doesn't hold, or a load that fails, leaves the
            // connection closed for the next load.
            Assert.ThrowsAny<Exception>(() => grid.UpdateRegisto(Ambiente.Conta("Select NumRegisto from Suporte where FileName=@valor", "app.exe"), false));
            // Conta gave app.exe's NumRegisto, a record the handler kept out of the grid. After
            // the failed refresh, and after the query on a missing table, the next load still
            // succeeds.
            grid.Carrega(sql);
            Assert.ThrowsAny<Exception>(() => grid.Carrega("Select NumRegisto from Nada where 1=1"));
            grid.Carrega(sql);
            Assert.Equal(1, grid.Rows.Count);
        }

        [Fact]
        public void Image_columns_show_the_picture_and_the_viewer_opens_it_in_its_real_size()
        {
            grid.CriaColuna("Foto", "Foto", typeof(Image), 40, "c", "", "", false, false);
            MemoryStream png = new MemoryStream();
            // A 300 by 200 bitmap saved as PNG bytes, which is the form an image column receives.
            new Bitmap(300, 200).Save(png, ImageFormat.Png);
            grid.AdicionaLinha(png.ToArray());

            Assert.Equal(new Size(300, 200), ((Image)Linha(0).Cells["Foto"].FormattedValue).Size);
            using (WinGridViewImage viewer = new WinGridViewImage(Ultra, 0))
            {
                // The viewer's client area matches the picture, not the cell's width of 40.
                Assert.Equal(new Size(300, 200), viewer.ClientSize);
            }
        }
    }
}
