/*
 * Shows and deletes entries of the local "suporte" table in two grids. Rows whose filename is
 * 'wsuporte.exe' go to gridSuporte, and all others go to gridActualizacoes; each grid lists
 * distinct date and hour pairs, newest first. The load handler defines the columns of both grids
 * before CarregaSuporte fills them, and the refresh button reruns that fill. Each delete handler
 * asks for confirmation, deletes the table rows matching the selected pair within its own filename
 * partition, then removes the selected grid row. Every database routine opens its own connection
 * from MainMod.connLocal and disposes it when done.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using WinJalridorLib;

namespace ActualizacoesClientFENLARIA
{
    public partial class formSuporte_EN : Form
    {

        public formSuporte_EN()
        {
            InitializeComponent();
            MainMod.SetIcon(this);
        }

        /// <summary>
        /// Both grids get the same Date and Hour columns here, before CarregaSuporte adds its rows
        /// of two values each.
        /// </summary>
        private void formSuporte_Load(object sender, EventArgs e)
        {
            gridActualizacoes.MostraMenuContextoImage = false;
            gridActualizacoes.CriaColuna("Data", "Date", typeof(DateTime), 80, "c", "dd-MM-yyyy", "", false, false);
            gridActualizacoes.CriaColuna("Hora", "Hour", typeof(DateTime), 40, "c", "HH:mm:ss", "", false, false);

            gridSuporte.MostraMenuContextoImage = false;
            gridSuporte.CriaColuna("Data", "Date", typeof(DateTime), 80, "c", "dd-MM-yyyy", "", false, false);
            gridSuporte.CriaColuna("Hora", "Hour", typeof(DateTime), 40, "c", "HH:mm:ss", "", false, false);
            CarregaSuporte();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Reloads both grids over one open connection. Each grid is cleared with LimpaTudo before
        /// refilling, so calling this again replaces rows rather than appending them. DISTINCT
        /// collapses several files recorded under the same date and hour into one grid row.
        /// </summary>
        void CarregaSuporte()
        {
            SqlCeConnection conn = new SqlCeConnection();
            SqlCeCommand cmd = new SqlCeCommand();
            SqlCeDataReader rs;


            conn.ConnectionString = MainMod.connLocal;
            conn.Open();
            cmd.CommandText = "Select distinct Data,Hora from suporte where filename='wsuporte.exe' Order by Data Desc,Hora Desc";
            cmd.Connection = conn;
            rs = cmd.ExecuteReader();

            gridSuporte.LimpaTudo();
            while (rs.Read())
            {
                gridSuporte.AdicionaLinha(rs["Data"].ToString(), rs["Hora"].ToString());
            }
            rs.Close();

            // The first reader is closed above before the same command and connection run this
            // complementary query, which takes every filename other than 'wsuporte.exe'.
            cmd.CommandText = "Select distinct Data,Hora from suporte where filename<>'wsuporte.exe' Order by Data Desc,Hora Desc";
            rs = cmd.ExecuteReader();

            gridActualizacoes.LimpaTudo();
            while (rs.Read())
            {
                gridActualizacoes.AdicionaLinha(rs["Data"].ToString(), rs["Hora"].ToString());
            }
            rs.Close();
            rs.Dispose();

            cmd.Dispose();
            conn.Close();
            conn.Dispose();
        }


        private void butCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void butRefreshVersaoInstalada_Click(object sender, EventArgs e)
        {
           CarregaSuporte();
        }

        /// <summary>
        /// Click handler of butEliminarSuporte. It returns silently when the grid is empty or
        /// nothing is selected, and only an AlertB result of 1 goes on to delete.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DateTime data;
            string strData;
            string strHora;
            SqlCeConnection conn;
            SqlCeCommand cmd;


            if (gridSuporte.Rows.Count == 0)
                return;
            if (gridSuporte.RegistoSeleccionado == null)
                return;

            int answer = Efun.AlertB("Confirm record deletion ?", "Delete", "ask", "Yes", "No", null, null);
            if (answer == 1)
            {
                // The cells are reformatted before binding: the date is sent as yyyy-MM-dd, and an
                // hour cell holding 14:07:09 is sent as "14:07:09".
                data = Convert.ToDateTime(gridSuporte.RegistoSeleccionado["data"]);
                strData = data.ToString("yyyy-MM-dd");
                strHora = Convert.ToDateTime(gridSuporte.RegistoSeleccionado["hora"]).ToString("HH:mm:ss");

                conn = new SqlCeConnection();
                cmd = new SqlCeCommand();

                conn.ConnectionString = MainMod.connLocal;
                conn.Open();
                // Removes every row with that date, that hour and filename 'wsuporte.exe',
                // matching the distinct pair shown in the grid.
                cmd.CommandText = "Delete from suporte Where data=@data and hora=@hora and filename='wsuporte.exe'";
                cmd.Parameters.AddWithValue("@data", strData);
                cmd.Parameters.AddWithValue("@hora", strHora);
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();

                // The grid row is removed only after ExecuteNonQuery returns, and the list is not
                // reloaded from the table.
                gridSuporte.EliminaLinhasSeleccionadas();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Mirrors button1_Click for gridActualizacoes, but deletes only rows whose filename is not
        /// 'wsuporte.exe', so entries in the other grid with the same date and hour stay.
        /// </summary>
        private void butEliminaractualizacoes_Click(object sender, EventArgs e)
        {
            DateTime data;
            string strData;
            string strHora;
            SqlCeConnection conn;
            SqlCeCommand cmd;


            if (gridActualizacoes.Rows.Count == 0)
                return;
            if (gridActualizacoes.RegistoSeleccionado == null)
                return;

            int answer = Efun.AlertB("Confirm record deletion ?", "Delete", "ask", "Yes", "No", null, null);
            if (answer == 1)
            {
                data = Convert.ToDateTime(gridActualizacoes.RegistoSeleccionado["data"]);
                strData = data.ToString("yyyy-MM-dd");
                strHora = Convert.ToDateTime(gridActualizacoes.RegistoSeleccionado["hora"]).ToString("HH:mm:ss");

                conn = new SqlCeConnection();
                cmd = new SqlCeCommand();

                conn.ConnectionString = MainMod.connLocal;
                conn.Open();
                cmd.CommandText = "Delete from suporte Where data=@data and hora=@hora and filename<>'wsuporte.exe'";
                cmd.Parameters.AddWithValue("@data", strData);
                cmd.Parameters.AddWithValue("@hora", strHora);
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();

                gridActualizacoes.EliminaLinhasSeleccionadas();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }
    }
}
